using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class ProfileTests : GameTest
{
	static UserProfileManager Profiles { get { return Manager.UserProfileManager; } }

	// A new run on the same PlayerPrefs file: the engine and the stored values read again.
	void ReloadPrefs()
	{
		PlayerPrefs.FilePath = PrefsFile;
		Relaunch();
	}

	[Fact]
	public void KeyPairAndListConfigAreKeptAcrossRuns()
	{
		StartGame();
		Assert.Null(Profiles.GetKeyPairConfig("NoSuchKey"));
		Assert.Empty(Profiles.GetListConfig("NoSuchList"));
		Profiles.AddKeyPairConfig("Pair", "a");
		Profiles.AddKeyPairConfig("Pair", "b");
		Profiles.AddListConfig("List", "x");
		Profiles.AddListConfig("List", "y");
		Profiles.AddListConfig("Emptied", "z");
		Profiles.ResetListConfig("Emptied");

		ReloadPrefs();
		Assert.Equal("b", Profiles.GetKeyPairConfig("Pair"));
		Assert.Equal(new List<string> { "x", "y" }, Profiles.GetListConfig("List"));
		Assert.Empty(Profiles.GetListConfig("Emptied"));
		Assert.Null(Profiles.GetKeyPairConfig("List"));
	}

	[Fact]
	public void FirstLaunchProfileLoadsAndSavedUnitLevelReadsBack()
	{
		StartGame();
		Assert.True(PlayerPrefs.HasKey(UserProfileManager.KEY_SELECTED_HERO));
		UserProfile profile = Profiles.GetSelectedProfile();
		Assert.Equal(0, profile.Coins);
		Assert.Equal(1, profile.CurrentDungeon);
		Assert.Equal(1, profile.CurrentStage);
		Assert.Single(profile.SelectedSP);
		Assert.Equal(Manager.ItemConfig.GetSharedInGameItemList().Count, profile.SlotItemKey[1].Count);

		// issue 4: army levels are saved where LoadUnitLevel reads them
		string unit = ((Definition)Manager.ArmyUnitConfig.GetSummonableUnitList()[0]).Key;
		profile.AllArmyLevel[unit] = Manager.ArmyUnitConfig.GetSpecificLevel(unit, 2);
		profile.SaveUserProfile();
		ReloadPrefs();
		Assert.Equal("2", Profiles.GetSelectedProfile().AllArmyLevel[unit].LevelNum);
	}

	[Fact]
	public void SwitchingHeroesKeepsTheSharedGemsAndEachHerosCoins()
	{
		StartGame();
		UserProfile profile = Profiles.GetSelectedProfile();
		profile.Coins = 70;
		profile.SaveCoinsGem();
		Profiles.SetSelectedHero("Hero2");
		Assert.Same(profile, Profiles.GetSelectedProfile());
		Assert.Equal("Hero2", profile.HeroKey);
		Assert.Equal(0, profile.Coins);
		profile.Gems = 9;
		profile.SaveCoinsGem();

		Profiles.SetSelectedHero("Hero1");
		Assert.Equal(70, profile.Coins);
		Assert.Equal(9, profile.Gems);
		ReloadPrefs();
		Assert.Equal("Hero1", Profiles.GetSelectedHero());
	}

	[Fact]
	public void RestoreDefaultProfileResetsProgressAndCoins()
	{
		StartGame();
		UserProfile profile = Profiles.GetSelectedProfile();
		profile.Coins = 500;
		profile.SaveUserProfile();
		Profiles.AddKeyPairConfig(profile.HeroKey + "_LevelProgress", "1,8");
		Profiles.AddListConfig(profile.HeroKey + "_BounsStages", "1");

		Profiles.RestoreDefaultProfile(profile.HeroKey);
		Profiles.ReloadUserProfile();
		Assert.Equal(0, profile.Coins);
		Assert.Equal(1, profile.GetLastStage(1));
		Assert.Empty(profile.BounsStages);
	}

	[Fact]
	public void FriendCodesCatchAMistypedCharacterAndRejectJunk()
	{
		const string alphabet = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ";
		for (int n = 0; n < 50; n++)
		{
			string id = UniqueIdentifier.GetUniqueIdByCombine();
			Assert.Equal(8, id.Length);
			Assert.True(UniqueIdentifier.ValidateID(id));
			int picture = int.Parse(UniqueIdentifier.SwapOrder(id).Substring(5, 1));
			Assert.InRange(picture, 0, 2);
			for (int i = 0; i < id.Length; i++)
				foreach (char c in alphabet)
					if (c != id[i])
						Assert.False(UniqueIdentifier.ValidateID(id.Substring(0, i) + c + id.Substring(i + 1)));
		}
		foreach (string junk in new[] { null, "", "ABC", "        ", "abcdefgh", "ÄÖÜ€ßéèà", "123456789", "\0\0\0\0\0\0\0\0" })
			Assert.False(UniqueIdentifier.ValidateID(junk));
	}

	[Fact]
	public void AddedFriendIsKeptAndOwnOrRepeatedCodesAreRefused()
	{
		StartGame();
		SocialProfile social = Profiles.SocialProfile;
		string friend = UniqueIdentifier.GetUniqueIdByCombine();
		Assert.False(social.AddNewFriend(social.FriendCode));
		Assert.True(social.AddNewFriend(friend));
		Assert.False(social.AddNewFriend(friend));
		string own = social.FriendCode;

		ReloadPrefs();
		Assert.Equal(own, Profiles.SocialProfile.FriendCode);
		Assert.True(Profiles.SocialProfile.ProfileFriends.ContainsKey(friend));
	}

	[Fact]
	public void DailyRewardIsGivenOncePerDay()
	{
		StartGame();
		DailyRewardManager daily = Manager.DailyRewardManager;
		UserProfile profile = Profiles.GetSelectedProfile();
		Definition gift = Manager.GiftConfig.GetDefinitionByInternalKey(DailyRewardManager.GIFT_KEY_PREFIX + 1);
		int coins = profile.Coins, gems = profile.Gems;
		Assert.True(daily.HasDailyReward());

		daily.ShowDailyRewardPopup();
		Step();
		Assert.True(Click("OKButton"));
		Step(30);
		Assert.False(daily.HasDailyReward());
		Assert.Equal(coins + int.Parse(gift.GetAttributeValue("Cookies") ?? "0"), profile.Coins);
		Assert.Equal(gems + int.Parse(gift.GetAttributeValue("Gems") ?? "0"), profile.Gems);

		// nothing more today, even on another run
		daily.RewardPopupHandler(PopupResponse.Confirm);
		ReloadPrefs();
		Assert.False(Manager.DailyRewardManager.HasDailyReward());
		Assert.Equal(coins + int.Parse(gift.GetAttributeValue("Cookies") ?? "0"), Profiles.GetSelectedProfile().Coins);

		// yesterday's reward does not count for today
		Profiles.AddKeyPairConfig(DailyRewardManager.KEY_LAST_REWARD_DATE, System.DateTime.Now.AddDays(-1).ToString("yyyy-MM-dd"));
		Assert.True(Manager.DailyRewardManager.HasDailyReward());
	}

	[Fact]
	public void EnergyOverCapacityTurnsIntoCoins()
	{
		StartGame();
		UserProfile profile = Profiles.GetSelectedProfile();
		EPProfile ep = Manager.EnergyControl.GetEPProfile(profile.HeroKey);
		ep.Energy = ep.EnergyCapacity - 2;
		Definition gift = new Definition("Test");
		gift.AttributeMap = new Hashtable { { "EP", "5" }, { "Cookies", "10" } };

		Manager.DailyRewardManager.DeliveryAward(gift);
		Assert.Equal(ep.EnergyCapacity, (int)ep.Energy);
		Assert.Equal(10 + 3 * 20, profile.Coins);
	}

	[Fact]
	public void PvpRecordIsKeptAcrossRuns()
	{
		StartGame();
		Profiles.SavePVPRecord(PlayerWinLose.Win);
		Profiles.SavePVPRecord(PlayerWinLose.Win);
		Profiles.SavePVPRecord(PlayerWinLose.Draw);
		Profiles.SavePVPRecord(PlayerWinLose.Normal);
		ReloadPrefs();
		Assert.Equal("2", Profiles.GetKeyPairConfig(UserProfileManager.KEY_PVP_WIN));
		Assert.Equal("1", Profiles.GetKeyPairConfig(UserProfileManager.KEY_PVP_DRAW));
		Assert.Null(Profiles.GetKeyPairConfig(UserProfileManager.KEY_PVP_LOSE));
	}

	[Fact]
	public void RequestsAndResponsesReachTheOtherPlayerAndAreToldApart()
	{
		StartGame();
		Assert.True(Manager.NetworkEventManager.JoinPVPRoom());
		PhotonNetworkManager other = new PhotonNetworkManager();
		Assert.True(other.JoinRoom("Other"));
		Assert.True(Manager.PhotonNetworkManager.IsHost());
		Assert.False(other.IsHost());
		Assert.Equal("Other", Profiles.EnemyProfile.PlayerName);

		List<Hashtable> received = new List<Hashtable>();
		other.CustomEventHandler += (code, data) => received.Add(data);
		Manager.RequestManager.SendStartGameReady(new Hashtable());
		Manager.ResponseManager.SendResponseGameReady(new Hashtable());
		other.Service();

		Assert.Equal(2, received.Count);
		Assert.True(Manager.RequestManager.CheckCustomRequestCode(CustomRequest.StartGameReady, received[0]));
		Assert.False(Manager.ResponseManager.CheckCustomResponseCode(CustomResponse.StartGameReady, received[0]));
		Assert.True(Manager.ResponseManager.CheckCustomResponseCode(CustomResponse.StartGameReady, received[1]));
		Assert.False(Manager.RequestManager.CheckCustomRequestCode(CustomRequest.StartGameReady, received[1]));

		// the other player leaves: this side hears of it
		object left = null;
		Manager.PhotonNetworkManager.EventHandler += (e, data) => left = e;
		other.Disconnect();
		Step();
		Assert.Equal(PhotonNetworkEvent.PlayerDisconnected, left);
		Manager.PhotonNetworkManager.Disconnect();
	}
}

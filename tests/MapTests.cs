/*
 * Drives the world map scene through the shared GameTest helpers. Each case calls Begin to
 * relaunch with chosen furthest stages and install time, then EnterMap to load the map. It then
 * clicks buttons, moves saved timestamps and checks labels, colors, popups and profile fields.
 * Begin comes before each EnterMap sequence because the map works from the saved level progress
 * and install time it finds on load. Saved times are moved into the past instead of waiting, so
 * energy refill, the daily reward, the offer window and bonus cooldowns can all be checked in one
 * run.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

// The world map, energy, daily reward and the notices on entry.
public class MapTests : GameTest
{
	/// <summary>
	/// The energy profile is fetched from EnergyControl on every use, so after Relaunch it reflects
	/// the current hero key rather than a stored reference.
	/// </summary>
	static EPProfile EP { get { return Manager.EnergyControl.GetEPProfile(P.HeroKey); } }

	// The game started with the furthest stages reached given as dungeon, stage, dungeon, stage...;
	// installed long ago (no limited-time offer) unless fresh.
	void Begin(bool freshInstall, params int[] progress)
	{
		Relaunch();
		// The install time is pushed 1000 hours back, far outside the offer window that a later
		// case reaches by setting it 47 hours back.
		if (!freshInstall)
			PlayerPrefs.SetString("InstallTime", DateTime.UtcNow.AddHours(-1000).Ticks.ToString());
		// Clearing first matters when Begin runs twice in one case, as in the first one, so stages
		// from the earlier call do not linger.
		P.LevelProgress.Clear();
		// The array is read in pairs and must have an even length: Begin(false, 1, 4, 2, 2) sets
		// dungeon 1 to stage 4 and dungeon 2 to stage 2.
		for (int i = 0; i < progress.Length; i += 2)
			P.LevelProgress[progress[i]] = progress[i + 1];
		// Saved so the map scene loaded afterwards reads this progress.
		P.SaveLevelProgress();
	}

	// Enters the map and lets the notices on entry (0.3 s) come up.
	void EnterMap()
	{
		Load(Scene.MapSelection, 15);
	}

	static GameObject MapObject(string path)
	{
		// Starts from the MapSelection root and uses transform.Find, which reaches inactive
		// children that GameObject.Find skips; Map3 is looked up this way while inactive.
		return GameObject.Find("MapSelection").transform.Find(path).gameObject;
	}

	static GameObject Bonus(int index)
	{
		// Bonus stages are named by a zero-padded three-digit index, so Bonus(1) finds
		// BonusStages/001.
		return MapObject("BonusStages/" + index.ToString("000"));
	}

	static string TopText(string label)
	{
		// Takes the last PopupController in the hierarchy as the top popup, so with several up it
		// reads the newest one.
		return Manager.PopupManager.GetComponentsInChildren<PopupController>().Last().transform.Find(label).GetComponent<UILabel>().text;
	}

	/// <summary>
	/// Hides popups until none is showing, then steps a frame so the closings take effect before
	/// the next EnterMap.
	/// </summary>
	void CloseAllPopups()
	{
		while (Manager.PopupManager.IsShowing) Manager.PopupManager.HideLastPopup();
		Step();
	}

	[Fact]
	public void EnteringShowsReachedDungeonsAndStagesAndSetsFurthestStage()
	{
		Begin(false, 1, 4, 2, 2);
		EnterMap();

		// A reached dungeon shows as active and white, and the next one as inactive and grey.
		Assert.True(MapObject("Map1").activeSelf);
		Assert.True(MapObject("Map2").activeSelf);
		Assert.Equal(Color.white, MapObject("Map2").GetComponent<UIImageButton>().target.color);
		Assert.False(MapObject("Map3").activeSelf);
		Assert.Equal(Color.grey, MapObject("Map3").GetComponent<UIImageButton>().target.color);

		// Stages are numbered across dungeons. With dungeon 1 at stage 4 and dungeon 2 at stage 2,
		// the furthest is overall level 6, so 006 is open and 007 locked.
		GameObject reached = Find("006");
		Assert.True(reached.GetComponent<Collider>().enabled);
		Assert.Equal("2", reached.transform.Find("EPLabel").GetComponent<UILabel>().text);
		Assert.Equal("6", reached.transform.Find("Level").GetComponent<UILabel>().text);
		GameObject locked = Find("007");
		Assert.False(locked.GetComponent<Collider>().enabled);
		Assert.False(locked.transform.Find("EPLabel").GetComponent<UILabel>().enabled);
		Assert.False(locked.transform.Find("icon").GetComponent<UISprite>().enabled);
		// Entering sets the current stage to the furthest pair reached, 2-2.
		Assert.Equal(2, P.CurrentDungeon);
		Assert.Equal(2, P.CurrentStage);

		// With only dungeon 1 reached, Map2 becomes the grey next dungeon and Map3 turns black, so
		// the colors shift with progress.
		Begin(false, 1, 2);
		EnterMap();
		Assert.Equal(Color.grey, MapObject("Map2").GetComponent<UIImageButton>().target.color);
		Assert.Equal(Color.black, MapObject("Map3").GetComponent<UIImageButton>().target.color);
		AssertNoScriptErrors();
	}

	[Fact]
	public void ReachedStageButtonStartsItAndLockedOneDoesNothing()
	{
		Begin(false, 1, 4, 2, 1);
		EnterMap();

		// Click reports false for the unreached 006. Sending OnClick straight to the button gets
		// past the disabled collider and checks that the button itself does nothing.
		Assert.False(Click("006"));
		Find("006").SendMessage("OnClick");
		Step(5);
		Assert.Equal(Scene.MapSelection.ToString(), Application.loadedLevelName);
		Assert.Equal(2, P.CurrentDungeon);
		Assert.Equal(1, P.CurrentStage);

		// PVP is set first to check that starting a stage from the map switches the mode back to
		// PVE.
		P.GameMode = GamePlayMode.PVP;
		Assert.True(Click("003"));
		Assert.Equal(1, P.CurrentDungeon);
		Assert.Equal(3, P.CurrentStage);
		Assert.Equal(GamePlayMode.PVE, P.GameMode);
		StepUntilScene(Scene.UpgradeMenu);
		AssertNoScriptErrors();
	}

	[Fact]
	public void DungeonButtonShowsThatDungeonsStagesOnlyAndStartsThem()
	{
		Begin(false, 1, 4, 2, 2);
		EnterMap();
		Transform stages = MapObject("StagePopup/Stages").transform;
		// Before a dungeon is picked, the popup holds 11 stages. After Map2 it holds only dungeon
		// 2's four, named by zero-based index, so 001 starts stage 2 and 002 (stage 3) is locked.
		Assert.Equal(11, stages.Cast<Transform>().Count());

		Assert.True(Click("Map2"));
		Assert.Equal(new[] { "000", "001", "002", "003" }, stages.Cast<Transform>().Select(t => t.name).OrderBy(n => n));
		Assert.False(stages.Find("002").GetComponent<Collider>().enabled);
		Assert.True(Click(stages.Find("001").gameObject));
		Assert.Equal(2, P.CurrentDungeon);
		Assert.Equal(2, P.CurrentStage);
		StepUntilScene(Scene.UpgradeMenu);
		AssertNoScriptErrors();
	}

	[Fact]
	public void BonusStageStartsWithItsPresetProfileOnceItsParentIsReached()
	{
		// Bonus stage 0 opens once stage 1-4 is reached, while bonus stage 1 shows its lock and
		// hides its cost.
		Begin(false, 1, 4);
		EnterMap();

		Assert.Equal("2", Bonus(0).transform.Find("EPLabel").GetComponent<UILabel>().text);
		GameObject locked = Bonus(1);
		Assert.False(locked.GetComponent<Collider>().enabled);
		Assert.True(locked.transform.Find("Lock").gameObject.activeSelf);
		Assert.False(locked.transform.Find("EPLabel").gameObject.activeSelf);
		Assert.False(Click(locked));

		// Starting the bonus stage swaps in its preset hero level, 1 to 2.
		Assert.Equal(1, P.HeroLevel);
		Assert.True(Click(Bonus(0)));
		Assert.Equal(DungeonConfiguration.BONUS_MAP, P.CurrentDungeon);
		Assert.Equal(1, P.CurrentStage);
		Assert.Equal(2, P.HeroLevel);            // level101's preset hero level
		StepUntilScene(Scene.UpgradeMenu);

		// back on the map, the hero's own profile is read again
		EnterMap();
		Assert.Equal(1, P.HeroLevel);
		// The current stage returns to the furthest normal one, 1-4.
		Assert.Equal(1, P.CurrentDungeon);
		Assert.Equal(4, P.CurrentStage);
		AssertNoScriptErrors();
	}

	[Fact]
	public void EnergyRefillsByWallClockAndShowsOnTheMeter()
	{
		// Starting at 3 energy with the last point 245 s ago gives 5 energy and 100 to 120 s to
		// the next point. This matches one point every 120 s: 245 = 2 × 120 + 5, leaving 115 s.
		Begin(false, 1, 1);
		EP.Energy = 3;
		Manager.UserProfileManager.AddKeyPairConfig(P.HeroKey + "_LastEPPointTime", DateTime.Now.AddSeconds(-245).ToString());
		EnterMap();

		Assert.Equal(5, (int)EP.Energy);
		Assert.Equal("5", Find<UILabel>("CurrentEnergy").text);
		Assert.Equal("10", Find<UILabel>("MaxEnergy").text);
		// The fill is energy over capacity: 5 / 10 = 0.5.
		Assert.Equal(0.5f, Find<UIFilledSprite>("EnergyBar").fillAmount);
		int next = EP.NextEPPointTime;
		Assert.InRange(next, 100, 120);
		// The countdown shows minutes, " : ", then zero-padded seconds, so 115 s reads 1 : 55.
		Assert.Equal(next / 60 + " : " + (next % 60).ToString("00"), Find<UILabel>("NextEPTime").text);

		// a long time away fills it only up to the capacity
		Manager.UserProfileManager.AddKeyPairConfig(P.HeroKey + "_LastEPPointTime", DateTime.Now.AddHours(-5).ToString());
		// After two steps the meter uses the moved timestamp, and at capacity the countdown label
		// is emptied.
		Step(2);
		Assert.Equal(10, (int)EP.Energy);
		Assert.Equal(string.Empty, Find<UILabel>("NextEPTime").text);
		AssertNoScriptErrors();
	}

	[Fact]
	public void StageCostIsSpentAndMeterTurnsRedWhenItCannotBePaid()
	{
		Begin(false, 1, 4);
		EP.Energy = 1;
		EnterMap();                              // furthest stage 1-4 costs 2
		// With 1 energy against a cost of 2, the label turns red and the warning icon shows, and
		// the deduction fails with energy unchanged.
		Assert.Equal(Color.red, Find<UILabel>("CurrentEnergy").color);
		Assert.True(Find<UISprite>("WarningIcon").enabled);
		Assert.False(Manager.EnergyControl.DeductStageEPCost());
		Assert.Equal(1, (int)EP.Energy);

		// At 5 energy, one step restores the colors, and the deduction takes 2, leaving 3.
		EP.Energy = 5;
		Step();
		Assert.Equal(Color.white, Find<UILabel>("CurrentEnergy").color);
		Assert.Equal(Color.green, Find<UIFilledSprite>("EnergyBar").color);
		Assert.False(Find<UISprite>("WarningIcon").enabled);
		Assert.True(Manager.EnergyControl.DeductStageEPCost());
		Assert.Equal(3, (int)EP.Energy);
	}

	// Energy 0, stage 1-1 chosen on the map, Continue in the upgrade menu: the warning.
	void ReachEnergyWarning(int gems)
	{
		Begin(false, 1, 1);
		P.Gems = gems;
		EP.Energy = 0;
		EnterMap();
		Assert.True(Click("001"));
		StepUntilScene(Scene.UpgradeMenu);
		Step(2);
		Assert.True(Click("ContinueButton"));
		Step(2);
		Assert.Equal(new[] { "WarnEP" }, Popups());
		Assert.Equal("Not enough energy", TopText("Title"));
		// The warning quotes 20 min to full and a 10-gem price. Callers pass 12 gems, which is
		// enough and leaves 2, or 3, which is not.
		Assert.Matches("^Full in 20 min. Recharge now for 10 gems", TopText("Message"));
	}

	[Fact]
	public void EnergyWarningRechargesForTenGems()
	{
		ReachEnergyWarning(12);
		// Paying 10 of the 12 gems refills energy to its capacity of 10 and stays in the upgrade
		// menu.
		Assert.True(Click("OKButton"));
		Step(5);
		Assert.Equal(10, (int)EP.Energy);
		Assert.Equal(2, P.Gems);
		Assert.Empty(Popups());
		Assert.Equal(Scene.UpgradeMenu.ToString(), Application.loadedLevelName);
	}

	[Fact]
	public void EnergyWarningWithoutEnoughGemsLeadsToTheGemWarning()
	{
		ReachEnergyWarning(3);
		// With 3 gems nothing is charged or refilled, and the gem warning takes the energy
		// warning's place.
		Assert.True(Click("OKButton"));
		Step(5);
		Assert.Equal(0, (int)EP.Energy);
		Assert.Equal(3, P.Gems);
		Assert.Equal(Localization.instance.Get("txt_NotEnoughGemsTitle"), TopText("Title"));
	}

	[Fact]
	public void FurthestStageRaisesEnergyLevelAndAnnouncesANewDungeonOnceWithNotice()
	{
		Begin(false, 1, 4);                      // a new profile: no dungeon announced yet
		EnterMap();
		Assert.Empty(Popups());
		// The first entry stores dungeon 1 as already announced, with no popup, so only later
		// dungeons are announced.
		Assert.Equal("1", Manager.UserProfileManager.GetKeyPairConfig(P.HeroKey + "_UnlockNotificationDungeon"));

		P.LevelProgress[2] = 1;                  // level 5 asks for energy level 2
		P.SaveLevelProgress();
		EP.Energy = 2;
		EnterMap();
		// Energy goes from 2 to 15, the figure the following message then mentions.
		Assert.Equal(2, EP.EpLevel);
		Assert.Equal(15, (int)EP.Energy);
		// Two popups queue, the unlock notice on top; confirming it leaves the message below.
		Assert.Equal(new[] { "DisplayMessage", "ConfirmBuy" }, Popups());
		Assert.Equal("Unlock", TopText("Title"));
		Assert.Contains("Dungeon 2", TopText("ImageText"));
		Assert.Equal("About Dungeon 2", TopText("Message"));
		Click(Manager.PopupManager.GetComponentsInChildren<PopupController>().Last().transform.Find("OKButton").gameObject);
		Assert.Equal(new[] { "DisplayMessage" }, Popups());
		Assert.Contains("15", TopText("Message"));

		// After closing and re-entering, nothing shows, because the announced dungeon is now
		// stored.
		CloseAllPopups();
		EnterMap();
		Assert.Empty(Popups());
		Assert.Equal(2, EP.EpLevel);
	}

	[Fact]
	public void DailyRewardIsTakenOnceAndComesBackNextDay()
	{
		// Across three days the rewards are 100 coins, 200 coins, then energy.
		Begin(false, 1, 1);
		EnterMap();
		int coins = P.Coins;
		Assert.True(Click("RewardButton"));
		Assert.False(MapObject("RewardButton").activeSelf);
		Assert.Equal(new[] { "Reward" }, Popups());
		UILabel qty = Manager.PopupManager.GetComponentInChildren<RewardPopup>().transform.Find("Items/ItemTable").GetComponentInChildren<UILabel>();
		Assert.Equal("x 100", qty.text);
		Assert.True(Click("OKButton"));
		Step(2);
		Assert.Equal(coins + 100, P.Coins);

		// After a relaunch on the same day, the reward stays taken and the coins unchanged.
		Relaunch();
		EnterMap();
		Assert.Equal(coins + 100, P.Coins);
		Assert.False(MapObject("RewardButton").activeSelf);

		// the next day: the second day's reward
		Manager.UserProfileManager.AddKeyPairConfig(DailyRewardManager.KEY_LAST_REWARD_DATE, DateTime.Now.AddDays(-1).ToString("yyyy-MM-dd"));
		EnterMap();
		Assert.True(Click("RewardButton"));
		Assert.True(Click("OKButton"));
		Step(2);
		// The second day adds 200, so the total is 100 + 200 = 300 above the start.
		Assert.Equal(coins + 300, P.Coins);

		// the third day's 5 energy near full energy: the popup shows the 2 that fit, as given
		Manager.UserProfileManager.AddKeyPairConfig(DailyRewardManager.KEY_LAST_REWARD_DATE, DateTime.Now.AddDays(-1).ToString("yyyy-MM-dd"));
		EP.Energy = 8;
		EnterMap();
		Assert.True(Click("RewardButton"));
		qty = Manager.PopupManager.GetComponentInChildren<RewardPopup>().transform.Find("Items/ItemTable").GetComponentInChildren<UILabel>();
		Assert.Equal("x 2", qty.text);
		Assert.True(Click("OKButton"));
		Step(2);
		Assert.Equal(10, (int)EP.Energy);
		AssertNoScriptErrors();
	}

	[Fact]
	public void RatingRequestConfirmStopsItAndCancelHalvesIt()
	{
		Begin(false, 1, 3);                      // level 3 asks for a rating
		P.UnlockNotiLevelInMap = 3;              // bonus stage notice already seen
		P.SaveUserProfile();
		// A chance of 1 makes the rating popup come up on entry.
		Manager.UserProfileManager.RatingPopupPercentage = 1f;
		EnterMap();
		Assert.Equal(new[] { "DisplayMessage" }, Popups());
		// Cancel halves the chance from 1 to 0.5.
		Assert.True(Click("CancelButton"));
		Step(2);
		Assert.Equal(0.5f, Manager.UserProfileManager.RatingPopupPercentage);

		Manager.UserProfileManager.RatingPopupPercentage = 1f;
		EnterMap();
		// Confirming opens the store page, logged as OpenURL. It sets the chance to 0, which
		// survives the relaunch, so no popup follows.
		Assert.Contains("OpenURL: market://details?id=", Log(() => Assert.True(Click("OKButton"))));
		Step(2);
		Relaunch();
		Assert.Equal(0f, Manager.UserProfileManager.RatingPopupPercentage);
		EnterMap();
		Assert.Empty(Popups());

		// each refusal halves the chance, below a quarter it is gone
		MapPanel map = GameObject.Find("MapPanel").GetComponent<MapPanel>();
		Manager.UserProfileManager.RatingPopupPercentage = 0.5f;
		map.PressRatingPopup(PopupResponse.Cancel);
		Assert.Equal(0.25f, Manager.UserProfileManager.RatingPopupPercentage);
		// Close counts as a refusal: 0.25 halves to 0.125, which drops to 0.
		map.PressRatingPopup(PopupResponse.Close);
		Assert.Equal(0f, Manager.UserProfileManager.RatingPopupPercentage);
	}

	[Fact]
	public void LimitedTimeOfferShowsWithinItsPeriodAndNeedsConnectionToBuy()
	{
		// With the install time from Begin, 1000 hours back, ten entries show no offer.
		Begin(false, 1, 1);
		for (int i = 0; i < 10; i++)
		{
			EnterMap();
			Assert.Empty(Popups());
		}

		// At 47 hours after install the offer is within its period, but it does not come up on
		// every entry, so up to 40 entries are tried.
		PlayerPrefs.SetString("InstallTime", DateTime.UtcNow.AddHours(-47).Ticks.ToString());
		for (int i = 0; i < 40 && Popups().Length == 0; i++) EnterMap();
		Assert.Equal(new[] { "PurchaseOffer" }, Popups());
		Assert.Equal("2000 coins and 20 gems for US$1.99", TopText("ImageText"));   // what, and for how much

		// Without internet, OK on the offer leads to a connection error message.
		Application.internetReachability = NetworkReachability.NotReachable;
		Assert.True(Click("OKButton"));
		Step(2);
		Assert.Equal(new[] { "DisplayMessage" }, Popups());
		Assert.Equal("Connection Error", TopText("Title"));
		Assert.Equal(" ", TopText("ImageText"));
		AssertNoScriptErrors();
	}

	[Fact]
	public void BackLeadsToHeroProfileContinueToUpgradeMenuEscapeClosesPopupFirst()
	{
		// A passed tutorial makes the hero profile's Continue lead to the map.
		Begin(false, 1, 1);
		P.isPassedTutorial = true;
		Load(Scene.UserProfile, 2);
		Assert.True(Click("ContinueButton"));                // the map as the hero profile's continue opens it
		StepUntilScene(Scene.MapSelection);
		Step(15);
		Assert.True(Click("ContinueButton"));
		// Continue on the map sets PVE before loading the upgrade menu.
		Assert.Equal(GamePlayMode.PVE, P.GameMode);
		StepUntilScene(Scene.UpgradeMenu);
		Step();

		Assert.True(Click("BackButton"));
		StepUntilScene(Scene.MapSelection);
		Step(15);
		Assert.True(Click("BackButton"));
		StepUntilScene(Scene.UserProfile);
		Step();

		Assert.True(Click("ContinueButton"));
		StepUntilScene(Scene.MapSelection);
		Step(15);
		// The first Escape only closes the open reward popup, leaving the map loaded; the second
		// returns to the hero profile.
		Manager.DailyRewardManager.ShowDailyRewardPopup();
		Step();
		Key(KeyCode.Escape);
		Step(2);
		Assert.Empty(Popups());
		Assert.Equal(Scene.MapSelection.ToString(), Application.loadedLevelName);
		Key(KeyCode.Escape);
		StepUntilScene(Scene.UserProfile);
	}

	[Fact]
	public void LobbyButtonShowsWhilePvpIsOpenStartsPvpLobbyOnlyOnlineAndOnConfirm()
	{
		Begin(false, 1, 1);
		// The lobby button shows only when the NetworkEventManager field passedAcceptanceTest, set
		// here through HostApp, is true.
		HostApp.Set(Manager.NetworkEventManager, "passedAcceptanceTest", false);
		EnterMap();
		Assert.False(MapObject("LobbyButton").activeSelf);
		HostApp.Set(Manager.NetworkEventManager, "passedAcceptanceTest", true);
		EnterMap();
		GameObject lobby = MapObject("LobbyButton");
		Assert.True(lobby.activeSelf);

		// Offline, a click brings up nothing. Online, it asks for confirmation, and only OK
		// switches to PVP and loads the lobby.
		Application.internetReachability = NetworkReachability.NotReachable;
		Assert.True(Click(lobby));
		Assert.Empty(Popups());

		Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		Assert.True(Click(lobby));
		Assert.Equal(new[] { "BattleConfirm" }, Popups());
		// Either button dismisses the confirmation and leaves the mode PVE.
		Assert.True(Click("CancelButton") || Click("CloseButton"));
		Step(2);
		Assert.Equal(GamePlayMode.PVE, P.GameMode);

		Assert.True(Click(lobby));
		Assert.True(Click("OKButton"));
		Assert.Equal(GamePlayMode.PVP, P.GameMode);
		StepUntilScene(Scene.Lobby);
	}

	[Fact]
	public void PlayedBonusStageCoolsDownForItsInterval()
	{
		Begin(false, 1, 4);                      // past bonus stage 1's parent (level 3)
		long ticks = DateTime.Now.AddMinutes(-10).Ticks;   // played 10 minutes ago (interval 1 h)
		// The 64-bit ticks are saved as two ints, the low 32 bits and the high 32 bits, under keys
		// that carry bonus stage number 1.
		PlayerPrefs.SetInt(P.HeroKey + "_1_BonusStageLastPlayedTimeLow", (int)ticks);
		PlayerPrefs.SetInt(P.HeroKey + "_1_BonusStageLastPlayedTimeHigh", (int)(ticks >> 32));
		P.CurrentDungeon = DungeonConfiguration.BONUS_MAP;                  // back from it: the map reads the profile again
		EnterMap();

		Transform cooldown = Bonus(0).transform.Find("Cooldown");
		Assert.True(cooldown.gameObject.activeSelf);
		// A 1 h interval minus 10 min played leaves about 00:49:5x; the last digit depends on the
		// loading time.
		Assert.Matches("^00:49:5[0-9]$", cooldown.GetComponent<UILabel>().text);
		Assert.False(Click(Bonus(0)));

		// Index 0 holds bonus stage 1's time. At 3601 s ago the hour has passed, so after one step
		// the cooldown hides and the stage starts.
		P.BonusStageLastPlayedTime[0] = DateTime.Now.AddSeconds(-3601);   // the interval has passed
		Step();
		Assert.False(cooldown.gameObject.activeSelf);
		Assert.True(Click(Bonus(0)));
		Assert.Equal(DungeonConfiguration.BONUS_MAP, P.CurrentDungeon);
		AssertNoScriptErrors();
	}
}

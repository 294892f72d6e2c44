/*
 * Exercises the friends page reached from the title's friend-book button: the player's own code
 * and icon, one row per friend, the friend total with the next gift target, adding a friend by
 * typed code and the gifts that follow, refusal of bad codes, and leaving with Back or Escape.
 * Friends are added either straight through SocialProfile.AddNewFriend before the page opens, or
 * with Type, which sends a code ending in a newline to the input field. Relaunch checks that
 * friends and coins were saved.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// The friends page.
public class FriendsTests : GameTest
{
	/// <summary>
	/// Indexed by profile picture number, so picture 0 shows icon_garfield, 1 icon_odie and 2
	/// icon_nermal.
	/// </summary>
	static readonly string[] Icons = { "icon_garfield", "icon_odie", "icon_nermal" };

	static SocialProfile Social { get { return Manager.UserProfileManager.SocialProfile; } }

	// Another player's code with that picture.
	static string OtherCode(int picture)
	{
		// Keeps drawing combined unique ids until one is neither the player's own code nor an
		// existing friend and maps to the wanted picture.
		while (true)
		{
			string code = UniqueIdentifier.GetUniqueIdByCombine();
			if (code != Social.FriendCode && !Social.ProfileFriends.ContainsKey(code) && Social.GetProfilePicID(code) == picture)
				return code;
		}
	}

	// The page reached from the title's friend-book button.
	void OpenPage()
	{
		Assert.True(Click("FriendBookButton"));
		StepUntilScene(Scene.FriendsPage);
		Step();
	}

	// Typing a code and Enter into the text field.
	void Type(string code)
	{
		// The trailing newline stands for Enter, which submits the code; the frame after lets the
		// page react.
		Find("FriendCodeInput").SendMessage("OnInput", code + "\n");
		Step();
	}

	Transform[] Rows()
	{
		// Each direct child of FriendList is one friend row.
		return Find("FriendList").transform.Cast<Transform>().ToArray();
	}

	[Fact]
	public void PageShowsOwnCodeFriendsTotalAndNextGiftCount()
	{
		StartGame();
		string own = Social.FriendCode;
		// Picture 2 gives this friend's row the icon_nermal icon.
		string friend = OtherCode(2);
		Assert.True(Social.AddNewFriend(friend));
		Relaunch();
		OpenPage();

		Assert.Equal(own, Find("PlayerCode").GetComponent<UILabel>().text);
		Assert.Equal(Icons[Social.GetProfilePicID(own)], Find("PlayerIcon").GetComponent<UISprite>().spriteName);
		Transform row = Rows().Single();
		Assert.Equal(friend, row.Find("Code").GetComponent<UILabel>().text);
		Assert.Equal("icon_nermal", row.Find("Icon").GetComponent<UISprite>().spriteName);
		Assert.Equal("Friends: 1", Find("FriendTotal").GetComponent<UILabel>().text);
		// With one friend, the next gift target shown is three friends.
		Assert.Equal("Reach 3 friends for a gift", Find("NextFriendTotal").GetComponent<UILabel>().text);
		AssertNoScriptErrors();
	}

	[Fact]
	public void AddingAFriendAddsItsRowAndGivesTheGift()
	{
		StartGame();
		int coins = P.Coins;
		OpenPage();
		// Picture 1 gives the added row icon_odie.
		string friend = OtherCode(1);
		Type(friend);

		Transform row = Rows().Single();
		Assert.Equal("icon_odie", row.Find("Icon").GetComponent<UISprite>().spriteName);
		Assert.Equal("Friends: 1", Find("FriendTotal").GetComponent<UILabel>().text);
		Assert.Equal(coins + 200, P.Coins);            // FrdGift1: 200 coins for the first friend
		Assert.Equal(new[] { "Reward" }, Popups());
		RewardPopup popup = Manager.PopupManager.GetComponentInChildren<RewardPopup>();
		Assert.Equal("x 200", popup.transform.Find("Items/ItemTable").GetComponentInChildren<UILabel>().text);
		Assert.True(Click("OKButton"));
		Step(2);
		Assert.Empty(Popups());
		Assert.Equal(coins + 200, P.Coins);            // the popup's OK gives nothing more

		Relaunch();
		Assert.True(Social.ProfileFriends.ContainsKey(friend));
		Assert.Equal(coins + 200, P.Coins);
		AssertNoScriptErrors();
	}

	[Fact]
	public void FifthFriendsEnergyOverCapacityTurnsIntoCoins()
	{
		StartGame();
		// Four friends are added directly, so the typed one is the fifth.
		for (int i = 0; i < 4; i++) Assert.True(Social.AddNewFriend(OtherCode(0)));
		EPProfile ep = Manager.EnergyControl.GetEPProfile(P.HeroKey);
		// Energy is two below capacity, so of the gift's 5 energy only 2 fit.
		ep.Energy = ep.EnergyCapacity - 2;
		int coins = P.Coins;
		OpenPage();
		Type(OtherCode(0));

		// FrdGiftEvery5: 5 energy and 100 coins; 3 energy do not fit and give 20 coins each
		Assert.Equal(ep.EnergyCapacity, (int)ep.Energy);
		// Worked number: 100 coins plus 3 leftover energy × 20 = 160.
		Assert.Equal(coins + 100 + 60, P.Coins);
		string[] shown = Manager.PopupManager.GetComponentInChildren<RewardPopup>().transform.Find("Items/ItemTable")
			.GetComponentsInChildren<UILabel>().Select(l => l.text).ToArray();
		// The reward popup lists the 2 energy that fit and the 160 coins.
		Assert.Equal(new[] { "x 2", "x 160" }, shown);
		Assert.Equal("Friends: 5", Find("FriendTotal").GetComponent<UILabel>().text);
		// With five friends the next-gift label is hidden.
		Assert.False(Find("NextFriendTotal").GetComponent<UILabel>().enabled);
	}

	[Fact]
	public void MistypedOwnOrKnownCodeIsRefusedAndChangesNothing()
	{
		StartGame();
		string friend = OtherCode(0);
		Assert.True(Social.AddNewFriend(friend));
		int coins = P.Coins;
		OpenPage();

		char last = friend[7];
		// Swaps the eighth character, using A unless it already is A, so the mistyped code always
		// differs from the friend's.
		string mistyped = friend.Substring(0, 7) + (last == 'A' ? 'B' : 'A');
		// A mistyped code, the player's own code, an existing friend and an empty entry each raise
		// the message popup, which OK closes.
		foreach (string code in new[] { mistyped, Social.FriendCode, friend, "" })
		{
			Type(code);
			Assert.Equal(new[] { "Massage" }, Popups());
			Assert.True(Click("OKButton"));
			Step(2);
		}
		Assert.Single(Rows());
		Assert.Single(Social.ProfileFriends);
		Assert.Equal(coins, P.Coins);
		Assert.Equal("Friends: 1", Find("FriendTotal").GetComponent<UILabel>().text);
		AssertNoScriptErrors();
	}

	[Fact]
	public void BackAndEscapeReturnToTitle()
	{
		StartGame();
		OpenPage();
		Assert.True(Click("BackButton"));
		StepUntilScene(Scene.Title);

		OpenPage();
		// After a made-up code is typed, the first Escape leaves no popup and keeps the friends
		// page; only the second Escape returns to the title.
		Type("XXXXXXXX");
		Key(KeyCode.Escape);
		Step();
		Assert.Empty(Popups());
		Assert.Equal(Scene.FriendsPage.ToString(), Application.loadedLevelName);
		Key(KeyCode.Escape);
		StepUntilScene(Scene.Title);
	}
}

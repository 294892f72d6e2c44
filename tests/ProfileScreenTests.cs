/*
 * Checks the hero profile screen: browsing heroes with arrows and buttons, Continue, Reset, Back
 * and Escape. Open loads the UserProfile scene directly and steps two frames. AssertShows compares
 * the description, the name sprite, the level text and the count of lit icons in the HP, attack
 * and range rows. Per-hero values are seeded as key-pair config entries before the screen opens.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The hero profile screen.
/// </summary>
public class ProfileScreenTests : GameTest
{
	static UserProfileManager Profiles { get { return Manager.UserProfileManager; } }

	void Open()
	{
		Manager.SceneManager.LoadScene(Scene.UserProfile);
		Step(2);
		Assert.Equal("UserProfile", Application.loadedLevelName);
	}

	static int[] LitStatusIcons()
	{
		// Counts the enabled sprites in each row, in HP, attack, range order; hero 1 gives 3, 3,
		// 3.
		return new[] { "HpStatus", "AttackStatus", "RangeStatus" }
			.Select(row => GameObject.Find(row).GetComponentsInChildren<UISprite>().Count(s => s.enabled)).ToArray();
	}

	void AssertShows(int hero, string level, params int[] status)
	{
		Assert.Equal("About Hero " + hero + ", the hero.", Find<UILabel>("HeroDesc").text);
		Assert.Equal("charName_hero" + hero, Find<UISprite>("HeroName").spriteName);
		Assert.Equal(level, Find<UILabel>("HeroInfo").text);
		Assert.Equal(status, LitStatusIcons());
	}

	[Fact]
	public void ArrowsAndHeroButtonsBrowseTheHeroes()
	{
		StartGame();
		// With this entry, hero 2 shows Lv. 3 when browsed to.
		Profiles.AddKeyPairConfig("Hero2_Hero2", "3");
		Open();
		AssertShows(1, "Lv. 1", 3, 3, 3);

		Assert.True(Click("RightArrow"));
		AssertShows(2, "Lv. 3", 3, 3, 1);
		Assert.NotNull(Find("HeroImage2"));
		Assert.Null(Find("HeroImage1"));
		// The arrows wrap: right from hero 3 goes to hero 1, and left from hero 1 goes to hero 3.
		Click("RightArrow");
		AssertShows(3, "Lv. 1", 2, 3, 3);
		Click("RightArrow");
		AssertShows(1, "Lv. 1", 3, 3, 3);
		Click("LeftArrow");
		AssertShows(3, "Lv. 1", 2, 3, 3);

		Assert.True(Click("Hero2Button"));
		AssertShows(2, "Lv. 3", 3, 3, 1);
		Assert.NotNull(Find("HeroImage2"));
		Assert.Null(Find("HeroImage3"));
		Click("RightArrow");                    // on from the tapped hero
		AssertShows(3, "Lv. 1", 2, 3, 3);

		// Disabling and re-enabling the panel keeps the shown hero, so right still moves from 3 to
		// 1.
		GameObject panel = ((UserProfilePanel)Object.FindObjectOfType(typeof(UserProfilePanel))).gameObject;
		panel.SetActive(false);
		panel.SetActive(true);
		Click("RightArrow");                    // one hero on, after the panel came back
		AssertShows(1, "Lv. 1", 3, 3, 3);
		AssertNoScriptErrors();
	}

	[Fact]
	public void ContinueSelectsTheShownHeroAndLeadsToItsOpeningOrTheMap()
	{
		StartGame();
		Open();
		Click("RightArrow");
		Assert.True(Click("ContinueButton"));
		// Continue selects the shown hero. Hero 2, without a passed tutorial, goes to its opening;
		// hero 3, with one, goes to the map.
		Assert.Equal("Hero2", Profiles.GetSelectedHero());
		Assert.Equal("OP_Hero2", Arrive());

		Profiles.AddKeyPairConfig("Hero3_PassedTutorial", "1");
		Open();
		Click("Hero3Button");
		Assert.True(Click("ContinueButton"));
		Assert.Equal("MapSelection", Arrive());

		// The selected hero persists across a relaunch and is shown on opening.
		Relaunch();
		Open();
		Assert.Equal("Hero3", Profiles.GetSelectedHero());
		AssertShows(3, "Lv. 1", 2, 3, 3);
		Assert.NotNull(Find("HeroImage3"));
	}

	[Fact]
	public void ResetConfirmRestoresTheShownHeroAndCancelKeepsIt()
	{
		StartGame();
		UserProfile profile = P;
		profile.Coins = 500;
		profile.HeroLevel = 3;
		profile.LevelProgress[1] = 8;
		profile.CurrentDungeon = 2;
		profile.CurrentStage = 3;
		profile.SaveUserProfile();
		// Hero 2's coins are seeded to check that Reset touches only the shown hero.
		Profiles.AddKeyPairConfig("Hero2_CoinTotal", "200");
		Open();
		Assert.Equal("Lv. 3", Find<UILabel>("HeroInfo").text);

		Assert.True(Click("ResetButton"));
		Assert.Equal("Reset", Find<UILabel>("Title").text);
		Assert.Equal(Localization.instance.Get("txt_RestoreProfileMsg"), Find<UILabel>("Message").text);
		// Cancel saves nothing, so the reloaded profile still has 500 coins.
		Assert.True(Click("CancelButton"));
		Assert.False(Manager.PopupManager.IsShowing);
		Profiles.ReloadUserProfile();
		Assert.Equal(500, profile.Coins);
		Assert.Equal("Lv. 3", Find<UILabel>("HeroInfo").text);

		Click("ResetButton");
		// OK restores hero 1 to 0 coins, level 1, stage 1-1 and progress "1,1", while hero 2's 200
		// coins stay.
		Assert.True(Click("OKButton"));
		Assert.Equal("Lv. 1", Find<UILabel>("HeroInfo").text);
		Profiles.ReloadUserProfile();
		Assert.Equal(0, profile.Coins);
		Assert.Equal(1, profile.HeroLevel);
		Assert.Equal(1, profile.CurrentDungeon);
		Assert.Equal(1, profile.CurrentStage);
		Assert.Equal("1,1", Profiles.GetKeyPairConfig("Hero1_LevelProgress"));
		Assert.Equal("200", Profiles.GetKeyPairConfig("Hero2_CoinTotal"));
		AssertNoScriptErrors();
	}

	[Fact]
	public void EscapeHidesPopupFirstAndBackReturnsToTitle()
	{
		StartGame();
		Open();
		Click("ResetButton");
		Assert.True(Manager.PopupManager.IsShowing);
		// Escape first closes only the popup; a second Escape goes to Title.
		Key(KeyCode.Escape);
		Assert.False(Manager.PopupManager.IsShowing);
		Assert.Equal("UserProfile", Application.loadedLevelName);
		Key(KeyCode.Escape);
		Assert.Equal("Title", Arrive());

		Open();
		Assert.True(Click("BackButton"));
		Assert.Equal("Title", Arrive());
		AssertNoScriptErrors();
	}

	[Fact]
	public void CountersShowTheSelectedProfilesCoinsAndGems()
	{
		StartGame();
		UserProfile profile = P;
		profile.Coins = 120;
		profile.Gems = 7;
		profile.SaveCoinsGem();
		// Coins are kept per hero, 120 versus 40, while gems read 7 for both.
		Profiles.AddKeyPairConfig("Hero2_CoinTotal", "40");
		Open();
		Assert.Equal("120", Find<UILabel>("CoinText").text);
		Assert.Equal("7", Find<UILabel>("GemText").text);

		Click("RightArrow");
		Assert.Equal("40", Find<UILabel>("CoinText").text);
		Assert.Equal("7", Find<UILabel>("GemText").text);
	}
}

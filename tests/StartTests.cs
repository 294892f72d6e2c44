/*
 * Covers start-up: the first run through Program.Main, saving and reloading P, scene changes with
 * their back path, and the dialog popup's button flow. The Manager object outlives scene loads
 * while other scene objects go away, and Back returns to the scene that was current before. Saved
 * progress decides CurrentDungeon and CurrentStage on reload, and a malformed progress string
 * falls back to dungeon 1, stage 1.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// The start: first launch, saved profiles, scene changes, popups.
/// </summary>
public class StartTests : GameTest
{
	[Fact]
	public void FirstLaunchWritesDefaultProfilesAsksForTitleAndStopsOnPiracyCheck()
	{
		// No saved hero yet, so this is a true first launch.
		Assert.False(PlayerPrefs.HasKey("SelectedHero"));

		// Main reaches the title and then requests quit, yet still returns 0.
		int exit = Program.Main(new string[0]);

		Assert.Equal(0, exit);
		Assert.True(Runtime.QuitRequested);
		Assert.Equal("Title", Application.loadedLevelName);
		UserProfileManager profiles = Manager.UserProfileManager;
		Assert.Equal("Hero1", profiles.GetSelectedHero());
		// Each hero starts with its own key set to 1, progress 1,1 and zero coins.
		foreach (string hero in new[] { "Hero1", "Hero2", "Hero3" })
		{
			Assert.Equal("1", profiles.GetKeyPairConfig(hero + "_" + hero));
			Assert.Equal("1,1", profiles.GetKeyPairConfig(hero + "_LevelProgress"));
			Assert.Equal("0", profiles.GetKeyPairConfig(hero + "_CoinTotal"));
		}
	}

	[Fact]
	public void SavedProfileReadsBackOnNextLaunchAndMalformedProgressFallsBack()
	{
		StartGame();
		UserProfile profile = P;
		profile.Coins = 500;
		profile.Gems = 30;
		// Progress of 8 in dungeon 1 and 3 in dungeon 2 places the reloaded position at dungeon 2,
		// stage 3.
		profile.LevelProgress[1] = 8;
		profile.LevelProgress[2] = 3;
		List<string> army = new List<string>(profile.SelectedArmy);
		// Reversing the army lets the reload check show that order is kept.
		army.Reverse();
		profile.SelectedArmy = army;
		profile.SaveUserProfile();

		Relaunch();
		profile = P;
		Assert.Equal(500, profile.Coins);
		Assert.Equal(30, profile.Gems);
		Assert.Equal(8, profile.LevelProgress[1]);
		Assert.Equal(3, profile.LevelProgress[2]);
		Assert.Equal(2, profile.CurrentDungeon);
		Assert.Equal(3, profile.CurrentStage);
		Assert.Equal(army, profile.SelectedArmy);

		// The string 1,8,2 is not taken as valid progress, so the reload resets the position to 1,
		// 1.
		Manager.UserProfileManager.AddKeyPairConfig("Hero1_LevelProgress", "1,8,2");
		Manager.UserProfileManager.ReloadUserProfile();
		Assert.Equal(1, profile.CurrentDungeon);
		Assert.Equal(1, profile.CurrentStage);
	}

	[Fact]
	public void SceneChangeKeepsManagerAndBackReturns()
	{
		StartGame();
		GameObject manager = Find("Manager");
		// An object made in the title scene must be gone after the load, while Manager stays the
		// very same object.
		new GameObject("LeftInTitle");

		Manager.SceneManager.LoadScene(Scene.Option);
		Step();
		Assert.Equal(Scene.Option, Manager.SceneManager.CurrentScene);
		Assert.Null(Find("LeftInTitle"));
		Assert.Same(manager, Find("Manager"));

		Manager.SceneManager.OnClickBack();
		Step(10);
		Assert.Equal("Title", Application.loadedLevelName);

		// With the loading screen, the Loading scene comes first and CurrentScene still reports
		// Title until the target has loaded.
		Manager.SceneManager.LoadSceneWithLoadingScreen(Scene.Option);
		Step();
		Assert.Equal("Loading", Application.loadedLevelName);
		Assert.Equal(Scene.Title, Manager.SceneManager.CurrentScene);
		Step(10);
		Assert.Equal("Option", Application.loadedLevelName);
		Assert.Same(manager, Find("Manager"));

		Manager.SceneManager.OnClickBack();
		Step(10);
		Assert.Equal(Scene.Title, Manager.SceneManager.CurrentScene);
		AssertNoScriptErrors();
	}

	[Fact]
	public void PopupShowsTitleAndMessageAndOkReachesHandlerWithConfirmThenFinishHide()
	{
		StartGame();
		List<PopupResponse> responses = new List<PopupResponse>();
		// The definition key is the dialog's PopupType number; the attributes set the texts and
		// hide the close button.
		Definition def = new Definition(((int)PopupType.Dialog).ToString());
		def.AttributeMap.Add("Title", "Reset");
		def.AttributeMap.Add("Message", "Reset this hero?");
		def.AttributeMap.Add("OKButtonLabel", "Yes");
		def.AttributeMap.Add("CloseButtonVisible", "false");

		// responses.Add collects every response the handler receives, in order.
		PopupController popup = Manager.PopupManager.ShowPopup(responses.Add, def);
		Step();

		Assert.IsType<MessagePopup>(popup);
		Assert.True(Manager.PopupManager.IsShowing);
		Assert.Equal("Reset", popup.transform.Find("Title").GetComponent<UILabel>().text);
		Assert.Equal("Reset this hero?", popup.transform.Find("Message").GetComponent<UILabel>().text);
		Assert.Equal("Yes", popup.transform.Find("OKButton/Label").GetComponent<UILabel>().text);
		Assert.False(popup.transform.Find("CancelButton").gameObject.activeSelf);
		Assert.False(popup.transform.Find("CloseButton").gameObject.activeSelf);

		Assert.True(Click(popup.transform.Find("OKButton").gameObject));

		Assert.Equal(new[] { PopupResponse.Confirm, PopupResponse.FinishHide }, responses);
		Assert.False(Manager.PopupManager.IsShowing);
		// The == check uses Unity's destroyed-object comparison, so it passes once the popup is
		// destroyed.
		Assert.True(popup == null);
	}
}

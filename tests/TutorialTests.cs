/*
 * Plays through each hero's opening battle. EnterTutorial loads the profile screen, picks a hero
 * and continues into OP_Hero<n>. NextPopup waits up to 3000 steps for a DialogPopup and checks its
 * id and message, with the message key built from the id padded to two digits (id 7 gives
 * txt_Tutorial07). ReadPopup clicks Next until the popup is gone, and AssertWaits shows that
 * nothing follows until the asked action is done. Other tests drive TutorialPopupControl directly
 * to check camera targets and the pointer, and check that the profile's skill and summon slots
 * return after the tutorial.
 */
using System.Linq;
using HutongGames.PlayMaker.Actions;
using UnityEngine;
using Xunit;

// The tutorial, the hero's opening battle.
public class TutorialTests : GameTest
{
	/// <summary>
	/// These properties are evaluated on each access, so they follow the current scene's hero,
	/// camera target and pointer instead of a value kept from the start.
	/// </summary>
	static Hero Hero { get { return Units.SummonedHero; } }
	static GameObject CameraTarget { get { return Camera.mainCamera.GetComponent<CameraMove>().target; } }
	static Vector3 Pointer { get { return GameObject.Find("UI/Pointer").transform.position; } }

	/// <summary>From the hero profile screen, the hero's continue, into its opening battle.</summary>
	void EnterTutorial(int hero)
	{
		StartGame();
		Continue(hero);
		Assert.Equal("OP_Hero" + hero, Application.loadedLevelName);
		Step(2);
	}

	void Continue(int hero)
	{
		Manager.SceneManager.LoadScene(Scene.UserProfile);
		Step(2);
		Assert.True(Click("Hero" + hero + "Button"));
		Assert.True(Click("ContinueButton"));
		Arrive();
	}

	static DialogPopup Popup()
	{
		// When several popups exist, the last object returned is used. When none is left the
		// result is null, which ReadPopup and AssertWaits treat as closed.
		return UnityEngine.Object.FindObjectsOfType(typeof(DialogPopup)).Cast<DialogPopup>().LastOrDefault();
	}

	static string Text(string key)
	{
		return Localization.instance.Get(key);
	}

	/// <summary>Waits for the next tutorial popup and checks its first page.</summary>
	void NextPopup(int tutorialID)
	{
		StepUntil(() => Popup() != null, 3000);
		Assert.Equal(tutorialID, Popup().tutorialID);
		Assert.Equal(Text("txt_Tutorial" + tutorialID.ToString("00")), Popup().transform.Find("Message").GetComponent<UILabel>().text);
	}

	void Next()
	{
		Assert.True(Click(Popup().transform.Find("NextButton").gameObject));
	}

	/// <summary>Next through the popup's pages; the last one closes it.</summary>
	void ReadPopup()
	{
		// The loop is capped at 10 clicks, so a popup that never closes fails on the following
		// Assert.Null instead of looping forever.
		for (int i = 0; i < 10 && Popup() != null; i++) Next();
		Assert.Null(Popup());
	}

	/// <summary>Nothing new comes while the step is not done.</summary>
	void AssertWaits()
	{
		// No new popup within 1.5 seconds is taken as proof that the tutorial is still waiting for
		// the player.
		Seconds(1.5f);
		Assert.Null(Popup());
	}

	[Fact]
	public void TutorialStartsWithControlsLockedNoMPAndTheFirstPage()
	{
		EnterTutorial(1);
		NextPopup(1);
		Assert.Equal(Text("txt_TutorialTitle"), Popup().transform.Find("Title").GetComponent<UILabel>().text);
		// At the start MP is near zero, with a capacity of 15 and 30 needed for level 1. Skill
		// colliders are off and summon buttons are disabled with index -1, so clicking Summon01 is
		// refused.
		Assert.InRange(MPGenerator.PlayerMP, 0f, 0.2f);
		Assert.Equal(15, MP.Capacity);
		Assert.Equal(30d, MP.RequireMP);
		Assert.Equal(0, MP.CurrentMPLevel);
		foreach (SkillButton skill in UnityEngine.Object.FindObjectsOfType(typeof(SkillButton)))
			Assert.False(skill.collider.enabled);
		foreach (SummonButton summon in UnityEngine.Object.FindObjectsOfType(typeof(SummonButton)))
		{
			Assert.Equal(-1, summon.summonIndex);
			Assert.False(summon.enabled);
		}
		Assert.Null(Find("ItemButton01"));
		Assert.False(Click("Summon01"));
		// The demo skill takes the first skill slot at level 1.
		Assert.Equal("HEROSP03", Hero.SpDef[0].Key);
		Assert.Equal("HEROSP03", P.SelectedSP[0]);
		AssertNoScriptErrors();
	}

	[Theory]
	[InlineData(1)]
	[InlineData(2)]
	[InlineData(3)]
	public void EachStepWaitsForWhatItAsksThenTheNextPageShows(int hero)
	{
		// Heroes 1 to 3 follow the same flow. Each popup is read, the pointer lands on the next
		// control, AssertWaits shows that nothing advances until that control is used, and the
		// following popup id then appears.
		EnterTutorial(hero);
		NextPopup(1);
		ReadPopup();
		Assert.Equal(GameObject.Find("UI/RightPoint").transform.position, Pointer);
		AssertWaits();
		// The OnPress true and false messages hold the Right control down for two seconds, then
		// release it.
		Find("Right").SendMessage("OnPress", true);
		Seconds(2f);
		Find("Right").SendMessage("OnPress", false);
		NextPopup(7);                                  // the goblin came: section 1
		ReadPopup();
		NextPopup(8);                                  // the Hilgave hit the hero: section 2
		Assert.True(Hero.Hp < Hero.MaxHp);
		ReadPopup();
		Assert.Equal(GameObject.Find("UI/SkillLock").transform.position, Pointer);
		AssertWaits();
		Assert.True(Click("SkillLock"));
		NextPopup(10);                                 // the skill killed it, coins dropped: section 3
		Assert.NotNull(Find("Drop_TCoins"));
		// Each page of popup 10 moves the camera. The first Next targets the tutorial goblin, the
		// second returns to the hero, and the third closes the popup and points at SummonLock.
		Next();
		Assert.Equal("Tutorial_Goblin_01", CameraTarget.name);
		Next();
		Assert.Same(Hero.gameObject, CameraTarget);
		Next();
		Assert.Equal(GameObject.Find("UI/SummonLock").transform.position, Pointer);
		AssertWaits();
		Assert.True(Click("SummonLock"));
		NextPopup(13);                                 // the ally came out: section 4
		Assert.Equal("Summon_Trump", CameraTarget.name);
		ReadPopup();
		NextPopup(15);                                 // the goblin fell, a potion dropped: section 5
		ReadPopup();
		AssertWaits();
		Assert.True(Click("Drop_CI07_MPPotion"));
		NextPopup(18);                                 // picked up: section 6
		ReadPopup();
		AssertWaits();
		Assert.True(Click("ItemButton04"));             // the potion's slot
		NextPopup(20);                                 // MP full: section 7
		Assert.Equal(30f, MPGenerator.PlayerMP);
		ReadPopup();
		AssertWaits();
		Assert.True(Click("PopCorn"));
		NextPopup(22);                                 // MP levelled up: section 8
		Assert.Equal(1, MP.CurrentMPLevel);
		ReadPopup();
		// Right is left pressed, with no release, until popup 24 reports the enemy portal gone.
		Find("Right").SendMessage("OnPress", true);
		NextPopup(24);                                 // the enemy portal fell: section 9
		Assert.True(Units.EnemyPortal == null);
		AssertNoScriptErrors();
	}

	[Fact]
	public void PopupControlNextReadiesTheDemoSkillAndCloseMovesThePointer()
	{
		EnterTutorial(2);
		ReadPopup();
		// Entering section 2 on the Tutorial object must show popup 8 with the arrow active. The
		// first Next sets the manager's id to 9 and enables Skill01, whose use starts the first
		// cooldown. The second Next closes the popup, sets id 10, removes the arrow and moves the
		// pointer onto Skill1.
		TutorialPopupControl control = new TutorialPopupControl();
		control.tutorialSection = 2;
		control.Enter(Find("Tutorial"));
		TutorialManager manager = Find<TutorialManager>("Tutorial");
		NextPopup(8);
		Assert.True(Find("UI/Arrow").activeSelf);
		Next();
		Assert.Equal(9, manager.tutorialID);
		Assert.True(Find("Skill01").collider.enabled);
		Assert.True(Click("Skill01"));
		Assert.True(Find<SkillButton>("Skill01").heroControl.SpCoolDownTimer[0] > 0);
		Next();
		Assert.Null(Popup());
		Assert.Equal(10, manager.tutorialID);
		Assert.Null(Find("UI/Arrow"));
		Assert.Equal(GameObject.Find("UI/Skill1").transform.position, Pointer);
		AssertNoScriptErrors();
	}

	[Fact]
	public void PopupControlSectionZeroPointsTheCameraAtThePortalsAndTheHero()
	{
		EnterTutorial(1);
		ReadPopup();
		// With its section left at the default, the control reopens popup 1. After three Nexts the
		// camera targets the home portal, then the enemy portal, whose x the camera matches to 3
		// decimals within 3 seconds, and then the hero. The sixth Next closes the popup.
		new TutorialPopupControl().Enter(Find("Tutorial"));
		NextPopup(1);
		for (int i = 0; i < 3; i++) Next();
		Assert.Same(Units.HomePortal.gameObject, CameraTarget);
		Next();
		Assert.Same(Units.EnemyPortal.gameObject, CameraTarget);
		Seconds(3f);
		Assert.Equal(UnitManager.ENEMY_PORTAL_X, Camera.mainCamera.transform.position.x, 3);
		Next();
		Assert.Same(Hero.gameObject, CameraTarget);
		Next();
		Assert.Null(Popup());
		AssertNoScriptErrors();
	}

	[Fact]
	public void WinningPassesTheTutorialAndTheNextContinueGoesToTheMap()
	{
		EnterTutorial(1);
		ReadPopup();
		// Defense is set to 0 before the 100000 hit. The win must mark the tutorial passed before
		// OK is pressed.
		Units.EnemyPortal.Defense = 0;
		Units.EnemyPortal.TakeDamage(100000);
		StepUntil(() => Find("OKButton") != null, 3000);
		Assert.True(P.isPassedTutorial);
		Assert.True(Click("OKButton"));
		StepUntilScene(Scene.MapSelection);
		Assert.Equal(1, P.CurrentDungeon);             // the tutorial is no stage: progress stays
		Assert.Equal(1, P.CurrentStage);
		Assert.True(Click("BackButton"));               // back from the map skips the passed battle
		StepUntilScene(Scene.UserProfile);

		// After a relaunch, continuing with hero 1 must go straight to the map.
		Relaunch();
		Continue(1);
		Assert.Equal("MapSelection", Application.loadedLevelName);
		Assert.Equal("HEROSP01", P.SelectedSP[0]);      // the demo skill was given back
		AssertNoScriptErrors();
	}

	[Fact]
	public void LeavingTheTutorialGivesBackTheProfilesSkillAndSummonSlot()
	{
		EnterTutorial(3);
		// The profile's summon at the tutorial index is kept before setupSummon replaces it with
		// Trump. Loading another scene must restore both it and HEROSP09 in place of the
		// tutorial's HEROSP11.
		string summon = P.SelectedSummonArmy[TutorialManager.TUTORIAL_SUMMON_INDEX];
		Find<TutorialManager>("Tutorial").setupSummon();
		Assert.Equal("Trump", P.SelectedSummonArmy[TutorialManager.TUTORIAL_SUMMON_INDEX]);
		Assert.Equal("HEROSP11", P.SelectedSP[0]);
		Manager.SceneManager.LoadScene(Scene.MapSelection);
		Step(2);
		Assert.Equal(summon, P.SelectedSummonArmy[TutorialManager.TUTORIAL_SUMMON_INDEX]);
		Assert.Equal("HEROSP09", P.SelectedSP[0]);
		AssertNoScriptErrors();
	}
}

/*
 * Drives the PVE battle scene through GameTest's frame and time stepping. Each test starts the
 * game, sets the selected profile's dungeon and stage, and loads GamePlay. It then acts through
 * clicks, held buttons, direct damage or spawned enemies, and checks units, MP, popups and the
 * saved profile. Units, Level, MP and Core read components on the scene's GameCore object, so they
 * only work once the battle scene is in. Several tests Relaunch to prove a result reached the
 * PlayerPrefs file and not just memory. Most end with AssertNoScriptErrors, since a script's
 * exception is logged rather than failing the test.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

// The PVE battle.
public class BattleTests : GameTest
{
	// The battle of (dungeon, stage), its match started; before runs on the profile first.
	void Enter(int dungeon = 1, int stage = 1, Action before = null)
	{
		// StartGame comes first because P reads the selected profile, which exists only after the
		// first-launch setup. The before action runs after that but ahead of the load, so the
		// battle reads its edits when the scene starts.
		StartGame();
		if (before != null) before();
		P.CurrentDungeon = dungeon;
		P.CurrentStage = stage;
		// The scene reads CurrentDungeon and CurrentStage while loading, so both are set first;
		// the two frames let its Start and a first Update run.
		Load(Scene.GamePlay, 2);
	}

	static Character Spawn(string key, float x)
	{
		// The unit is placed on the unit row (UNIT_Y, z 0) at the given x and owned by the enemy
		// side; its Character component is returned for damage and HP checks.
		Definition def = Manager.ArmyUnitConfig.GetDefinitionByInternalKey(key);
		return Units.UnitSpawn("Test_" + key, def, new Vector3(x, UnitManager.UNIT_Y, 0), UnitOwner.Enemy).GetComponent<Character>();
	}

	static string Popup(string label)
	{
		// Returns the text of the named child label on the last MessagePopup that
		// FindObjectsOfType returns, or null when no MessagePopup exists.
		return UnityEngine.Object.FindObjectsOfType(typeof(MessagePopup)).Cast<MessagePopup>()
			.Select(p => p.transform.Find(label).GetComponent<UILabel>().text).LastOrDefault();
	}

	[Fact]
	public void EnterStageSidesStandMPFillsWavesComeAndBarCounts()
	{
		Enter();
		Assert.True(Units.SummonedHero.Hp > 0);
		Assert.True(Units.HomePortal.Hp > 0);
		Assert.True(Units.EnemyPortal.Hp > 0);
		// The small margin above 10 allows for MP regenerating during the two load frames.
		Assert.InRange(MPGenerator.PlayerMP, 10f, 10.2f);     // defaultMP
		Seconds(2f);
		// Worked number: about 10 at the start plus 2 s × 2 a second gives 14, with the range
		// absorbing frame rounding.
		Assert.InRange(MPGenerator.PlayerMP, 13.8f, 14.3f);   // level 1: 2 a second
		Assert.Empty(Units.UnitCounter.EnemySpawnList);
		// With units due at 3 s and 4 s, one enemy is out at 3.5 s and two are out at 4.7 s.
		Seconds(1.5f);                                         // first wave after 3 s, a unit a second
		Assert.Single(Units.UnitCounter.EnemySpawnList);
		Seconds(1.2f);
		Assert.Equal(2, Units.UnitCounter.EnemySpawnList.Count);

		UIFilledSprite bar = GameObject.Find("WaveBar").GetComponent<UIFilledSprite>();
		// The wave bar shows the share of the stage's enemies still to fall, so one kill out of
		// five leaves 0.8, compared to three decimals.
		Units.UnitCounter.EnemySpawnList[0].GetComponent<Character>().TakeDamage(1000);
		Assert.Equal(4f / 5f, bar.fillAmount, 3);              // 5 enemies in the stage's waves
		// Steps at most 3000 frames for the list to reach four; StepUntil fails the test if it
		// never does.
		StepUntil(() => Units.UnitCounter.EnemySpawnList.Count == 4, 3000);  // second wave after 5 s more

		P.CurrentDungeon = 2;                                  // level007: a preset killCount of 8
		P.CurrentStage = 3;
		// Loading GamePlay again replaces the running battle without a new StartGame, so the
		// profile's stage fields set above decide which level comes in.
		Load(Scene.GamePlay, 2);
		Spawn("E02_Orc", 20).TakeDamage(10000);
		Assert.Equal("7", Find<UILabel>("KillRemain").text);  // the kills still to make
		AssertNoScriptErrors();
	}

	[Fact]
	public void SummonTakesMPAndCoolsDownRefusedWithoutMPOrDuringCooldown()
	{
		Enter();
		SummonButton button = Find<SummonButton>("Summon01");
		// summonIndex picks which of the profile's selected army keys this button summons; cost
		// and cooldown are then read from that unit's definition, so the test follows the data,
		// not fixed numbers.
		string key = P.SelectedSummonArmy[button.summonIndex];
		Definition def = Manager.ArmyUnitConfig.GetDefinitionByInternalKey(key);
		float cost = float.Parse(def.GetAttributeValue("requireMP"));
		int before = Units.GetUnits(UnitOwner.Player).Count;

		// Worked number: one MP above the cost leaves 1 after the summon; the range up to 1.2
		// allows for regeneration in the click's frame.
		MPGenerator.PlayerMP = cost + 1;
		Assert.True(Click("Summon01"));
		Assert.Equal(before + 1, Units.GetUnits(UnitOwner.Player).Count);
		Assert.InRange(MPGenerator.PlayerMP, 1f, 1.2f);
		Assert.True(button.FilledButton.fillTarget.fillAmount > 0f);   // the cooldown fill shows

		// MP is refilled so that only the running cooldown can explain the refusal.
		MPGenerator.PlayerMP = cost + 1;                       // cooling down
		Click("Summon01");
		Assert.Equal(before + 1, Units.GetUnits(UnitOwner.Player).Count);

		// Waiting the definition's coolDownTime brings the cooldown fill back to exactly zero.
		Seconds(float.Parse(def.GetAttributeValue("coolDownTime")));
		Assert.Equal(0f, button.FilledButton.fillTarget.fillAmount);
		// One below the cost is refused, and exactly the cost is accepted, so the check is "at
		// least the cost".
		MPGenerator.PlayerMP = cost - 1;                       // not enough MP
		Click("Summon01");
		Assert.Equal(before + 1, Units.GetUnits(UnitOwner.Player).Count);
		MPGenerator.PlayerMP = cost;
		Click("Summon01");
		Assert.Equal(before + 2, Units.GetUnits(UnitOwner.Player).Count);
		AssertNoScriptErrors();
	}

	[Fact]
	public void MPLevelUpRaisesRateAndCapacityNotPastTheTop()
	{
		Enter();
		// Worked number: 25 − 20 leaves 5, with up to 0.3 allowed for regeneration in the click's
		// frame.
		MPGenerator.PlayerMP = 25;                             // level 1 costs 20
		Click("PopCorn");
		Assert.Equal(1, MP.CurrentMPLevel);
		Assert.Equal(3.0, MP.GenMPRate);
		Assert.Equal(45.0, MP.Capacity);
		Assert.InRange(MPGenerator.PlayerMP, 5f, 5.3f);

		// At the top level a click neither raises the level nor takes MP, so MP stays at 40 plus
		// regeneration.
		MP.CurrentMPLevel = 4;                                 // the top row
		MPGenerator.PlayerMP = 40;
		Click("PopCorn");
		Assert.Equal(4, MP.CurrentMPLevel);
		Assert.InRange(MPGenerator.PlayerMP, 40f, 40.3f);
		AssertNoScriptErrors();
	}

	[Fact]
	public void SkillHurtsFoesInReachAndIsRefusedDuringCooldown()
	{
		Enter();
		Hero hero = Units.SummonedHero;
		Character near = Spawn("E04_Ogre", hero.transform.position.x + 4);
		Character far = Spawn("E04_Ogre", hero.transform.position.x + 15);
		// All three are frozen so that nobody walks or strikes, and any HP change comes from the
		// skill alone.
		near.TriggerFreezeUnit(true);
		far.TriggerFreezeUnit(true);
		hero.TriggerFreezeUnit(true);
		SkillButton skill = Find<SkillButton>("Skill01");

		// The near Ogre at 4 units is hurt while the one at 15 keeps full HP, so the skill's reach
		// lies between those distances.
		Assert.True(Click("Skill01"));
		Assert.True(near.Hp < near.MaxHp);
		Assert.Equal(far.MaxHp, far.Hp);
		// Index 0 is this first skill's cooldown timer.
		Assert.True(skill.heroControl.SpCoolDownTimer[0] > 0);
		Assert.True(skill.FilledButton.fillTarget.fillAmount > 0f);   // the cooldown fill shows

		// HP is recorded so the second click, made during the cooldown, can be shown to do no
		// damage.
		float hp = near.Hp;
		Click("Skill01");
		Assert.Equal(hp, near.Hp);
		AssertNoScriptErrors();
	}

	[Fact]
	public void SummonedUnitFightsByItselfHitsForDamageLessDefenceAndFallsAtZeroHp()
	{
		Enter();
		Units.SummonedHero.TriggerFreezeUnit(true);            // the fight is the unit's alone
		// 20 MP pays for the first slot's unit, checked below to be the Soldier.
		MPGenerator.PlayerMP = 20;
		Click("Summon01");
		// Last() takes the unit just added by the summon.
		Character soldier = Units.GetUnits(UnitOwner.Player).Last();
		Assert.Equal("S01_Soldier", soldier.unitDef.Key);
		Character ogre = Spawn("E04_Ogre", soldier.transform.position.x + 4);
		// Steps at most 300 frames while the two walk into range, stopping at the first drop in
		// the Ogre's HP.
		StepUntil(() => ogre.Hp < ogre.MaxHp, 300);            // both walk until in range
		// Worked number: 400 − (8 − 3) = 395, so exactly one blow has landed when HP first drops.
		Assert.Equal(400f - (8f - 3f), ogre.Hp);               // Soldier level 1: damage 8; Ogre: defence 3
		// A destroyed Unity object compares equal to null, so this waits at most 600 frames for
		// the soldier's removal.
		StepUntil(() => soldier == null, 600);                 // the Ogre's 25 a blow: 80 HP last 4 blows
		Assert.DoesNotContain(soldier, Units.GetUnits(UnitOwner.Player));
		AssertNoScriptErrors();
	}

	static void Hold(string button, bool press)
	{
		// Sends OnPress to the named object as a touch press or release would; DontRequireReceiver
		// keeps a missing handler from being an error.
		GameObject.Find(button).SendMessage("OnPress", press, SendMessageOptions.DontRequireReceiver);
	}

	[Fact]
	public void HeroMovesWhileHeldAndStaysInTheMap()
	{
		Enter();
		Transform hero = Units.SummonedHero.transform;
		float start = hero.position.x;
		Hold("Right", true);
		Seconds(1f);
		Hold("Right", false);
		float moved = hero.position.x;
		// One second held must carry the hero more than one unit; the next second with nothing
		// held must leave it where it stopped.
		Assert.True(moved > start + 1f);
		Seconds(1f);
		Assert.Equal(moved, hero.position.x, 3);

		Hold("Left", true);
		// The press lasts beyond the point where the hero would meet the edge, so the check is on
		// the clamp and not on where the walk happens to end.
		Seconds(4f);                                           // 2 a second: the edge and on past it
		Hold("Left", false);
		Assert.Equal(1f, hero.position.x, 3);                 // map edge (x 0) plus the hero's margin
		AssertNoScriptErrors();
	}

	static string Qty(string item)
	{
		// Reads the saved quantity under the hero's key plus the item key, so it is a string and
		// shows that quantities are kept per hero.
		return Manager.UserProfileManager.GetKeyPairConfig(P.HeroKey + "_" + item + "_ItemQty");
	}

	[Fact]
	public void SlotItemTakesEffectAndItsQuantityDropsSavedRefusedAtZero()
	{
		// The heal potion quantity is set before the scene loads so that the first slot shows it
		// from the start.
		Enter(before: () => P.InGameItemQty["CI01_HealPotion"] = 1);
		SlotItemButton slot = Find<SlotItemButton>("ItemButton01");
		Assert.Equal("CI01_HealPotion", slot.ItemKey);
		Assert.Equal("1", slot.FilledButton.Label.text);
		Hero hero = Units.SummonedHero;
		// Worked number: 150 taken and 100 healed gives MaxHp − 50, so no cap at MaxHp comes into
		// play.
		hero.TakeDamage(150);

		Click("ItemButton01");
		Assert.Equal(hero.MaxHp - 150 + 100, hero.Hp);
		// The drop to zero is checked in memory, in the saved store and on the slot's label.
		Assert.Equal(0, P.InGameItemQty["CI01_HealPotion"]);
		Assert.Equal("0", Qty("CI01_HealPotion"));
		Assert.Equal("0", slot.FilledButton.Label.text);

		// Five seconds pass so that only the zero quantity can explain the refusal.
		Seconds(5f);
		float hp = hero.Hp;
		Click("ItemButton01");
		Assert.Equal(hp, hero.Hp);
		Assert.Equal(0, P.InGameItemQty["CI01_HealPotion"]);
		AssertNoScriptErrors();
	}

	[Fact]
	public void FreezePotionHoldsTheFoesForItsSecondsThenTheyWalkAgain()
	{
		Enter(before: () => P.InGameItemQty["CI03_FreezePotion"] = 1);
		Character goblin = Spawn("E01_Goblin", 20);
		// Clicks the single slot whose ItemKey is the freeze potion, whatever its position among
		// the slots.
		Click(UnityEngine.Object.FindObjectsOfType(typeof(SlotItemButton)).Cast<SlotItemButton>()
			.Single(s => s.ItemKey == "CI03_FreezePotion").gameObject);
		float x = goblin.transform.position.x;
		// At 2.8 s the 3 s freeze still holds; 0.5 s later it has ended, and the Goblin, spawned
		// at x 20, walks toward smaller x.
		Seconds(2.8f);
		Assert.Equal(x, goblin.transform.position.x);         // affectedValue 3 s
		Assert.Equal(0, P.InGameItemQty["CI03_FreezePotion"]);
		Seconds(0.5f);
		Assert.True(goblin.transform.position.x < x);
		AssertNoScriptErrors();
	}

	[Fact]
	public void BeforeGameItemAppliesAtTheStartAndIsUsedUp()
	{
		Enter(before: () =>
		{
			// The item is given a quantity and marked activated, so the battle start applies it
			// and uses it up.
			P.BeforeGameItemQty["CI10_PowerPotion"] = 1;
			P.ActivatedItem.Add("CI10_PowerPotion");
		});
		Hero hero = Units.SummonedHero;
		// Worked number: 20 × 1.2 = 24.
		Assert.Equal(20f * 1.2f, hero.Damage, 3);             // Hero1 level 1: 20
		Assert.Equal(0, P.BeforeGameItemQty["CI10_PowerPotion"]);
		Assert.Equal("0", Qty("CI10_PowerPotion"));
		// The saved used-item list is left empty once the item is spent.
		Assert.Empty(Manager.UserProfileManager.GetListConfig(P.HeroKey + "_UsedItem"));
		AssertNoScriptErrors();
	}

	[Fact]
	public void FallenEnemiesDropCoinsAndItemsThatArePickedUp()
	{
		Enter();
		ItemManager items = Core.GetComponent<ItemManager>();
		int potions = P.InGameItemQty["CI01_HealPotion"];
		// The Ogre killed at x 20 leaves drops, which the frame that follows brings out as
		// clickable objects.
		Spawn("E04_Ogre", 20).TakeDamage(10000);
		Step();
		Assert.True(Click("Drop_DropCoins"));
		// Picking up the coin drop adds the Ogre's 25 to the ItemManager's collected coins.
		Assert.Equal(25, items.CollectedCoin);
		Assert.True(Click("Drop_CI01_HealPotion"));
		Assert.Equal(potions + 1, P.InGameItemQty["CI01_HealPotion"]);
		// The picked-up potion is counted in memory and saved.
		Assert.Equal((potions + 1).ToString(), Qty("CI01_HealPotion"));

		Spawn("E01_Goblin", 20).TakeDamage(10000);
		// The Ogre's coins were already taken, so the object sought is the Goblin's drop, left
		// lying until it goes.
		Seconds(Item.DEFAULT_APPEAR_TIME + 1);                 // left lying, it goes
		Assert.Null(Find("Drop_DropCoins"));
		AssertNoScriptErrors();
	}

	[Fact]
	public void PauseStopsTimeAndContinueResumes()
	{
		Enter();
		GameTimer timer = Find<GameTimer>("Timer");
		Click("Pause");
		Assert.Equal(new[] { "Continue", "Restart", "Exit" },
			new[] { "OKButton", "CancelButton", "CloseButton" }.Select(b => Find(b).transform.Find("Label").GetComponent<UILabel>().text));
		Assert.True(Level.isGamePaused());
		// At time scale 0 scaled time stands still, so neither the timer nor MP may change over
		// the next 2 s.
		Assert.Equal(0f, Time.timeScale);
		float t = timer.GetTimeBaseOnSecond();
		float mp = MPGenerator.PlayerMP;
		Seconds(2f);
		Assert.Equal(t, timer.GetTimeBaseOnSecond());
		Assert.Equal(mp, MPGenerator.PlayerMP);

		Assert.True(Click("OKButton"));
		Assert.False(Level.isGamePaused());
		Assert.Equal(1f, Time.timeScale);
		Seconds(1f);
		// After Continue, one second must add more than 0.9 to the timer.
		Assert.True(timer.GetTimeBaseOnSecond() > t + 0.9f);

		// Key presses down in one frame and up in the next, after which the battle is paused
		// again.
		Key(KeyCode.Escape);                                   // Escape pauses too
		Assert.True(Level.isGamePaused());
		AssertNoScriptErrors();
	}

	[Fact]
	public void PauseRestartPlaysTheStageAgainForItsEnergyAndExitLeavesForTheMapAsALoss()
	{
		Enter(1, 2);
		int coins = P.Coins;
		EPProfile ep = Manager.EnergyControl.GetEPProfile(P.HeroKey);
		// Worked number: Restart at 3 energy and costEP 1 leaves 2.
		ep.Energy = 3;
		Seconds(2f);
		Click("Pause");
		// CancelButton is Restart.
		Assert.True(Click("CancelButton"));
		// Arrive steps past the hero profile screen and the loading screen.
		Assert.Equal("GamePlay", Arrive());
		Step(2);
		Assert.Equal(2, ep.Energy);                            // costEP 1
		// The timer starts again near zero and time runs normally.
		Assert.InRange(Find<GameTimer>("Timer").GetTimeBaseOnSecond(), 0f, 0.5f);
		Assert.Equal(1f, Time.timeScale);

		// At zero energy Restart is refused with the WarnEP popup, and the battle scene stays
		// loaded.
		ep.Energy = 0;
		Click("Pause");
		Click("CancelButton");
		Assert.Equal(new[] { "WarnEP" }, Popups());
		Assert.Equal("GamePlay", Application.loadedLevelName);
		Manager.PopupManager.HideLastPopup();

		// Exit counts as a loss, so these collected coins are not paid out.
		Core.GetComponent<ItemManager>().CollectedCoin = 30;
		Click("Pause");
		Assert.True(Click("CloseButton"));
		StepUntilScene(Scene.MapSelection);
		// Leaving from the pause restores the time scale to 1.
		Assert.Equal(1f, Time.timeScale);
		Relaunch();
		// After a relaunch, saved progress in dungeon 1 is still stage 1.
		Assert.Equal(1, P.LevelProgress[1]);
		Assert.Equal(coins, P.Coins);
		AssertNoScriptErrors();
	}

	[Fact]
	public void WinAdvancesTheStageAddsCoinsAndSaves()
	{
		Enter(1, 1);
		int coins = P.Coins;
		// On a win the collected coins are added to the profile.
		Core.GetComponent<ItemManager>().CollectedCoin = 30;
		Units.EnemyPortal.TakeDamage(100000);
		Step();
		Assert.Equal(PlayerWinLose.Win, Level.PlayerWinLose);
		// The result popup appears only after endGameWaitTime, so half a second more is waited.
		Seconds(Level.endGameWaitTime + 0.5f);
		Assert.Equal("Victory", Popup("Title"));
		Assert.Contains("GameCore/GAME_END", Core.GetComponent<PlayMakerFSM>().SentEvents);
		// The stage has advanced before OK is clicked.
		Assert.Equal(2, P.CurrentStage);
		Assert.Equal(coins + 30, P.Coins);

		Click("OKButton");
		StepUntilScene(Scene.MapSelection);
		Relaunch();
		// The relaunch shows the progress and coins were saved.
		Assert.Equal(2, P.LevelProgress[1]);
		Assert.Equal(coins + 30, P.Coins);
		Load(Scene.MapSelection, 15);
		// On the map only the reached stages' buttons have their colliders on: stage 2 yes, stage
		// 3 no.
		Assert.True(Find("002").GetComponent<Collider>().enabled);    // stage 2 reached on the map
		Assert.False(Find("003").GetComponent<Collider>().enabled);
		Assert.Equal(2, P.CurrentStage);
		AssertNoScriptErrors();
	}

	[Fact]
	public void WinOfTheDungeonsLastStageOpensTheNextDungeon()
	{
		// Stage 4 is dungeon 1's last, and the progress marks it reached.
		Enter(1, 4);
		P.LevelProgress[1] = 4;
		Units.EnemyPortal.TakeDamage(100000);
		Seconds(Level.endGameWaitTime + 0.5f);
		// The win moves on to dungeon 2, stage 1, and the relaunch shows dungeon 2 unlocked and
		// kept.
		Assert.Equal(2, P.CurrentDungeon);
		Assert.Equal(1, P.CurrentStage);
		Relaunch();
		Assert.True(P.IsDungeonUnlocked(2));
		Assert.Equal(2, P.CurrentDungeon);

		// a replayed earlier stage of the completed dungeon goes on to its next stage
		P.CurrentDungeon = 1;
		P.CurrentStage = 2;
		// Winning stage 2 again leads to stage 3 of dungeon 1, not to the already-opened next
		// dungeon.
		Load(Scene.GamePlay, 2);
		Units.EnemyPortal.TakeDamage(100000);
		Seconds(Level.endGameWaitTime + 0.5f);
		Assert.Equal(1, P.CurrentDungeon);
		Assert.Equal(3, P.CurrentStage);
	}

	[Fact]
	public void LastStageWinLeadsToTheEndingWhichShowsTheHeroAndGoesToTheMap()
	{
		Enter(3, 3);
		// Dungeon 3, stage 3 is the game's last stage, with progress marking it reached.
		P.LevelProgress[3] = 3;
		Units.EnemyPortal.TakeDamage(100000);
		Seconds(Level.endGameWaitTime + 0.5f);
		Assert.True(P.IsGameEnded);
		Click("OKButton");
		StepUntilScene(Scene.Ending);
		Step();
		// The ending names the hero and shows only that hero's renderer.
		Assert.Equal("Hero 1 has saved the land. Thank you for playing!", Find<UILabel>("EndingMessage").text);
		Assert.True(Find("Hero1").GetComponent<Renderer>().enabled);
		Assert.False(Find("Hero2").GetComponent<Renderer>().enabled);
		Click("ContinueButton");
		StepUntilScene(Scene.MapSelection);
		// The map after an ended game must load its last stage without a script error.
		Step(3);                                        // the ended game's map reads its last stage
		AssertNoScriptErrors();
	}

	[Fact]
	public void LoseWhenTheHeroOrTheHomePortalFallsProgressStays()
	{
		// The game starts once; each pass loads the battle anew on the same profile.
		StartGame();
		int coins = P.Coins;
		// The first pass has the hero fall, the second the home portal.
		foreach (bool heroFalls in new[] { true, false })
		{
			P.CurrentDungeon = 1;
			P.CurrentStage = 1;
			Load(Scene.GamePlay, 2);
			Core.GetComponent<ItemManager>().CollectedCoin = 30;
			(heroFalls ? Units.SummonedHero : Units.HomePortal).TakeDamage(100000);
			Step();
			Assert.Equal(PlayerWinLose.Lose, Level.PlayerWinLose);
			Seconds(2f);
			if (heroFalls)
			{
				// Only the hero's fall offers a revive; cancelling it leads to the defeat popup.
				Assert.Equal(new[] { "Revive" }, Popups());    // the hero's fall offers a revive
				Assert.True(Click("CancelButton"));
				Step();
			}
			Assert.Equal("Defeat", Popup("Title"));
			// The stage, and the coins despite the 30 collected, stay as they were.
			Assert.Equal(1, P.CurrentStage);
			Assert.Equal(coins, P.Coins);
			Manager.PopupManager.HideLastPopup();
			// Thirty frames after hiding, the defeat popup must not come back.
			Step(30);
			Assert.NotEqual("Defeat", Popup("Title"));
		}
		Relaunch();
		// Progress after the relaunch is still stage 1.
		Assert.Equal(1, P.LevelProgress[1]);
	}

	[Fact]
	public void FallenHeroRevivesForTheGemsShownOrHearsItIsShortAndTheBattleGoesOn()
	{
		Enter();
		// An Ogre is killed and its drops picked up, so the revive popup has coins and an item to
		// list.
		Spawn("E04_Ogre", 20).TakeDamage(10000);
		Step();
		Click("Drop_DropCoins");
		Click("Drop_CI01_HealPotion");
		P.Gems = 9;                                            // reviveSetting costGems 10
		Hero hero = Units.SummonedHero;
		hero.TakeDamage(100000);
		Seconds(2f);
		Transform popup = ((RevivePopup)UnityEngine.Object.FindObjectOfType(typeof(RevivePopup))).transform;
		// The coin line shows the Ogre's 25, the gem line the cost of 10, and the item panel one
		// heal icon.
		Assert.Equal(" x 25", popup.Find("CoinNum").GetComponent<UILabel>().text);
		Assert.Equal(" x 10", popup.Find("GemNum").GetComponent<UILabel>().text);
		Assert.Equal(new[] { "icon_item_heal" }, popup.Find("ItemPanel").GetComponentsInChildren<UISprite>().Select(s => s.spriteName).ToArray());

		// With 9 gems the revive is refused with a message; OK closes it, leaving the revive
		// popup, the dead hero and the gems unchanged.
		Assert.True(Click("OKButton"));
		Assert.Equal("Not enough gems", Popup("Title"));
		Click("OKButton");
		Assert.Equal(new[] { "Revive" }, Popups());            // offered again
		Assert.True(hero.IsDead);
		Assert.Equal(9, P.Gems);

		P.Gems = 15;
		Click("OKButton");
		Assert.Equal(hero.MaxHp, hero.Hp);
		// Worked number: 15 − 10 leaves 5, which is also saved under GemTotal.
		Assert.Equal(5, P.Gems);
		Assert.Equal("5", Manager.UserProfileManager.GetKeyPairConfig("GemTotal"));
		// After a revive the battle is normal again: the hero moves, MP grows, waves come, and no
		// popup or GAME_END event follows.
		Assert.Equal(PlayerWinLose.Normal, Level.PlayerWinLose);
		float mp = MPGenerator.PlayerMP, x = hero.transform.position.x;
		Hold("Right", true);
		Seconds(3f);
		Assert.True(hero.transform.position.x > x);            // moving again
		Assert.True(MPGenerator.PlayerMP > mp);
		Assert.NotEmpty(Units.UnitCounter.EnemySpawnList);     // the waves come on
		Assert.Empty(Popups());
		Assert.DoesNotContain("GameCore/GAME_END", Core.GetComponent<PlayMakerFSM>().SentEvents);
		AssertNoScriptErrors();
	}

	[Fact]
	public void LoseWhenTheTimeLimitRunsOut()
	{
		Enter(1, 2);                                           // timeLimit 180
		GameTimer timer = Find<GameTimer>("Timer");
		// The stage's time limit is 180 s.
		Assert.Equal(180f, timer.TimeLimit);
		// With 0.5 s left, one frame is still normal; a second later the limit is passed and the
		// battle is lost.
		timer.EllapsedTime = 179.5f;
		Step();
		Assert.Equal(PlayerWinLose.Normal, Level.PlayerWinLose);
		Seconds(1f);
		Assert.Equal(PlayerWinLose.Lose, Level.PlayerWinLose);
		Seconds(2f);
		Assert.Equal("Defeat", Popup("Title"));
		// The loss keeps the stage at 2.
		Assert.Equal(2, P.CurrentStage);
	}

	[Fact]
	public void CriticalWaveIsHeldUntilItsFoesThinOutThenWarnsAndComes()
	{
		Enter(1, 4);                                           // second wave critical
		// Steps at most 3000 frames until two enemies are out.
		StepUntil(() => Units.UnitCounter.EnemySpawnList.Count == 2, 3000);
		Seconds(6f);
		// Six seconds more leave the count at two, so the critical wave waits beyond its interval.
		Assert.Equal(2, Units.UnitCounter.EnemySpawnList.Count);   // held past its interval
		Units.UnitCounter.EnemySpawnList[0].GetComponent<Character>().TakeDamage(10000);
		// The kill thins the foes out and plays the warning sound at once, found as the last
		// one-shot on one of the audio sources.
		Assert.Contains(Manager.Audio.GetComponents<AudioSource>(), a => a.lastOneShot != null && a.lastOneShot.name == "sfx_Warning");
		Seconds(1.5f);
		// At 1.5 s after the death the wave has not yet come.
		Assert.Single(Units.UnitCounter.EnemySpawnList);
		Seconds(2f);                                           // released 2 s after the death
		Assert.True(Units.UnitCounter.EnemySpawnList.Count > 1);
		AssertNoScriptErrors();
	}

	[Fact]
	public void AutoHeroSlotWaitsWhileItsHeroFightsAndCoolsDownAfterItFalls()
	{
		// The first summon slot is given unit B02, so the auto-summon button summons it.
		Enter(before: () => P.SelectedSummonArmy[0] = "B02");
		AutoHeroSummonButton button = Find<AutoHeroSummonButton>("AutoSummon01");
		MPGenerator.PlayerMP = 45;
		Click("AutoSummon01");
		Character b02 = Units.GetUnits(UnitOwner.Player).Single(u => u.unitDef.Key == "B02");
		// A second paid click while B02 still fights adds no second B02.
		MPGenerator.PlayerMP = 45;
		Click("AutoSummon01");
		Assert.Single(Units.GetUnits(UnitOwner.Player), u => u.unitDef.Key == "B02");

		b02.TakeDamage(100000);
		Step();
		Assert.True(button.FilledButton.fillTarget.fillAmount > 0f);   // the cooldown fill shows
		// Ten seconds into the 30 s cooldown the button refuses.
		Seconds(10f);
		Click("AutoSummon01");                                 // 30 s cooldown
		Assert.DoesNotContain(Units.GetUnits(UnitOwner.Player), u => u.unitDef.Key == "B02");
		// After 31 s in all the cooldown is over, and a paid click summons B02 again.
		Seconds(21f);
		MPGenerator.PlayerMP = 45;
		Click("AutoSummon01");
		Assert.Single(Units.GetUnits(UnitOwner.Player), u => u.unitDef.Key == "B02");
		AssertNoScriptErrors();
	}

	[Fact]
	public void BonusStageWinCreditsItsAwardOnceKeptAcrossRelaunch()
	{
		StartGame();
		P.CurrentDungeon = DungeonConfiguration.BONUS_MAP;                  // as the map's bonus stage 1 button does
		P.CurrentStage = 1;
		// The bonus stage's preset profile is loaded, so coins and gems are read from it
		// afterwards.
		P.LoadPresetUserProfile(DungeonConfiguration.BONUS_MAP, 1);
		int coins = P.Coins, gems = P.Gems;
		Load(Scene.GamePlay, 2);
		Core.GetComponent<ItemManager>().CollectedCoin = 30;
		Units.EnemyPortal.TakeDamage(100000);
		Seconds(Level.endGameWaitTime + 0.5f);
		// Worked number: the 30 collected plus the 500 award gives 530 more coins, with no gems.
		Assert.Equal(coins + 30 + 500, P.Coins);  // level101: award 500, awardGems 0

		Click("OKButton");
		StepUntilScene(Scene.MapSelection);
		// Fifteen frames on the map, which switches back to the hero's own profile; the coins must
		// still show the award once, not twice.
		Step(15);                                // the map reads the hero's own profile again
		Assert.Equal(coins + 530, P.Coins);
		Relaunch();
		Assert.Equal(coins + 530, P.Coins);
		Assert.Equal(gems, P.Gems);
		// The bonus stage's last-played time is within a minute of now, so its cooldown is
		// running.
		Assert.InRange((DateTime.Now - P.BonusStageLastPlayedTime[0]).TotalMinutes, 0, 1);   // its cooldown runs
		AssertNoScriptErrors();
	}

	[Fact]
	public void PveEnemyLifeBarTurnsItselfOffWithoutAnEnemyHero()
	{
		Enter();
		// With no enemy hero in PVE the enemy life bar is gone, and GameObject.Find, which sees
		// only active objects, returns null.
		Assert.Null(GameObject.Find("EnemyLife"));
		Assert.NotNull(GameObject.Find("PlayerLife"));
		// One second of play catches any error from the bar that turned itself off.
		Seconds(1f);
		AssertNoScriptErrors();
	}
}

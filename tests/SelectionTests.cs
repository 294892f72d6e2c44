/*
 * Drives the selection menu through its ally, skill and item tabs, and checks slots, locked cells,
 * saved picks, energy, the back path and a slot group scene built by hand. Open starts the game,
 * sets dungeon and stage on P and loads the menu. The static helpers look up the live scene by
 * object name, so each read shows the state left by the last Click. Slots are sorted by slotId so
 * that SlotKeys indexes match ClickSlot indexes, and a null key marks an empty slot. Checks made
 * after Relaunch show which picks survive a new launch.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// The selection menu.
public class SelectionTests : GameTest
{
	/// <summary>
	/// Defaults to dungeon 1, stage 1.
	/// </summary>
	void Open(int dungeon = 1, int stage = 1)
	{
		StartGame();
		P.CurrentDungeon = dungeon;
		P.CurrentStage = stage;
		// Only the bonus map loads its preset profile, and it does so before the scene loads; the
		// bonus tests rely on its preset hero and army.
		if (dungeon == DungeonConfiguration.BONUS_MAP) P.LoadPresetUserProfile(dungeon, stage);
		Load(Scene.SelectionMenu, 2);
	}

	/// <summary>
	/// Text of the label on the object named Title; it changes as the tabs advance, for example
	/// from Select Allies to Select Skills.
	/// </summary>
	static string Title { get { return GameObject.Find("Title").GetComponent<UILabel>().text; } }

	/// <summary>
	/// The bonus stage lists its cells in SlideTable, so callers pass that name in place of the
	/// default ScrollTable.
	/// </summary>
	static List<SelectTableCell> Cells(string table = "ScrollTable")
	{
		return GameObject.Find(table).GetComponentsInChildren<SelectTableCell>().ToList();
	}

	static SelectTableCell Cell(string key, string table = "ScrollTable")
	{
		// First throws when no cell has the key, so a missing cell fails the test at once.
		return Cells(table).First(c => c.Def.Key == key);
	}

	static List<Slot> Slots
	{
		// Sorting by slotId makes index 0 the first slot whatever order the children are in.
		get { return GameObject.Find("SlotGroup").GetComponentsInChildren<Slot>().OrderBy(s => s.slotId).ToList(); }
	}

	static string[] SlotKeys
	{
		// Empty slots come out as null, so two emptied slots read { null, null }.
		get { return Slots.Select(s => s.Def == null ? null : s.Def.Key).ToArray(); }
	}

	bool ClickSlot(int i)
	{
		// Clicks the slot's SlotButton child; on an ally tab that is not preset-locked, this
		// empties the slot.
		return Click(Slots[i].transform.Find("SlotButton").gameObject);
	}

	[Fact]
	public void IntroShowsStageAndHero()
	{
		Open();
		Assert.Equal("Stage 1", Find<UILabel>("StageLabel").text);
		Assert.Equal("1", Find<UILabel>("EPLabel").text);
		Assert.Equal("Select Allies", Title);
		AssertNoScriptErrors();
	}

	[Fact]
	public void BonusStageIntroShowsDescriptionAwardAndPresetHero()
	{
		Open(DungeonConfiguration.BONUS_MAP, 2);
		Assert.Equal("About Bonus 2", Find<UILabel>("StageIntro").text);
		Assert.Equal("3", Find<UILabel>("GemsLabel").text);
		Assert.False(Find<UISprite>("CoinsIcon").enabled);    // award 0
		Assert.Equal("Bonus 2", Find<UILabel>("StageLabel").text);
		Assert.NotNull(Find("Hero2Model"));
		Assert.Null(Find("Hero1Model"));
		Assert.Null(Find("ScrollPanel"));
		Assert.NotEmpty(Cells("SlideTable"));
	}

	[Fact]
	public void AllyTabFillsAndEmptiesSlotsAndNextSavesThem()
	{
		Open();
		Assert.Equal(new[] { "S01_Soldier", "S02_Archer" }, SlotKeys);   // SummonLimit 2, both chosen
		Assert.Equal(new[] { "S01_Soldier", "S02_Archer" }, Cells().Select(c => c.Def.Key).OrderBy(k => k));
		Assert.All(Cells(), c => Assert.True(c.IsLocked));
		Assert.All(Slots, s => Assert.Equal("cross", s.transform.Find("Cancel").GetComponent<UISprite>().spriteName));

		// Clearing both slots frees every cell; while both allies sat in slots, all cells were
		// locked.
		ClickSlot(0);
		ClickSlot(1);
		Assert.Equal(new string[] { null, null }, SlotKeys);
		Assert.All(Cells(), c => Assert.False(c.IsLocked));

		// A pick goes into the first empty slot, so Archer lands in slot 0 although Soldier held
		// it before.
		Click(Cell("S02_Archer").gameObject);
		Assert.Equal(new[] { "S02_Archer", null }, SlotKeys);
		Assert.True(Cell("S02_Archer").IsLocked);
		Assert.Equal("Archer", Find<UILabel>("Name").text);      // the info panel shows the pick
		Click(Cell("S01_Soldier").gameObject);
		Assert.Equal(new[] { "S02_Archer", "S01_Soldier" }, SlotKeys);
		// Clearing slot 1 and picking Soldier again puts it back into slot 1, so the saved order
		// becomes Archer, Soldier.
		ClickSlot(1);
		Assert.Null(Find("InfoPanel"));                         // emptying a slot hides the info
		Click(Cell("S01_Soldier").gameObject);

		Click("NextButton");
		Assert.Equal("Select Skills", Title);
		// After Relaunch the saved army must keep the slot order rather than the default order.
		Relaunch();
		Assert.Equal(new List<string> { "S02_Archer", "S01_Soldier" }, P.SelectedArmy);
	}

	[Fact]
	public void SkillAndItemTabsKeepTheirLimitsAndNextSavesThem()
	{
		StartGame();
		// A second skill and one lucky potion are granted before the load, so the skill tab has a
		// choice and the item tab has one owned item.
		P.SPLevel["HEROSP02"] = Manager.SpConfig.GetSpecificLevel("HEROSP02", 1);   // a second skill owned
		P.BeforeGameItemQty["CI09_LuckyPotion"] = 1;
		Load(Scene.SelectionMenu, 2);
		// The first Next moves from allies to skills.
		Click("NextButton");
		// The slot count follows P.SpSlotLimit; here two slots, with HEROSP01 already placed.
		Assert.Equal(P.SpSlotLimit, Slots.Count);
		Assert.Equal(new[] { "HEROSP01", null }, SlotKeys);
		Assert.True(Cell("HEROSP01").IsLocked);
		Click(Cell("HEROSP02").gameObject);
		Assert.Equal(new[] { "HEROSP01", "HEROSP02" }, SlotKeys);
		Assert.All(Cells(), c => Assert.True(c.IsLocked));

		Click("NextButton");
		Assert.Equal("Select Item", Title);
		Assert.Single(Slots);                                   // one item in a stage
		Assert.Equal("x 0", Cell("CI10_PowerPotion").transform.Find("Value").GetComponent<UILabel>().text);
		Click(Cell("CI10_PowerPotion").gameObject);             // none owned: locked
		Assert.Equal(new string[] { null }, SlotKeys);
		Click(Cell("CI09_LuckyPotion").gameObject);
		Assert.Equal(new[] { "CI09_LuckyPotion" }, SlotKeys);
		Assert.All(Cells(), c => Assert.True(c.IsLocked));      // full: nothing more to pick
		ClickSlot(0);
		// The owned potion unlocks, but the power potion stays locked because its count is zero.
		Assert.False(Cell("CI09_LuckyPotion").IsLocked);
		Assert.True(Cell("CI10_PowerPotion").IsLocked);         // still, once a slot is cleared
		Click(Cell("CI09_LuckyPotion").gameObject);

		Click("NextButton");                                    // on to the battle; a new launch first
		Relaunch();
		Assert.Equal(new List<string> { "HEROSP01", "HEROSP02" }, P.SelectedSP);
		Assert.Equal(new List<string> { "CI09_LuckyPotion" }, P.ActivatedItem);
	}

	[Fact]
	public void TabLockedByStagePresetKeepsThePresetChoice()
	{
		Open(DungeonConfiguration.BONUS_MAP, 2);        // army="Config", no auto hero: both auto hero buttons locked
		Assert.Equal(new List<string> { "Lock", "Lock", "S01_Soldier", "S03_Healer", "S04_Knight", "Lock" }, P.SelectedSummonArmy);
		// A copy, so the later checks compare against the preset as it was before any click.
		List<string> preset = new List<string>(P.SelectedArmy);
		Assert.Equal(preset.ToArray(), SlotKeys);
		Assert.All(Cells("SlideTable"), c => Assert.True(c.IsLocked));
		// Clicking a slot on a preset-locked tab must leave it filled, and Next saves the preset
		// unchanged.
		ClickSlot(0);
		Assert.Equal(preset.ToArray(), SlotKeys);
		Click("NextButton");
		Assert.Equal(preset, P.SelectedArmy);
	}

	[Fact]
	public void NextOnItemTabSpendsEnergyAndStartsTheBattle()
	{
		Open();
		// The hero's energy profile is changed directly, so the next attempt to start sees the new
		// value.
		EPProfile ep = Manager.EnergyControl.GetEPProfile(P.HeroKey);
		ep.Energy = 0;
		// The Nexts pass allies and skills, then try to start from the item tab; with zero energy
		// the scene stays and only WarnEP shows.
		Click("NextButton");
		Click("NextButton");
		Click("NextButton");
		Assert.Equal("SelectionMenu", Application.loadedLevelName);
		Assert.Equal(new[] { "WarnEP" }, Popups());

		// The warning is hidden before the retry; with 3 energy one point is spent, leaving 2, and
		// the game scene loads.
		Manager.PopupManager.HideLastPopup();
		ep.Energy = 3;
		Click("NextButton");
		Assert.Equal(2, ep.Energy);       // costEP 1
		StepUntilScene(Scene.GamePlay);
	}

	[Fact]
	public void BackGoesOneTabBackThenToTheUpgradeMenu()
	{
		Open();
		// Entering the menu through the upgrade menu's Continue gives the final Back a scene to
		// return to.
		Load(Scene.UpgradeMenu, 2);                  // the menu as the upgrade menu's continue opens it
		Click("ContinueButton");
		StepUntilScene(Scene.SelectionMenu);
		Step();
		Click("NextButton");
		Assert.Equal("Select Skills", Title);
		// Back from skills returns to allies, with the slots as they were.
		Click("BackButton");
		Assert.Equal("Select Allies", Title);
		Assert.Equal(new[] { "S01_Soldier", "S02_Archer" }, SlotKeys);
		// Back on the first tab leaves the menu for the upgrade menu.
		Click("BackButton");
		StepUntilScene(Scene.UpgradeMenu);
	}

	[Fact]
	public void ItemDrawerOpensAndCloses()
	{
		Open();
		// Each click flips isShowing and slides the drawer; after half a second the first slide
		// ends at (0, 120, 0).
		ItemPanel drawer = Find<ItemPanel>("ItemDrawer");
		TweenPosition tween = drawer.GetComponent<TweenPosition>();
		Click("ItemDrawerButton");
		Assert.True(drawer.isShowing);
		Seconds(0.5f);
		Assert.Equal(new Vector3(0f, 120f, 0f), drawer.transform.localPosition);
		Assert.Equal(Vector3.zero, tween.to);    // the next slide goes back
		Click("ItemDrawerButton");
		Assert.False(drawer.isShowing);
		Seconds(0.5f);
		Assert.Equal(Vector3.zero, drawer.transform.localPosition);
	}
	// The tab-based slot group (SlotGroupControl) with the ally list, built as a scene of its own.
	static void BuildSlotGroupScene()
	{
		// A tab host whose default tab is the ally tab, with a panel of its own, gives the group
		// an active tab to start from.
		GameObject root = new GameObject("SlotGroupScene");
		root.AddComponent<UIPanel>();
		GameObject tabObject = new GameObject("AllyTab");
		tabObject.transform.parent = root.transform;
		tabObject.AddComponent<UIButton>();
		UITab tab = tabObject.AddComponent<UITab>();
		tab.TabController = tabObject.AddComponent<UITabController>();
		HostApp.Set(tab, "panel", new GameObject("Ally").AddComponent<UIPanel>());
		UITabHost host = root.AddComponent<UITabHost>();
		HostApp.Set(host, "defaultTab", tab);

		// The info panel, ally list and slot group are linked both ways: the group knows the list
		// and the info panel, and the list knows the group.
		InfoPanel info = new GameObject("GroupInfo").AddComponent<InfoPanel>();
		SelectAlly allies = new GameObject("AllyList").AddComponent<SelectAlly>();
		// These Test paths resolve only once the test has registered its button prefabs.
		HostApp.Set(allies, "selectButtonObject", Resources.Load("Test/SelectButton"));
		HostApp.Set(allies, "addTarget", new GameObject("AllyTable").AddComponent<UITable>());
		SlotGroupControl group = new GameObject("SlotGroup").AddComponent<SlotGroupControl>();
		group.selectButtonObject = (GameObject)Resources.Load("Test/SlotButton");
		group.selectAlly = allies;
		group.InfoPanel = info;
		HostApp.Set(group, "tabHost", host);
		HostApp.Set(allies, "slotGroup", group);
	}

	static GameObject TestButton<T>(string name) where T : Component
	{
		// Builds a minimal button: a root with a Button child that carries a BoxCollider, the T
		// component and a UISprite.
		GameObject root = new GameObject(name);
		GameObject button = new GameObject("Button");
		button.transform.parent = root.transform;
		button.AddComponent<BoxCollider>();
		T component = button.AddComponent<T>();
		UISprite icon = button.AddComponent<UISprite>();
		// A SelectButton takes the sprite as its icon; a SlotButton gets a UIImageButton aimed at
		// that sprite, which also serves as its cancel sprite.
		if (component is SelectButton) HostApp.Set(component, "icon", icon);
		if (component is SlotButton slot)
		{
			slot.button = button.AddComponent<UIImageButton>();
			slot.button.target = icon;
			slot.cancel = icon;
		}
		return root;
	}

	[Fact]
	public void SlotGroupAllyListPicksIntoSlotsAndGivesBack()
	{
		StartGame();
		// Prefabs and the scene are registered before Load, so the Test paths and the scene name
		// reach the builders above.
		Runtime.RegisterPrefab("Test/SelectButton", () => TestButton<SelectButton>("SelectButton"));
		Runtime.RegisterPrefab("Test/SlotButton", () => TestButton<SlotButton>("SlotButton"));
		Runtime.RegisterScene("SlotGroupScene", BuildSlotGroupScene);
		Load("SlotGroupScene", 2);
		SelectAlly allies = Find<SelectAlly>("AllyList");
		SlotGroupControl group = Find<SlotGroupControl>("SlotGroup");
		Assert.Equal(new List<string> { "S01_Soldier", "S02_Archer" }, group.GetSelectedSlotKeyList());
		Assert.All(allies.Buttons, b => Assert.True(b.IsLocked));    // both slots full

		SlotButton first = group.GetComponentsInChildren<SlotButton>()[0];
		Click(first.gameObject);                                        // empties the slot
		Assert.Equal(new List<string> { "S02_Archer" }, group.GetSelectedSlotKeyList());
		// Only the removed ally unlocks; Archer stays locked because it is still in a slot.
		SelectButton soldier = allies.GetSelectedItemByKey("S01_Soldier");
		Assert.False(soldier.IsLocked);
		Assert.True(allies.GetSelectedItemByKey("S02_Archer").IsLocked);

		// Picking Soldier again fills the freed slot, and the key list once more starts with
		// Soldier.
		Click(soldier.gameObject);
		Assert.Equal(new List<string> { "S01_Soldier", "S02_Archer" }, group.GetSelectedSlotKeyList());
		Assert.True(soldier.inSlot && soldier.IsLocked);
		// The info panel remains after the pick.
		Assert.NotNull(Find("GroupInfo"));
		AssertNoScriptErrors();
	}
}

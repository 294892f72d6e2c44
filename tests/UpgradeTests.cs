/*
 * Checks the upgrade menu's purchases against the player profile P. Open sets coins, gems and one
 * dungeon's progress, then loads UpgradeMenu. Row finds a button of a given type under a table by
 * its definition key. Purchase tests read the profile before and after a click, compare the coin
 * drop with the price, and often relaunch to prove the change was saved. Other tests cover locked
 * rows, popups for missing coins or gems, tab switching, the header, and the energy check before
 * the selection menu.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// The upgrade menu.
public class UpgradeTests : GameTest
{
	// The menu opened with this money, the furthest stage reached being (dungeon, stage).
	void Open(int coins, int gems, int dungeon = 1, int stage = 1)
	{
		StartGame();
		P.Coins = coins;
		P.Gems = gems;
		P.LevelProgress[dungeon] = stage;
		Load(Scene.UpgradeMenu, 2);
	}

	static T Row<T>(string table, string key) where T : UpgradeButton
	{
		// GetComponentsInChildren(true) includes buttons on hidden tabs, so rows can be found
		// before their tab is shown. First throws when no button has the key, which fails the
		// test.
		return GameObject.Find(table).GetComponentsInChildren<T>(true).First(b => b.Def.Key == key);
	}

	[Fact]
	public void HeaderShowsStageNumberAndEnergyCost()
	{
		Open(0, 0);
		Assert.Equal("Stage 1", Find<UILabel>("StageLabel").text);
		Assert.Equal("1", Find<UILabel>("EPLabel").text);
		Assert.True(Find<UISprite>("EPIcon").enabled);
		AssertNoScriptErrors();
	}

	[Fact]
	public void HeroUpgradeTakesCoinsRaisesLevelAndIsSaved()
	{
		// Progress (1, 2) unlocks the hero's level-1 row. Its price reads 200, so a click leaves
		// 1000 - 200 = 800 coins at level 2, and both values survive Relaunch.
		Open(1000, 0, 1, 2);
		UpgradeHeroButton hero = Row<UpgradeHeroButton>("HeroTable", P.HeroKey);
		Assert.Equal("200", hero.transform.Find("Price").GetComponent<UILabel>().text);
		Assert.True(Click(hero.gameObject));
		Assert.Equal(2, P.HeroLevel);
		Assert.Equal(800, P.Coins);
		Assert.Equal("Lv. 2", hero.transform.parent.Find("Level").GetComponent<UILabel>().text);

		Relaunch();
		Assert.Equal(2, P.HeroLevel);
		Assert.Equal(800, P.Coins);
	}

	[Fact]
	public void LockedOrTopLevelHeroSpendsNothing()
	{
		Open(1000, 0);          // level 1 row opens at stage 2
		UpgradeHeroButton hero = Row<UpgradeHeroButton>("HeroTable", P.HeroKey);
		Assert.True(hero.IsLocked);
		Click(hero.gameObject);
		Assert.Equal(1, P.HeroLevel);
		Assert.Equal(1000, P.Coins);

		// With dungeon 2 at progress 4 and the hero at level 3 in both the profile and the config,
		// the row must read Max. A click then changes neither level nor coins.
		P.LevelProgress[2] = 4;
		P.HeroLevel = 3;        // upgradePrice "Max"
		Manager.UserProfileManager.AddKeyPairConfig(P.HeroKey + "_" + P.HeroKey, "3");
		Load(Scene.UpgradeMenu, 2);
		hero = Row<UpgradeHeroButton>("HeroTable", P.HeroKey);
		Assert.Equal("Max", hero.transform.Find("Label").GetComponent<UILabel>().text);
		Click(hero.gameObject);
		Assert.Equal(3, P.HeroLevel);
		Assert.Equal(1000, P.Coins);
	}

	[Fact]
	public void SkillAutoHeroUnitBaseAndSupportUpgrade()
	{
		Open(5000, 50, 2, 2);   // global level 6
		// This takes any auto hero still at level "-1" and any skill already owned. Unlocking the
		// auto hero must set level 1 for 300 coins (5000 - 300 = 4700), and clicking the skill
		// adds one level.
		string auto = P.AllAutoHeroLevel.Keys.First(k => P.AllAutoHeroLevel[k].LevelNum == "-1");
		string skill = P.SPLevel.Keys.First(k => P.SPLevel[k].LevelNum != "-1");
		int skillLevel = int.Parse(P.SPLevel[skill].LevelNum);

		Click(Row<UpgradeHeroButton>("HeroTable", auto).gameObject);
		Assert.Equal("1", P.AllAutoHeroLevel[auto].LevelNum);
		Assert.Equal(4700, P.Coins);    // unlockPrice 300
		Click(Row<UpgradeSPButton>("HeroTable", skill).gameObject);
		Assert.Equal((skillLevel + 1).ToString(), P.SPLevel[skill].LevelNum);

		Click("SupportTab");
		// The catapult starts locked at -1 with an Unlock label and a price of 400. Buying it
		// takes exactly 400 and sets level 1 in both the profile and the button.
		UpgradeCreatureButton catapult = Row<UpgradeCreatureButton>("SupportTable", "EN02_Catapult");
		Assert.Equal(-1, catapult.CurrentLevel);
		Assert.Equal("Unlock", catapult.transform.Find("Label").GetComponent<UILabel>().text);
		Assert.Equal("400", catapult.transform.Find("Price").GetComponent<UILabel>().text);
		int coins = P.Coins;
		Click(catapult.gameObject);
		Assert.Equal("1", P.AllArmyLevel["EN02_Catapult"].LevelNum);
		Assert.Equal(coins - 400, P.Coins);     // bought at its unlockPrice
		Assert.Equal(1, catapult.CurrentLevel);

		// The base's row is found by BaseDef.Key. One click raises it to level 2 for 200 coins,
		// read back through GetCurrectLevel.
		UpgradeCreatureButton castle = Row<UpgradeCreatureButton>("SupportTable", Manager.EnvUnitConfig.BaseDef.Key);
		coins = P.Coins;
		Click(castle.gameObject);
		Assert.Equal(2, castle.CurrentLevel);
		Assert.Equal("2", P.GetCurrectLevel(Manager.EnvUnitConfig, castle.Def.Key).LevelNum);
		Assert.Equal(coins - 200, P.Coins);

		// Each support row raises its value by one per click: skill slots, summon slots and the MP
		// generator level.
		int slots = P.SpSlotLimit;
		Click(Row<UpgradeSupportButton>("SupportTable", "SPSlotLimit").gameObject);
		Assert.Equal(slots + 1, P.SpSlotLimit);
		int summon = P.SummonLimit;
		Click(Row<UpgradeSupportButton>("SupportTable", "summonSlotLimit").gameObject);
		Assert.Equal(summon + 1, P.SummonLimit);
		int mp = P.MPLevel;
		Click(Row<UpgradeSupportButton>("SupportTable", "mpGeneratorLevel").gameObject);
		Assert.Equal(mp + 1, P.MPLevel);
		AssertNoScriptErrors();

		// Coins are read before Relaunch so the spent-down total can be compared with the saved
		// one.
		coins = P.Coins;
		Relaunch();                             // all of it was saved
		Assert.Equal("1", P.AllAutoHeroLevel[auto].LevelNum);
		Assert.Equal((skillLevel + 1).ToString(), P.SPLevel[skill].LevelNum);
		Assert.Equal("1", P.AllArmyLevel["EN02_Catapult"].LevelNum);
		Assert.Equal("2", P.GetCurrectLevel(Manager.EnvUnitConfig, Manager.EnvUnitConfig.BaseDef.Key).LevelNum);
		Assert.Equal(slots + 1, P.SpSlotLimit);
		Assert.Equal(summon + 1, P.SummonLimit);
		Assert.Equal(mp + 1, P.MPLevel);
		Assert.Equal(coins, P.Coins);
	}

	[Fact]
	public void AllyFreeAtAStageIsUnlockedOnReachingItSavedAndOffered()
	{
		StartGame();
		// Winning stage 1-2 with progress 2 is the step the comments count as reaching level 3,
		// and progress 1 in dungeon 2 as level 5. After Relaunch the healer and the knight must be
		// owned at level 1 and appear as cells in the selection menu.
		P.LevelProgress[1] = 2;
		P.CurrentDungeon = 1;
		P.CurrentStage = 2;
		Load(Scene.GamePlay, 2);
		Units.EnemyPortal.TakeDamage(100000);       // won: level 3 reached
		// The wait runs past Level.endGameWaitTime so the result screen's OK button exists before
		// the click.
		Seconds(Level.endGameWaitTime + 0.5f);
		Click("OKButton");
		StepUntilScene(Scene.MapSelection);

		P.LevelProgress[2] = 1;                    // 2-1: level 5
		// The new progress is saved before the map reload and the relaunch that follow.
		P.SaveLevelProgress();
		Load(Scene.MapSelection);

		Relaunch();
		Assert.Equal("1", P.AllArmyLevel["S03_Healer"].LevelNum);   // unlockLevel 3, unlockPrice 0, no row
		Assert.Equal("1", P.AllArmyLevel["S04_Knight"].LevelNum);   // unlockLevel 5
		Load(Scene.SelectionMenu, 2);
		SelectTableCell[] cells = GameObject.Find("ScrollTable").GetComponentsInChildren<SelectTableCell>();
		Assert.Contains(cells, c => c.Def.Key == "S03_Healer");
		Assert.Contains(cells, c => c.Def.Key == "S04_Knight");
		AssertNoScriptErrors();
	}

	[Fact]
	public void BuyingAnItemAddsOneAndIsSaved()
	{
		// One click on the heal potion adds one to its quantity and leaves 900 coins. The freeze
		// potion is locked at this progress, so clicking it costs nothing.
		Open(1000, 0);
		Click("ItemTab");
		int qty = P.InGameItemQty["CI01_HealPotion"];
		Click(Row<UpgradeItemButton>("ItemTable", "CI01_HealPotion").gameObject);
		Assert.Equal(qty + 1, P.InGameItemQty["CI01_HealPotion"]);
		Assert.Equal(900, P.Coins);

		UpgradeItemButton locked = Row<UpgradeItemButton>("ItemTable", "CI03_FreezePotion");   // unlockLevel 3
		Click(locked.gameObject);
		Assert.Equal(900, P.Coins);

		Relaunch();
		Assert.Equal(qty + 1, P.InGameItemQty["CI01_HealPotion"]);
		Assert.Equal(900, P.Coins);
	}

	[Fact]
	public void ShortOfCoinsWarnsAndConfirmOpensTheCoinShop()
	{
		// With 50 coins the 200-coin hero upgrade shows its price in red and is refused. OK on the
		// warning opens the shop, where every package icon must use cookie_big.
		Open(50, 0, 1, 2);
		UpgradeHeroButton hero = Row<UpgradeHeroButton>("HeroTable", P.HeroKey);
		Assert.Equal(Color.red, hero.transform.Find("Price").GetComponent<UILabel>().color);
		Click(hero.gameObject);
		Assert.Equal(1, P.HeroLevel);
		Assert.Equal("Not enough coins", Find<UILabel>("Title").text);
		Click("OKButton");
		Step(30);
		ShopPopup shop = (ShopPopup)UnityEngine.Object.FindObjectOfType(typeof(ShopPopup));
		Assert.NotNull(shop);
		Assert.All(GameObject.Find("PackageTable").GetComponentsInChildren<ShopPackage>(), p => Assert.Equal("cookie_big", p.transform.Find("UnitIcon").GetComponent<UISprite>().spriteName));
	}

	[Fact]
	public void ShortOfGemsCancelOpensNoShop()
	{
		Open(5000, 0, 2, 2);
		// a skill not owned yet whose unlock price is in gems
		string skill = P.SPLevel.Keys.First(k => P.SPLevel[k].LevelNum == "-1" &&
			Manager.SpConfig.GetDefinitionByInternalKey(k).GetAttributeValue("buyUnit") == "Gems" &&
			int.Parse(Manager.SpConfig.GetDefinitionByInternalKey(k).GetAttributeValue("unlockLevel")) <= 6);
		Click(Row<UpgradeSPButton>("HeroTable", skill).gameObject);
		Assert.Equal("Not enough gems", Find<UILabel>("Title").text);
		Assert.Equal("-1", P.SPLevel[skill].LevelNum);
		Click("CancelButton");
		Step(30);
		Assert.Null(UnityEngine.Object.FindObjectOfType(typeof(ShopPopup)));
	}

	[Fact]
	public void TabsShowTheirRowsAndHideTheOthers()
	{
		// The menu opens on the hero tab, with the hero row active and the support row hidden.
		// Switching tabs swaps them.
		Open(0, 0);
		GameObject heroRow = Row<UpgradeHeroButton>("HeroTable", P.HeroKey).transform.parent.gameObject;
		GameObject supportRow = Row<UpgradeSupportButton>("SupportTable", "SPSlotLimit").transform.parent.gameObject;
		Assert.True(heroRow.activeSelf);
		Assert.False(supportRow.activeSelf);
		Click("SupportTab");
		Assert.False(heroRow.activeSelf);
		Assert.True(supportRow.activeSelf);
		Assert.False(Click("SupportTab"));   // the shown tab's button is off
	}

	[Fact]
	public void ContinueNeedsEnergyAndBackGoesToTheMap()
	{
		// Continue must refuse to leave with 0 energy and show only WarnEP. After the popup is
		// hidden and energy is set to 5, Continue opens SelectionMenu. Back returns to
		// UpgradeMenu, and Back again to the map.
		Open(0, 0);
		Load(Scene.MapSelection, 2);                 // the menu as the map's continue opens it
		Click("ContinueButton");
		StepUntilScene(Scene.UpgradeMenu);
		Step();
		Manager.EnergyControl.GetEPProfile(P.HeroKey).Energy = 0;
		Click("ContinueButton");
		Step(5);
		Assert.Equal("UpgradeMenu", Application.loadedLevelName);
		Assert.Equal(new[] { "WarnEP" }, Popups());

		Manager.PopupManager.HideLastPopup();
		Manager.EnergyControl.GetEPProfile(P.HeroKey).Energy = 5;
		Click("ContinueButton");
		StepUntilScene(Scene.SelectionMenu);
		Step();

		Click("BackButton");                         // the selection menu's first tab: back here
		StepUntilScene(Scene.UpgradeMenu);
		Step();
		Click("BackButton");
		StepUntilScene(Scene.MapSelection);
	}
}

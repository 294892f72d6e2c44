/*
 * Checks configuration lookups straight after StartGame, with no screen involved: how stages are
 * numbered across dungeons, a finished game and the bonus map, and how an army unit's levels are
 * found by number.
 */
using Xunit;

// Configuration rules the code leans on that no screen test reaches.
public class DataTests : GameTest
{
	[Fact]
	public void StagesAreNumberedAcrossDungeonsAndBonusStagesSitOnMapMinus10()
	{
		StartGame();
		DungeonConfiguration dungeons = Manager.DungeonConfig;
		// Stage levels count on across dungeons: with four stages in dungeon 1, stage (2, 1) is
		// level 5 and its key "level005", padded by ToString("000").
		int first = dungeons.GetTotalStages(1);
		Assert.Equal(1, dungeons.GetStageLevel(1, 1));
		Assert.Equal(first + 1, dungeons.GetStageLevel(2, 1));
		// One past the last stage of the last dungeon (a finished game) counts on.
		int last = dungeons.GetTotalDungeons();
		int lastStages = dungeons.GetTotalStages(last);
		// One stage past the last dungeon's end still gets the next number, which the ended game's
		// map relies on.
		Assert.Equal(dungeons.GetStageLevel(last, lastStages) + 1, dungeons.GetStageLevel(last, lastStages + 1));
		Assert.Equal("level" + (first + 1).ToString("000"), Manager.LevelConfig.GetLevel(2, 1).Key);

		// The bonus map's stage 1 is the same object as the first extra stage, carries a
		// parentStage setting and has a key of its own.
		LevelDefinition bonus = Manager.LevelConfig.GetLevel(DungeonConfiguration.BONUS_MAP, 1);
		Assert.Same(bonus, dungeons.ExtraStages[0].Value.Key);
		Assert.True(bonus.LevelSetting.ContainsKey("parentStage"));
		Assert.NotEqual(bonus.Key, Manager.LevelConfig.GetLevel(1, 1).Key);
	}

	[Fact]
	public void UnboughtLevelCarriesBaseValuesAndLevelsIndexFromOne()
	{
		StartGame();
		ArmyUnitConfiguration army = Manager.ArmyUnitConfig;
		Definition def = army.GetDefinitionByInternalKey("S04_Knight");
		// Level −1 is the unbought level: its LevelNum is "−1" and its maxLife comes from the base
		// definition.
		ObjectLevelDefinition unbought = army.GetSpecificLevel("S04_Knight", -1);
		Assert.Equal("-1", unbought.LevelNum);
		Assert.Equal(def.GetAttributeValue("maxLife"), unbought.GetAttributeValue("maxLife"));
		// Level numbers start at 1: level 2 is LevelArray[1], and one past the count gives null.
		Assert.Same(def.LevelArray[1], army.GetSpecificLevel("S04_Knight", 2));
		Assert.Null(army.GetSpecificLevel("S04_Knight", def.LevelArray.Count + 1));
	}
}

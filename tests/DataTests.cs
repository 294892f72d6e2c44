using System.Collections.Generic;
using Xunit;

public class DataTests : GameTest
{
	[Fact]
	public void StagesAreNumberedAcrossDungeonsAndBonusStagesSitOnMapMinus10()
	{
		StartGame();
		DungeonConfiguration dungeons = Manager.DungeonConfig;
		int first = dungeons.GetTotalStages(1);
		Assert.Equal(1, dungeons.GetStageLevel(1, 1));
		Assert.Equal(first + 1, dungeons.GetStageLevel(2, 1));
		// One past the last stage of the last dungeon (a finished game) counts on.
		int last = dungeons.GetTotalDungeons();
		int lastStages = dungeons.GetTotalStages(last);
		Assert.Equal(dungeons.GetStageLevel(last, lastStages) + 1, dungeons.GetStageLevel(last, lastStages + 1));

		LevelDefinition stage = Manager.LevelConfig.GetLevel(2, 1);
		Assert.Equal("level" + (first + 1).ToString("000"), stage.Key);
		Assert.Equal(stage.LevelSetting["stageBackground"], Manager.LevelConfig.GetLevelSetting(first + 1).GetAttributeValue("stageBackground"));

		List<KeyValuePair<int, KeyValuePair<Definition, string>>> extra = dungeons.ExtraStages;
		Assert.NotEmpty(extra);
		LevelDefinition bonus = Manager.LevelConfig.GetLevel(-10, 1);
		Assert.Same(bonus, extra[0].Value.Key);
		Assert.True(bonus.LevelSetting.ContainsKey("parentStage"));
		Assert.Equal(Preset.RandomSelect, bonus.PresetType["hero"]);
		Assert.NotEqual(bonus.Key, Manager.LevelConfig.GetLevel(1, 1).Key);
	}

	[Fact]
	public void UnboughtLevelCarriesBaseValuesAndLevelsIndexFromOne()
	{
		StartGame();
		ArmyUnitConfiguration army = Manager.ArmyUnitConfig;
		Definition def = army.GetDefinitionByInternalKey("S04_Knight");
		ObjectLevelDefinition unbought = army.GetSpecificLevel("S04_Knight", -1);
		Assert.Equal("-1", unbought.LevelNum);
		Assert.Equal(def.GetAttributeValue("maxLife"), unbought.GetAttributeValue("maxLife"));
		Assert.Same(def.LevelArray[1], army.GetSpecificLevel("S04_Knight", 2));
		Assert.Equal("2", army.GetSpecificLevel("S04_Knight", 2).LevelNum);
		Assert.Null(army.GetSpecificLevel("S04_Knight", def.LevelArray.Count + 1));
		Assert.Null(army.GetDefinitionByInternalKey("NoSuchUnit"));
		Assert.False(army.IsUnitKey(Manager.EnvUnitConfig.BaseDef.Key));
	}

	[Fact]
	public void DungeonSettingIsACopy()
	{
		StartGame();
		Definition setting = Manager.DungeonConfig.getDungeonSetting(1);
		setting.Key = "9";
		Assert.NotEqual("9", Manager.DungeonConfig.getDungeonSetting(1).Key);
		Assert.Null(Manager.DungeonConfig.getDungeonSetting(99));
	}

	[Fact]
	public void ItemListsSplitByModeWithFourSharedItems()
	{
		StartGame();
		ItemConfiguration items = Manager.ItemConfig;
		// The PVP item slots put the shared in-game items first and read the choice from index 4.
		Assert.Equal(4, items.GetSharedInGameItemList().Count);
		foreach (Definition def in items.GetPVEInGameItemList())
			Assert.NotEqual("1", def.GetAttributeValue("PVP"));
		foreach (Definition def in items.GetPVPInGameItemList())
			Assert.NotEqual("1", def.GetAttributeValue("PVE"));
		foreach (Definition def in items.BeforeItemList)
			Assert.Equal("BeforeGame", def.GetAttributeValue("itemType"));
	}

	[Fact]
	public void WavesAreWalkedInOrderAndRestartAfterReset()
	{
		DefinitionParser parser = new DefinitionParser(
			"<Definitions><Stage key=\"level001\">" +
			"<Child key=\"level_setting\" costEP=\"1\"/>" +
			"<Wave interval=\"2.5\"><Army key=\"A\"/><Army key=\"B\"/></Wave>" +
			"<Wave interval=\"4\" critical=\"1\"><Army key=\"C\"/></Wave>" +
			"</Stage></Definitions>");
		LevelDefinition level = (LevelDefinition)parser.Definitions[0];
		Assert.Equal("1", level.LevelSetting["costEP"]);
		Assert.Empty(level.PresetType);

		List<string> walked = new List<string>();
		for (int pass = 0; pass < 2; pass++)
		{
			level.ResetIterator();
			while (level.HasNextWave())
			{
				WaveDefinition wave = level.MoveToNextWave();
				while (wave.HasNextArmy())
				{
					Definition army = wave.MoveToNextArmy();
					walked.Add(level.GetCursor() + "/" + wave.GetCursor() + army.Key + (wave.CriticalWave ? "!" : ""));
				}
			}
		}
		Assert.Equal(new[] { "1/1A", "1/2B", "2/1C!", "1/1A", "1/2B", "2/1C!" }, walked);
		Assert.Equal(2.5f, ((WaveDefinition)level.WaveList[0]).WaveInterval);
	}
}

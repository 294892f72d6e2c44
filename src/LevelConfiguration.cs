using System.Collections.Generic;

/// <summary>
/// The stages (Resources/Data/Levels.xml): one LevelDefinition per global level number, keyed
/// "level" + the number in three digits ("level001"). A stage of a dungeon (or of the bonus map
/// -10) is found through the dungeon's stage-to-level table (DungeonConfiguration.GetStageLevel).
/// </summary>
public class LevelConfiguration : Configuration
{
    protected override string DataPath
    {
        get { return "Data/Levels"; }
    }

    /// <summary>The parser of Levels.xml (GetTotalChildren: the number of stages).</summary>
    public DefinitionParser DefParser
    {
        get { return Parser; }
    }

    public new LevelDefinition GetDefinitionByInternalKey(string key)
    {
        return base.GetDefinitionByInternalKey(key) as LevelDefinition;
    }

    /// <summary>
    /// Stage <paramref name="stage"/> (1-based) of a dungeon, or of the bonus map -10. The last
    /// dungeon has no next one: past its end (its progress once the game is ended) is its last stage.
    /// </summary>
    public LevelDefinition GetLevel(int dungeon, int stage)
    {
        if (dungeon == Manager.DungeonConfig.GetTotalDungeons())
            stage = System.Math.Min(stage, Manager.DungeonConfig.GetTotalStages(dungeon));
        return GetDefinitionByInternalKey(LevelKey(Manager.DungeonConfig.GetStageLevel(dungeon, stage)));
    }

    /// <summary>The "level_setting" record of the stage with this global level number.</summary>
    public Definition GetLevelSetting(int level)
    {
        return (Definition)GetDefinitionByInternalKey(LevelKey(level)).ChildObjectMap["level_setting"];
    }

    public static string LevelKey(int level)
    {
        return "level" + level.ToString("000");
    }
}

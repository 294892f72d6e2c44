using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The dungeons of the world map (Resources/Data/Dungeons.xml), one record per dungeon with its
/// number as id (1, 2, ...) and the bonus map as id -10. The child "levelConfig" of each maps the
/// one-based stage number to the stage's global level number (the key of its stage in Levels.xml).
/// </summary>
public class DungeonConfiguration : Configuration
{
    public const int BONUS_MAP = -10;

    private List<KeyValuePair<int, KeyValuePair<Definition, string>>> extraStages;

    protected override string DataPath
    {
        get { return "Data/Dungeons"; }
    }

    /// <summary>
    /// The bonus stages (map -10) in order: (stage number, (its stage definition, its level key)).
    /// </summary>
    public List<KeyValuePair<int, KeyValuePair<Definition, string>>> ExtraStages
    {
        get
        {
            if (extraStages == null)
            {
                extraStages = new List<KeyValuePair<int, KeyValuePair<Definition, string>>>();
                int total = GetTotalStages(BONUS_MAP);
                for (int stage = 1; stage <= total; stage++)
                {
                    string key = LevelConfiguration.LevelKey(GetStageLevel(BONUS_MAP, stage));
                    Definition stageDef = Manager.LevelConfig.GetDefinitionByInternalKey(key);
                    extraStages.Add(new KeyValuePair<int, KeyValuePair<Definition, string>>(
                        stage, new KeyValuePair<Definition, string>(stageDef, key)));
                }
            }
            return extraStages;
        }
    }

    /// <summary>
    /// A copy of the record of dungeon <paramref name="dungeon"/> (callers may change its Key), or
    /// null for an unknown dungeon.
    /// </summary>
    public Definition getDungeonSetting(int dungeon)
    {
        Definition def = FindDungeon(dungeon);
        if (def == null)
            return null;
        Definition copy = new Definition(def.Key);
        copy.Id = def.Id;
        copy.AttributeMap = (Hashtable)def.AttributeMap.Clone();
        foreach (DictionaryEntry entry in def.ChildObjectMap)
            copy.ChildObjectMap[entry.Key] = entry.Value;
        return copy;
    }

    /// <summary>
    /// The global level number of a stage: the dungeon's levelConfig entry; a stage beyond the
    /// table (the "one past the last stage" of a finished dungeon) counts on from the stages of the
    /// dungeons before it.
    /// </summary>
    public int GetStageLevel(int dungeon, int stage)
    {
        Definition levelConfig = LevelConfigOf(dungeon);
        object level = levelConfig == null ? null : levelConfig.AttributeMap[stage.ToString()];
        if (level != null)
            return int.Parse(level.ToString());
        int before = 0;
        for (int i = 1; i < dungeon; i++)
            before += GetTotalStages(i);
        return before + stage;
    }

    /// <summary>Number of stages of a dungeon (0 for an unknown one).</summary>
    public int GetTotalStages(int dungeon)
    {
        Definition levelConfig = LevelConfigOf(dungeon);
        return levelConfig == null ? 0 : levelConfig.AttributeMap.Count;
    }

    /// <summary>Number of dungeons of the world map (the bonus map not counted).</summary>
    public int GetTotalDungeons()
    {
        int count = 0;
        foreach (Definition def in Definitions)
        {
            if (def.Id > 0)
                count++;
        }
        return count;
    }

    private Definition FindDungeon(int dungeon)
    {
        foreach (Definition def in Definitions)
        {
            if (def.Id == dungeon)
                return def;
        }
        return null;
    }

    private Definition LevelConfigOf(int dungeon)
    {
        Definition def = FindDungeon(dungeon);
        return def == null ? null : (Definition)def.ChildObjectMap["levelConfig"];
    }
}

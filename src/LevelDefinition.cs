using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A stage: its settings (level_setting), the presets that replace the player's own choices, and
/// its waves, walked in order by WaveResolver through ResetIterator / HasNextWave / MoveToNextWave.
/// Read by DefinitionParser from a &lt;Stage&gt; record (shape at the top of Resources/Data/Levels.xml).
/// </summary>
public class LevelDefinition : Definition
{
    private ArrayList waveList = new ArrayList();
    private Dictionary<string, Preset> presetType = new Dictionary<string, Preset>();
    private int cursor;

    public Dictionary<string, string> LevelSetting { get; internal set; }

    public Dictionary<string, string> PresetSetting { get; internal set; }

    /// <summary>What each preset part ("hero", "skill", "army", "envUnit", "item") does.</summary>
    public Dictionary<string, Preset> PresetType
    {
        get { return presetType; }
    }

    public Dictionary<string, string> PresetHero { get; internal set; }

    public Dictionary<string, string> PresetSkill { get; internal set; }

    public Dictionary<string, string> PresetArmy { get; internal set; }

    public Dictionary<string, string> PresetItem { get; internal set; }

    /// <summary>WaveDefinitions in spawn order.</summary>
    public ArrayList WaveList
    {
        get { return waveList; }
    }

    /// <summary>Back before the first wave.</summary>
    public void ResetIterator()
    {
        cursor = 0;
    }

    public bool HasNextWave()
    {
        return cursor < waveList.Count;
    }

    /// <summary>The next wave, with its own army iterator back at its start.</summary>
    public WaveDefinition MoveToNextWave()
    {
        WaveDefinition wave = (WaveDefinition)waveList[cursor];
        cursor++;
        wave.ResetIterator();
        return wave;
    }

    /// <summary>One-based number of the wave last moved to (0 before the first).</summary>
    public int GetCursor()
    {
        return cursor;
    }
}

using System.Collections;

/// <summary>
/// One wave of a stage: the enemies (Definitions keyed by unit) spawned in order, the seconds
/// after the previous wave before it starts, and whether it is critical (held until released).
/// </summary>
public class WaveDefinition
{
    private ArrayList armyList;
    private float waveInterval;
    private bool criticalWave;
    private int cursor;

    public WaveDefinition(ArrayList armyList, float waveInterval, bool criticalWave)
    {
        this.armyList = armyList;
        this.waveInterval = waveInterval;
        this.criticalWave = criticalWave;
    }

    public ArrayList ArmyList
    {
        get { return armyList; }
    }

    public bool CriticalWave
    {
        get { return criticalWave; }
    }

    public float WaveInterval
    {
        get { return waveInterval; }
    }

    public void ResetIterator()
    {
        cursor = 0;
    }

    public bool HasNextArmy()
    {
        return cursor < armyList.Count;
    }

    public Definition MoveToNextArmy()
    {
        Definition army = (Definition)armyList[cursor];
        cursor++;
        return army;
    }

    /// <summary>One-based number of the unit last moved to (0 before the first).</summary>
    public int GetCursor()
    {
        return cursor;
    }

    public int ArmyCount()
    {
        return armyList.Count;
    }
}

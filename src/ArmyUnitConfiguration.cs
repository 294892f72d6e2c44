using System.Collections;

/// <summary>
/// The army (Resources/Data/Units.xml): heroes (unitType="Hero"), auto heroes (unitType="AutoHero"),
/// summonable units (unitType="SummonUnit") and the enemies and tutorial units.
/// </summary>
public class ArmyUnitConfiguration : Configuration
{
    protected override string DataPath
    {
        get { return "Data/Units"; }
    }

    public ArrayList GetAutoHeroList()
    {
        return Select("unitType", "AutoHero");
    }

    public ArrayList GetSummonableUnitList()
    {
        return Select("unitType", "SummonUnit");
    }

    /// <summary>Whether the key names a unit of this configuration (not an environment unit).</summary>
    public bool IsUnitKey(string key)
    {
        return GetDefinitionByInternalKey(key) != null;
    }
}

using System.Collections;

/// <summary>
/// Environment units (Resources/Data/EnvUnits.xml): the player's base (unitType="Base") and the
/// other environment units (unitType="EnvUnit").
/// </summary>
public class EnvUnitConfiguration : Configuration
{
    private ArrayList envUnitList;
    private Definition baseDef;

    protected override string DataPath
    {
        get { return "Data/EnvUnits"; }
    }

    public Definition BaseDef
    {
        get
        {
            if (baseDef == null)
                baseDef = (Definition)Select("unitType", "Base")[0];
            return baseDef;
        }
    }

    /// <summary>The environment units without the base.</summary>
    public ArrayList EnvUnitList
    {
        get
        {
            if (envUnitList == null)
                envUnitList = Select("unitType", "EnvUnit");
            return envUnitList;
        }
    }
}

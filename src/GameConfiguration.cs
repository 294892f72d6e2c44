using System.Collections;

/// <summary>
/// Game settings (Resources/Data/Game.xml): the supports the player levels up (SPSlotLimit,
/// summonSlotLimit, mpGeneratorLevel, ...: records with type="support") and other level tables
/// such as epLevel.
/// </summary>
public class GameConfiguration : Configuration
{
    private ArrayList supportList;

    protected override string DataPath
    {
        get { return "Data/Game"; }
    }

    /// <summary>The support records, in file order.</summary>
    public ArrayList SupportList
    {
        get
        {
            if (supportList == null)
                supportList = Select("type", "support");
            return supportList;
        }
    }
}

using System.Collections;

/// <summary>
/// Items (Resources/Data/Items.xml). itemType is an ItemType name: BeforeGame items are used
/// before a match, InGame items in the item slots. PVE="1" / PVP="1" say in which modes an item
/// is offered; an in-game item with both is shared.
/// </summary>
public class ItemConfiguration : Configuration
{
    private ArrayList beforeItemList;

    protected override string DataPath
    {
        get { return "Data/Items"; }
    }

    public ArrayList BeforeItemList
    {
        get
        {
            if (beforeItemList == null)
                beforeItemList = Select("itemType", ItemType.BeforeGame.ToString());
            return beforeItemList;
        }
    }

    /// <summary>In-game items offered in both modes.</summary>
    public ArrayList GetSharedInGameItemList()
    {
        return InGameItems(true, true);
    }

    /// <summary>In-game items offered in PVE only.</summary>
    public ArrayList GetPVEInGameItemList()
    {
        return InGameItems(true, false);
    }

    /// <summary>In-game items offered in PVP only.</summary>
    public ArrayList GetPVPInGameItemList()
    {
        return InGameItems(false, true);
    }

    private ArrayList InGameItems(bool pve, bool pvp)
    {
        ArrayList result = new ArrayList();
        foreach (Definition def in Select("itemType", ItemType.InGame.ToString()))
        {
            if ((def.GetAttributeValue("PVE") == "1") == pve && (def.GetAttributeValue("PVP") == "1") == pvp)
                result.Add(def);
        }
        return result;
    }
}

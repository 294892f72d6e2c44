using System.Collections;

/// <summary>
/// Gifts (Resources/Data/Gifts.xml): daily rewards, the gifts for adding friends
/// (giftType="SocialGift", with MinFrd or Every) and the gift for any other added friend
/// (key "DefaultAddFrdGift"). A gift gives EP, Cookies, Gems and the items of its "ItemGift" child
/// (item key = quantity).
/// </summary>
public class GiftConfiguration : Configuration
{
    protected override string DataPath
    {
        get { return "Data/Gifts"; }
    }

    public ArrayList SocialGift
    {
        get { return Select("giftType", "SocialGift"); }
    }

    public Definition DefaultAddFrdGift
    {
        get { return GetDefinitionByInternalKey("DefaultAddFrdGift"); }
    }
}

/*
 * Turns the shared upgrade button into a buy row for an item. RefreshButton relabels the button as
 * a purchase and shows the price and currency from the item definition. It also shows the quantity
 * held from the profile and flags the row when the player cannot afford it. ClickUpgrade buys one
 * item and closes the top panel.
 */
using UnityEngine;

public class UpgradeItemButton : UpgradeButton 
{	
    private const string KEY_BUY_UNIT = "buyUnit";
    private const string KEY_UPGRADE_PRICE = "upgradePrice";
    private const string KEY_UNLOCK_LEVEL = "unlockLevel";
    private const string KEY_UNLOCK_PRICE = "unlockPrice";
        
    /// <summary>
    /// Quantity held; it is set at setup and re-read from the profile on every refresh.
    /// </summary>
    private int qty;
    public UILabel qtyText;
    
    public override void SetupButton(UIPanel buttonOwner,
                                     PurchaseType type,
                                     Configuration config,
                                     Definition def,
                                     int qty)
    {
        this.qty = qty;
        base.SetupButton(buttonOwner, type, config, def, qty);
    }

    public override void RefreshButton()
    {
        base.RefreshButton();
        
        // Items have no level here, so the row is never treated as maxed and the level label is
        // hidden.
        isMaxLevel = false;
        buttonLabel.text = Localization.instance.Get("txt_Buy");
        levelLabel.enabled = false;
        
        // A missing buyUnit parses as BuyUnit value 0, and a missing upgradePrice gives a price of
        // 0.
        string buyUnitString = (def.AttributeMap[KEY_BUY_UNIT] == null) ? "0" : def.AttributeMap[KEY_BUY_UNIT].ToString();
        int price = (def.AttributeMap[KEY_UPGRADE_PRICE] == null) ? 0 : int.Parse(def.AttributeMap[KEY_UPGRADE_PRICE].ToString());
        BuyUnit buyUnit = (BuyUnit)System.Enum.Parse(typeof(BuyUnit), buyUnitString);

        buyUnitSprite.enabled = true;
        buyUnitSprite.spriteName = (buyUnit == BuyUnit.Coins) ? "cookie_big" : "icon_gems";
        buyAmountLabel.text = price.ToString();

        // Quantity comes from InGameItemQty when the key is there, otherwise from
        // BeforeGameItemQty. These are the same two sources UpgradeItem draws from.
        if (Manager.UserProfileManager.GetSelectedProfile().InGameItemQty.ContainsKey(def.Key))
        {
            qty = Manager.UserProfileManager.GetSelectedProfile().InGameItemQty[def.Key];
        }
        else
        {
            qty = Manager.UserProfileManager.GetSelectedProfile().BeforeGameItemQty[def.Key];
        }
        qtyText.text = "x " + qty;
        UserProfile userProfile = Manager.UserProfileManager.GetSelectedProfile();
        int cash = buyUnit == BuyUnit.Coins ? userProfile.Coins : userProfile.Gems;
        // A price above the balance in the chosen currency flags the row and turns the price red;
        // for example, a price of 100 against 80 coins is short.
        if (cash < price)
        {
            notEnoughCash = true;
            buyAmountLabel.color = Color.red;
        }
    }
    
    public override void ClickUpgrade()
	{
        Debug.Log("upgrade called");
        // A successful purchase refreshes the current tab. The last panel is closed whether or not
        // the purchase succeeded.
        bool success = Manager.UpgradeManager.PurchaseItem(def.Key);
        if (success)
        {
            tabHost.CurrentTab.RefreshTab();
        }
        Manager.PanelManager.CloseLastPanel();
	}
}

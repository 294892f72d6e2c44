/*
 * Builds the item tab. Start gathers the items offered in the profile's game mode and creates a
 * buy row for each one the profile holds a quantity for. The buttons are kept in
 * upgradeButtonList, which ShowPanel uses to show, hide and refresh the rows. A shortfall reported
 * by any button opens the shop, and closing it with Confirm or Close redraws the current tab
 * through tabHost.
 */
using UnityEngine;

using System.Collections.Generic;
public class UpgradeItem : UITabController
{
    public GameObject upgradeItem;
    
    [SerializeField] UITable addTarget;

    [SerializeField] private UITabHost tabHost;
    
    private List< UpgradeButton > upgradeButtonList;

    public void Start()
	{
		UIPanel buttonOwner = NGUITools.FindInParents< UIPanel >(gameObject);
        UserProfileManager userProfileManager = Manager.UserProfileManager;
        UserProfile currentProfile = userProfileManager.GetSelectedProfile();
        upgradeButtonList = new List< UpgradeButton >();
		
		Configuration itemConfiguration = null;
		//it contain inGameItemKey and item quantity
		Dictionary<string, int> currentSelectableItems = new Dictionary<string, int> (currentProfile.InGameItemQty); //clone from userdata
		List<Definition> currentSelectableBallist = new List<Definition>();

        // PVE offers the shared items plus the PVE list. Any other mode offers the shared items
        // plus the PVP list, plus each before-game item whose PVP attribute is "1".
        if (currentProfile.GameMode == GamePlayMode.PVE)
        {
            currentSelectableBallist = Extensions.ArrayToList< Definition >(Manager.ItemConfig.GetSharedInGameItemList());
            currentSelectableBallist.AddRange(Extensions.ArrayToList< Definition >(Manager.ItemConfig.GetPVEInGameItemList()));
        }
        else
        {
            currentSelectableBallist = Extensions.ArrayToList<Definition>(Manager.ItemConfig.GetSharedInGameItemList());
            currentSelectableBallist.AddRange(Extensions.ArrayToList<Definition>(Manager.ItemConfig.GetPVPInGameItemList()));
            for (int i = 0; i < Manager.ItemConfig.BeforeItemList.Count; i ++)
            {
                Definition def = (Definition)Manager.ItemConfig.BeforeItemList[i];
                if((string)def.AttributeMap["PVP"] == "1")
                {
                    currentSelectableBallist.Add(def);
                    // A before-game item takes its quantity from BeforeGameItemQty and is added
                    // only to the cloned map, leaving the profile's InGameItemQty unchanged.
                    // Dictionary.Add throws if the key is already present.
                    currentSelectableItems.Add(def.Key, Manager.UserProfileManager.GetSelectedProfile().BeforeGameItemQty[def.Key]);
                }
            }
        }
        
        GameObject upgradeItem;
        UpgradeButton upgradeButton;
        
        
        for (int i = 0; i < currentSelectableBallist.Count; i ++)
        {
            // Only offered items with a quantity entry get a row; the rest are skipped. The
            // quantity is passed where the other tabs pass a level.
            if (currentSelectableItems.ContainsKey(currentSelectableBallist[i].Key))
            {
                itemConfiguration = Manager.ItemConfig;
                upgradeItem = (GameObject)Instantiate(this.upgradeItem);
                upgradeItem.transform.parent = addTarget.transform;
				upgradeItem.transform.localScale = Vector3.one;
				upgradeItem.transform.localPosition = Vector3.zero;
                upgradeButton = upgradeItem.GetComponentInChildren< UpgradeItemButton >();
                upgradeButton.SetupButton(buttonOwner,
                                          PurchaseType.Item,
                                          itemConfiguration,
                                          currentSelectableBallist[i],
                                          currentSelectableItems[currentSelectableBallist[i].Key]);
                upgradeButton.OnNotEnoughCash = OnNotEnoughCash;
                upgradeButtonList.Add(upgradeButton);
            }
        }
        
        // Rows start hidden, and then the table lays them out.
        ShowPanel(false);
        addTarget.Reposition();
	}
	
	/// <summary>
	/// On show, each row's parent is activated and refreshed; on hide, it is deactivated. The table
	/// is relaid in both cases.
	/// </summary>
	public override void ShowPanel(bool show)
    {
        base.ShowPanel(show);
        if (show)
        {
            for (int i = 0; i < upgradeButtonList.Count; i ++)
            {
                upgradeButtonList[i].transform.parent.gameObject.SetActive(true);
                upgradeButtonList[i].RefreshButton();
            }
        }
        else
        {
            for (int i = 0; i < upgradeButtonList.Count; i ++)
            {
                upgradeButtonList[i].transform.parent.gameObject.SetActive(false);
            }
        }
        addTarget.Reposition();
    }
    
    /// <summary>
    /// A Gems shortfall opens the shop unchanged. Other units open it on the coin packages, which
    /// requires the popup to be a ShopPopup.
    /// </summary>
    public void OnNotEnoughCash(BuyUnit uType)
    {
        if (uType == BuyUnit.Gems)
        {
            Manager.PopupManager.ShowPopup(PopupType.Shop, OnShopPopupClose);
        }
        else
        {
            var popup = Manager.PopupManager.ShowPopup(PopupType.Shop, OnShopPopupClose);
            ((ShopPopup)popup).SetupPackage(BuyUnit.Coins);
        }
    }
    
    public void OnShopPopupClose(PopupResponse response)
    {
        // Confirm and Close redraw the current tab when tabHost is set, and Cancel does nothing.
        switch (response)
        {
            case PopupResponse.Confirm:
                if (tabHost != null)
                {
                    tabHost.RefreshCurrentTab();
                }
                break;
            case PopupResponse.Cancel:
                break;
            case PopupResponse.Close:
                if (tabHost != null)
                {
                    tabHost.RefreshCurrentTab();
                }
                break;
        }
    }
}

/*
 * Builds the support tab. Start adds one row for the base, one per environment unit and one per
 * upgradable support, all kept in upgradeButtonList. ShowPanel shows, hides and refreshes those
 * rows. A shortfall opens the shop through OnNotEnoughCash, and closing the shop with Confirm or
 * Close redraws the current tab through tabHost.
 */
using UnityEngine;
using System.Collections.Generic;
public class UpgradeSupport : UITabController
{
    public GameObject upgradeCreatureItem;
    public GameObject upgradeSupportItem;
    
    [SerializeField] UITable addTarget;
    
    [SerializeField] UITabHost tabHost;
    
    List< UpgradeButton > upgradeButtonList;

    public void Start()
	{
		UIPanel buttonOwner = NGUITools.FindInParents< UIPanel >(gameObject);
        UserProfileManager userProfileManager = Manager.UserProfileManager;
        upgradeButtonList = new List< UpgradeButton >();
        
		GameObject upgradeItem = (GameObject)Instantiate(upgradeCreatureItem);
        upgradeItem.transform.parent = addTarget.transform;
        upgradeItem.transform.localScale = Vector3.one;
        upgradeItem.transform.localPosition = Vector3.zero;

		UpgradeButton upgradeButton = upgradeItem.GetComponentInChildren< UpgradeCreatureButton >();
        // The base row uses EnvUnitConfig's base definition and the level the profile reports for
        // its key.
        Definition definition = Manager.EnvUnitConfig.BaseDef;
        ObjectLevelDefinition levelDef = userProfileManager.GetSelectedProfile().GetCurrectLevel(Manager.EnvUnitConfig, definition.Key);
        upgradeButton.SetupButton(buttonOwner,
                                  PurchaseType.Base,
                                  Manager.EnvUnitConfig,
                                  definition,
                                  int.Parse(levelDef.LevelNum));
        upgradeButton.OnNotEnoughCash = OnNotEnoughCash;
        upgradeButtonList.Add(upgradeButton);
        
        // Unit levels come from a copy of the profile's army levels. The Dictionary indexer throws
        // KeyNotFoundException if a unit in EnvUnitList has no entry, which stops Start at that
        // point.
        var serverUnitLevel = new Dictionary<string, ObjectLevelDefinition>(userProfileManager.GetSelectedProfile().AllArmyLevel);
        
        List<Definition> pureEnvUnitList = Manager.EnvUnitConfig.EnvUnitList.ArrayToList<Definition>();
        
        // Unit rows follow EnvUnitList order and use the same creature prefab as the base row.
        for (int i = 0; i < pureEnvUnitList.Count; i ++)
        {
            int level = int.Parse(serverUnitLevel[pureEnvUnitList[i].Key].LevelNum);
            upgradeItem = (GameObject)Instantiate(upgradeCreatureItem);
            upgradeItem.transform.parent = addTarget.transform;
            upgradeItem.transform.localScale = Vector3.one;
            upgradeItem.transform.localPosition = Vector3.zero;
            upgradeButton = upgradeItem.GetComponentInChildren< UpgradeCreatureButton >();
            upgradeButton.SetupButton(buttonOwner,
                                      PurchaseType.Unit,
                                      Manager.EnvUnitConfig,
                                      pureEnvUnitList[i],
                                      level);
            upgradeButton.OnNotEnoughCash = OnNotEnoughCash;
            upgradeButtonList.Add(upgradeButton);
        }
        
        var serverSupportLevel = new Dictionary<string, ObjectLevelDefinition>(userProfileManager.GetSelectedProfile().AllSupportLevel);
        
        // Supports are walked in the copy's enumeration order. Only a definition with ableUpgrade
        // equal to "1" gets a row; the others are skipped.
        foreach(var pair in serverSupportLevel)
        {
            Configuration configuration = Manager.GameConfig;
            definition = configuration.GetDefinitionByInternalKey(pair.Key);
            if (definition.AttributeMap.ContainsKey("ableUpgrade") &&
                definition.GetAttributeValue("ableUpgrade") == "1")
            {
                upgradeItem = (GameObject)Instantiate(upgradeSupportItem);
                upgradeItem.transform.parent = addTarget.transform;
                upgradeItem.transform.localScale = Vector3.one;
                upgradeItem.transform.localPosition = Vector3.zero;
                upgradeButton = upgradeItem.GetComponentInChildren< UpgradeSupportButton >();
                upgradeButton.SetupButton(buttonOwner,
                                           PurchaseType.Support,
                                           configuration,
                                           definition,
                                           int.Parse(pair.Value.LevelNum));
                upgradeButton.OnNotEnoughCash = OnNotEnoughCash;
                upgradeButtonList.Add(upgradeButton);
            }
        }
        
        // Rows start hidden, and then the table lays them out.
        ShowPanel(false);
        addTarget.Reposition();
	}
	
	/// <summary>
	/// Activates and refreshes every row's parent on show, or deactivates them on hide, then relays
	/// the table.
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
    /// A Gems shortfall opens the shop unchanged. Other units switch it to the coin packages, which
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
        // Confirm and Close redraw the current tab if tabHost is set, and Cancel leaves it.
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

/*
 * Builds the hero upgrade tab. Start creates one row for the selected hero, one per auto-hero and
 * one per special skill, and keeps their buttons in upgradeButtonList. ShowPanel then shows, hides
 * and refreshes those rows, so Start must fill the list first. Any button that reports a shortfall
 * calls OnNotEnoughCash, which opens the shop popup. Closing that popup with Confirm or Close has
 * tabHost redraw the current tab.
 */
using UnityEngine;
using System.Collections.Generic;
public class UpgradeHero : UITabController
{
    public GameObject upgardeHeroItem;
    public GameObject upgradeSPItem;
    
    [SerializeField] UITable addTarget;
    
    [SerializeField] UITabHost tabHost;
    
    List< UpgradeButton > upgradeButtonList;
    
    public void Start()
    {
        // The nearest UIPanel above this object is handed to every button as its owner.
        UIPanel buttonOwner = NGUITools.FindInParents< UIPanel >(gameObject);
        UserProfileManager userProfileManager = Manager.UserProfileManager;
        upgradeButtonList = new List< UpgradeButton >();
        
        // After reparenting, each row is reset to unit scale and zero local position, so only the
        // table's Reposition decides where it sits.
        GameObject upgradeItem = (GameObject)Instantiate(upgardeHeroItem);
        upgradeItem.transform.parent = addTarget.transform;
        upgradeItem.transform.localScale = Vector3.one;
        upgradeItem.transform.localPosition = Vector3.zero;
        
        UpgradeButton upgradeButton = upgradeItem.GetComponentInChildren< UpgradeHeroButton >();
        // The selected hero's row uses the profile's HeroLevel as its level. The auto-hero and
        // skill rows below instead parse LevelNum from their level entries, and int.Parse throws
        // if that text is not a whole number.
        Definition definition = Manager.ArmyUnitConfig.GetDefinitionByInternalKey(userProfileManager.GetSelectedHero());
        upgradeButton.SetupButton(buttonOwner,
                                  PurchaseType.Hero,
                                  Manager.ArmyUnitConfig,
                                  definition,
                                  userProfileManager.GetSelectedProfile().HeroLevel);
        upgradeButton.OnNotEnoughCash = OnNotEnoughCash;
        upgradeButtonList.Add(upgradeButton);
        
        int i = 0;
        // The loop walks a copy of the profile's auto-hero levels, so a change to the profile's
        // own dictionary cannot break the enumeration. Rows follow the copy's enumeration order.
        var autoHeroCollection = new Dictionary<string, ObjectLevelDefinition>(userProfileManager.GetSelectedProfile().AllAutoHeroLevel);
        foreach(var autoHeroPair in autoHeroCollection)
        {
            Configuration configuration = Manager.ArmyUnitConfig;
            definition = configuration.GetDefinitionByInternalKey(autoHeroPair.Key);
		    
		    upgradeItem = (GameObject)Instantiate(upgardeHeroItem);
            upgradeItem.transform.parent = addTarget.transform;
            upgradeItem.transform.localScale = Vector3.one;
            upgradeItem.transform.localPosition = Vector3.zero;
            upgradeButton = upgradeItem.GetComponentInChildren< UpgradeHeroButton >();
            upgradeButton.SetupButton(buttonOwner,
				                       PurchaseType.AutoHero,
				                       configuration,
				                       definition,
				                       int.Parse(autoHeroPair.Value.LevelNum));
		    upgradeButton.OnNotEnoughCash = OnNotEnoughCash;
            upgradeButtonList.Add(upgradeButton);
            i++;
		}
      
        i = 0;
        // Skill rows use the SP prefab and Manager.SpConfig, and their button is found as
        // UpgradeSPButton.
        var spCollection = new Dictionary<string, ObjectLevelDefinition>(userProfileManager.GetSelectedProfile().SPLevel);
        foreach(var spPair in spCollection)
        {
            Configuration configuration = Manager.SpConfig;
            definition = configuration.GetDefinitionByInternalKey(spPair.Key);
            
		    upgradeItem = (GameObject)Instantiate(upgradeSPItem);
            upgradeItem.transform.parent = addTarget.transform;
            upgradeItem.transform.localScale = Vector3.one;
            upgradeItem.transform.localPosition = Vector3.zero;
            upgradeButton = upgradeItem.GetComponentInChildren< UpgradeSPButton >();
            upgradeButton.SetupButton(buttonOwner,
                                       PurchaseType.SpecialSkill,
                                       configuration,
                                       definition,
                                       int.Parse(spPair.Value.LevelNum));
		    upgradeButton.OnNotEnoughCash = OnNotEnoughCash;
            upgradeButtonList.Add(upgradeButton);
            i++;
		}
        
        // Lays out every created row once; the ShowPanel(false) below then hides them until the
        // tab is shown.
        addTarget.Reposition();
        
        GetComponent< UIButton >().UpdateColor(false, true);
        ShowPanel(false);
    }

    /// <summary>
    /// On show, each button's parent object is activated and refreshed so prices and levels match
    /// the current profile. On hide, the parents are only deactivated. Reposition runs either way
    /// so the table fits the changed set.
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
    /// A Gems shortfall opens the shop as it opens by default. Any other unit opens it on the coin
    /// packages, which requires the returned popup to be a ShopPopup.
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
        // Confirm and Close both redraw the current tab so new balances show, and Cancel leaves it
        // as is. Nothing is redrawn when tabHost is unset.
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

/*
 * Keeps an energy-point profile per hero and refills each one every frame from the wall-clock time
 * since its last recorded point. Stage entry checks and deducts the level's costEP through
 * IsEnoughEP and DeductStageEPCost. When energy runs short, ShowEPWarning opens a popup whose
 * callbacks buy a full refill with gems. In the upgrade menu without enough gems, they instead
 * chain a gems warning and then the shop, through the pendingPopup flag and the FinishHide
 * response each popup sends after hiding.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EnergyControl : MonoBehaviour {

    /// <summary>
    /// Seconds needed to earn one energy point; every regeneration and remaining-time figure is
    /// built on it.
    /// </summary>
    private int ONE_EP_INTERVAL = 120; // Second
    /// <summary>
    /// Gem price of refilling the selected hero's energy to capacity, checked by
    /// EnoughCoinForFullCharge and paid in HandleWarnEPPopup.
    /// </summary>
    public const int PRICE_FOR_RECOVER = 10;
    public const BuyUnit PRICE_UNIT_FOR_RECOVER = BuyUnit.Gems;
    /// <summary>
    /// Profiles keyed by hero name; indexing with a name missing from GlobalConfig.HERO_NAME throws
    /// KeyNotFoundException.
    /// </summary>
    private Dictionary<string, EPProfile> epProfiles = new Dictionary<string, EPProfile>();
    /// <summary>
    /// Set when a refused purchase in the upgrade menu must open the next popup once the current
    /// one has finished hiding.
    /// </summary>
    private bool pendingPopup;
  
    public EnergyControl()
    {
    }

    public EPProfile GetEPProfile(string heroKey)
    {
        return epProfiles[heroKey];
    }
    
    public void Start()
    {
        // Replaces any existing profiles with one fresh EPProfile per hero name; a duplicate name
        // in the list would make Add throw.
        epProfiles = new Dictionary<string, EPProfile>();
        for (int i = 0; i < GlobalConfig.HERO_NAME.Length; i++)
        {
            epProfiles.Add(GlobalConfig.HERO_NAME[i], new EPProfile(Manager.UserProfileManager, GlobalConfig.HERO_NAME[i]));
        }
    }

    public void Update()
    {
        UpdateEnergy();
    }

    private void UpdateEnergy()
    {
        foreach (KeyValuePair<string, EPProfile> entry in epProfiles)
        {
            float ep = entry.Value.Energy;
            // While full, the last-point time is pulled forward to now, so time spent at capacity
            // earns nothing and regeneration starts from the moment energy is spent.
            if (ep >= entry.Value.EnergyCapacity) 
            {
                DateTime proposedDateTime = DateTime.Now;
                int proceed = DateTime.Compare(proposedDateTime, entry.Value.LastGetEPTime);
                if (proceed > 0)
                {
                    entry.Value.LastGetEPTime = proposedDateTime;
                }
                continue;
            }
            
            DateTime currentDateTime = DateTime.Now;
            // A clock that reads earlier than the stored time gives a non-positive result, and the
            // profile is then left unchanged.
            int result = DateTime.Compare(currentDateTime, entry.Value.LastGetEPTime);
            
            // If current time > LastGetEnergyTime, update energy point
            if (result > 0)
            {
                TimeSpan ts = currentDateTime - entry.Value.LastGetEPTime;
                float preEnergy = ep;
                // Whole elapsed intervals only, e.g. 250 s at 120 s per point gives 2 points; the
                // leftover 10 s is carried over to the next point.
                ep += (float)Math.Truncate(ts.TotalSeconds/ONE_EP_INTERVAL);
                
                // Update next 
                entry.Value.NextEPPointTime = (int)(ONE_EP_INTERVAL - (ts.TotalSeconds % ONE_EP_INTERVAL));
                                
                // If no whole interval has passed, the stored time is kept so the wait keeps
                // building, e.g. 50 s elapsed leaves energy as it is and sets NextEPPointTime to
                // 120 - 50 = 70 s.
                if (ep > preEnergy)
                {
                    // Set back from now by the remainder of the current interval, so the time
                    // already waited counts towards the next point.
                    entry.Value.LastGetEPTime = currentDateTime.AddSeconds(-(ts.TotalSeconds % ONE_EP_INTERVAL));
                }
                else
                {
                    ep = preEnergy;
                }
                entry.Value.Energy = ep;
            }
        }
    }

    /// <summary>
    /// Pays the cost of the selected profile's current dungeon and stage from its hero's energy and
    /// returns whether the stage may start. costEP counts as its absolute value, so -5 and 5 both
    /// cost 5. A level without the setting is free and returns true. A short balance returns false
    /// without deducting, and a non-numeric costEP makes int.Parse throw.
    /// </summary>
    public bool DeductStageEPCost()
    {
        bool result = false;
        UserProfile us = Manager.UserProfileManager.GetSelectedProfile();
        LevelDefinition level = Manager.LevelConfig.GetLevel(us.CurrentDungeon, us.CurrentStage);
        string costEP;
        if (level.LevelSetting.TryGetValue("costEP", out costEP))
        {
            if (epProfiles[us.HeroKey].Energy >= Mathf.Abs(int.Parse(costEP)))
            {
                epProfiles[us.HeroKey].Energy -= Mathf.Abs(int.Parse(costEP));
                result = true;
            }
        }
        else
        {
            result = true;
        }
        return result;
    }

    public bool IsEnoughEP(int dungeon, int stage)
    {
        bool result = false;
        LevelDefinition level = Manager.LevelConfig.GetLevel(dungeon, stage);
        string costEP;
        if (level.LevelSetting.TryGetValue("costEP", out costEP))
        {
            UserProfile us = Manager.UserProfileManager.GetSelectedProfile();
            if (epProfiles[us.HeroKey].Energy >= Mathf.Abs(int.Parse(costEP)))
            {
                result = true;
            }
        }
        else
        {
            result = true;
        }
        return result;
    }
    
    public int TimeToFullCharge(string heroKey)
    {
        EPProfile epProfile = GetEPProfile(heroKey);
        // The wait for the next point plus the interval for each point missing after it, e.g. 3
        // missing and 110 s pending gives 2 * 120 + 110 = 350 s.
        return (int)((epProfile.EnergyCapacity - epProfile.Energy - 1) * ONE_EP_INTERVAL + epProfile.NextEPPointTime);
    }
    
    /// <summary>
    /// Fills the warning popup with the wait to full charge. In the upgrade menu, or with enough
    /// gems for a refill, it offers Yes and No; otherwise its only button carries the
    /// not-enough-gems label. Clearing pendingPopup keeps a flag left from an earlier popup chain
    /// from firing on this one.
    /// </summary>
    public void ShowEPWarning()
    {
        Localization localization = Localization.instance;
        Hashtable attributeMap = new Hashtable();
        attributeMap.Add("Title", localization.Get("txt_WarnEPTitle"));
        int second = Manager.EnergyControl.TimeToFullCharge(Manager.UserProfileManager.GetSelectedHero());
        // Shown in whole minutes rounded up, e.g. 350 s shows as 6.
        attributeMap.Add("TimeRemain", string.Format(localization.Get("txt_WarnEPFullChargeTime"), ((int)Math.Ceiling(second/60f))));
        if (Manager.SceneManager.CurrentScene == Scene.UpgradeMenu || EnoughCoinForFullCharge())
        {
            attributeMap.Add("OKButtonLabel", localization.Get("txt_Yes"));
            attributeMap.Add("CancelButtonLabel", localization.Get("txt_No"));
            attributeMap.Add("CloseButtonVisible", "false");
        }
        else
        {
            attributeMap.Add("OKButtonLabel", localization.Get("txt_NotEnoughGemsTitle"));
            attributeMap.Add("OKButtonScale", "22,22");
            attributeMap.Add("CloseButtonVisible", "false");
        }
        string id = ((int)PopupType.WarnEP).ToString();
        Definition popupDef = new Definition(id);
        popupDef.AttributeMap = attributeMap;
        Manager.PopupManager.ShowPopup(new PopupController.PopupHandler(HandleWarnEPPopup), popupDef);
        Manager.Audio.SoundControl.PlayCommonSFX(SoundControl.CommonSFX.Warning);

        pendingPopup = false;
    }
    
    private bool EnoughCoinForFullCharge()
    {
        bool result = false;
        if (Manager.UserProfileManager.GetSelectedProfile().Gems >= PRICE_FOR_RECOVER)
        {
            result = true;
        }
        return result;
    }
    
    /// <summary>
    /// On Confirm with enough gems, spends the price, fills the selected hero's energy and reports
    /// the recharge with the stage as dungeon:stage. Without enough gems in the upgrade menu it
    /// only sets pendingPopup, and the gems warning opens on the later FinishHide, once this popup
    /// is gone.
    /// </summary>
    public void HandleWarnEPPopup(PopupResponse response)
    {
        switch (response)
        {
        case PopupResponse.Confirm:
            if (EnoughCoinForFullCharge())
            {
                Manager.UpgradeManager.Purchase(BuyUnit.Gems, Mathf.Abs(PRICE_FOR_RECOVER));
                EPProfile epProfile = epProfiles[Manager.UserProfileManager.GetSelectedHero()];
                epProfile.Energy = epProfile.EnergyCapacity;
                epProfile.NextEPPointTime = 0;
                Hashtable properties = new Hashtable();
                properties.Add("Stage", Manager.UserProfileManager.GetSelectedProfile().CurrentDungeon + ":" + Manager.UserProfileManager.GetSelectedProfile().CurrentStage);
                M3Wrapper.Report("[" + Manager.UserProfileManager.GetSelectedProfile().GameMode + "] Recharge EP", properties);
            }
            else
            {
                if (Manager.SceneManager.CurrentScene == Scene.UpgradeMenu)
                {
                    pendingPopup = true;
                }                
            }
            break;
        case PopupResponse.Cancel:
            break;
        case PopupResponse.Close:
            break;
        case PopupResponse.FinishHide:
            if (pendingPopup)
            {
                pendingPopup = false;
                Manager.UpgradeManager.ShowWarningPopup(BuyUnit.Gems, new PopupController.PopupHandler(OnWarningPopupClose));
            }
            break;
        }
    }
    
    /// <summary>
    /// Confirm on the gems warning marks the shop as due; the shop opens only when that warning
    /// then reports FinishHide.
    /// </summary>
    public void OnWarningPopupClose(PopupResponse response)
    {
        switch (response)
        {
        case PopupResponse.Confirm:
            pendingPopup = true;
            break;
        
        case PopupResponse.FinishHide:
            if (pendingPopup)
            {
                Manager.PopupManager.ShowPopup(PopupType.Shop, new PopupController.PopupHandler(OnShopPopupClose), null, null);
            }
            break;
        }
    }
    
    public void OnShopPopupClose(PopupResponse response)
    {
        
    }

	/// <summary>
	/// Raises the selected hero's EP level to the minEPLevel of its last played dungeon and stage
	/// when the hero is below it, then sets energy to EnergyCapacity and returns true. Returns
	/// false when the level has no minEPLevel or the hero already meets it.
	/// </summary>
	public bool ProcessAutoUpgradeEP()
    {
        UserProfile us = Manager.UserProfileManager.GetSelectedProfile();
        EPProfile epProfile = epProfiles[us.HeroKey];
        LevelDefinition level = Manager.LevelConfig.GetLevel(us.GetLastDungeon(), us.GetLastStage(us.GetLastDungeon()));
        string minEPLevel;
        if (level.LevelSetting.TryGetValue("minEPLevel", out minEPLevel))
        {
            if (epProfile.EpLevel < int.Parse(minEPLevel))
            {
                epProfile.EpLevel = int.Parse(minEPLevel);
                epProfile.Energy = epProfile.EnergyCapacity;
                epProfile.NextEPPointTime = 0;
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Debug overlay listing each hero's energy, capacity and seconds to the next point, one label
    /// every 60 pixels down. Unity does not call it under this name.
    /// </summary>
    public void OnGUI2()
    {
        GUI.Box(new Rect(10, 10, 100, 150), string.Empty);
        for (int i = 0; i < GlobalConfig.HERO_NAME.Length; i++)
        {
            GUI.Label(new Rect(10, 10 + (i * 60), 100, 50), epProfiles[GlobalConfig.HERO_NAME[i]].Energy + "/" + epProfiles[GlobalConfig.HERO_NAME[i]].EnergyCapacity + ":" + epProfiles[GlobalConfig.HERO_NAME[i]].NextEPPointTime);
        }
    }
}

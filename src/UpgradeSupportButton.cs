/*
 * Support rows add nothing of their own: setup and refresh both pass straight to UpgradeButton,
 * which supplies all their behaviour.
 */
using UnityEngine;

public class UpgradeSupportButton : UpgradeButton 
{		
    public override void SetupButton(UIPanel buttonOwner,
                                     PurchaseType type,
                                     Configuration config,
                                     Definition def,
                                     int currentLevel)
    {
        base.SetupButton(buttonOwner, type, config, def, currentLevel);
    }

    public override void RefreshButton()
    {
        base.RefreshButton();
    }
}

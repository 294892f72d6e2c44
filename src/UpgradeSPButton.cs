/*
 * Shows a special skill row's attack as total damage. After the base refresh, attack is the sum of
 * each damage value times its paired hit count from SpConfig's key arrays; damages 10 and 5 with
 * counts 3 and 2 show 40.
 */
using UnityEngine;

public class UpgradeSPButton : UpgradeButton 
{		
    public UISprite atkIcon;
    public UILabel atkText;

    public override void SetupButton(UIPanel buttonOwner,
                                     PurchaseType type,
                                     Configuration config,
                                     Definition def,
                                     int currentLevel)
    {
        // Refreshes right after setup, so the attack figure is filled in at once.
        base.SetupButton(buttonOwner, type, config, def, currentLevel);
        RefreshButton();
    }

    public override void RefreshButton()
    {
        base.RefreshButton();
        if (isLocked)
		{
            atkIcon.enabled = false;
			atkText.text = " ";
		}
		else
		{
            atkIcon.enabled = true;
			float attack = 0f;
            // With a level, damages come from that level's entry and hit counts from the base
            // definition. At -1, both come from the base definition.
            if (currentLevel != -1)
            {
                ObjectLevelDefinition definition = config.GetSpecificLevel(def.Key, currentLevel);
                for (int i = 0; i < Manager.SpConfig.KEY_ATTACK_DAMAGE.Length; i ++)
                {
                    if (definition.HasAttribute(Manager.SpConfig.KEY_ATTACK_DAMAGE[i]))
                    {
                    	attack += float.Parse(definition.GetAttributeValue(Manager.SpConfig.KEY_ATTACK_DAMAGE[i])) *
                    			float.Parse(def.GetAttributeValue(Manager.SpConfig.KEY_ATTACK_HIT_COUNT[i]));
                    }
                }
            }
            else
            {
                for (int i = 0; i < Manager.SpConfig.KEY_ATTACK_DAMAGE.Length; i ++)
                {
                    if (def.AttributeMap[Manager.SpConfig.KEY_ATTACK_DAMAGE[i]] != null)
                    {
                    	attack += float.Parse(def.GetAttributeValue(Manager.SpConfig.KEY_ATTACK_DAMAGE[i])) *
                    			float.Parse(def.GetAttributeValue(Manager.SpConfig.KEY_ATTACK_HIT_COUNT[i]));
                    }
                }
            }
			atkText.text = attack.ToString();
        }
    }
}

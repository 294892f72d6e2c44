/*
 * Shows a hero row's health and attack. RefreshButton lets the base button update first, then
 * fills both labels from the level entry for currentLevel, or from the base definition when
 * currentLevel is -1. SetupAttackText chooses the attack value when no upgrade attribute applies.
 */
using UnityEngine;

public class UpgradeHeroButton : UpgradeButton 
{	
    [SerializeField] UISprite healthIcon;
    [SerializeField] UILabel healthText;
    [SerializeField] UISprite atkIcon;
    [SerializeField] UILabel atkText;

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

        // Locked rows hide both icons and set each label to a single space.
        if (isLocked)
        {
            healthIcon.enabled = false;
            atkIcon.enabled = false;
            healthText.text = " ";
		    atkText.text = " ";        
        }
        else
        {
            healthIcon.enabled = true;
            atkIcon.enabled = true;
            
            if (currentLevel != -1)
            {
                ObjectLevelDefinition definition = config.GetSpecificLevel(def.Key, currentLevel);
                healthText.text = definition.GetAttributeValue("maxLife");
    		    // If the definition names an upgradeAttribute and this level entry has it, that
    		    // attribute is shown as attack; otherwise SetupAttackText picks one.
    		    if(def.AttributeMap["upgradeAttribute"] != null && 
    		       definition.GetAttributeValue((string)def.AttributeMap["upgradeAttribute"]) != null)
    		    {
    			    atkText.text = definition.GetAttributeValue((string)def.AttributeMap["upgradeAttribute"]);
    		    }
    		    else
    		    {
    			    SetupAttackText(def, currentLevel);
    		    }  
            }
            else
            {
                healthText.text = def.GetAttributeValue("maxLife");
                // With no level, the keys Hero2 and B02 show attackDamage, and every other key
                // shows rangeAtkDamage.
                if (def.Key == "Hero2" || def.Key == "B02")
                    atkText.text = def.GetAttributeValue("attackDamage");
                else
                    atkText.text = def.GetAttributeValue("rangeAtkDamage");
            }
        }
    }
    
    void SetupAttackText(Definition def, int level)
	{
        // Levels count from 1 and the array from 0, so level 3 reads index 2, while level 0 or
        // below reads index 0.
        ObjectLevelDefinition definition = (ObjectLevelDefinition)def.LevelArray[Mathf.Max(level - 1, 0)];
		// When config is a SpecialAttackConfiguration, attack is the sum of damage times hit count
		// over SpConfig's keys, which are paired by index; damages 10 and 5 with counts 3 and 2
		// give 40. Otherwise the first of attackDamage, rangeAtkDamage and damage present in the
		// base map is read from the level entry. If none is present, atkText keeps its old text.
		if (config is SpecialAttackConfiguration)
        {
			float attack = 0f;
            for (int i = 0; i < Manager.SpConfig.KEY_ATTACK_DAMAGE.Length; i ++)
            {
                if (definition.HasAttribute(Manager.SpConfig.KEY_ATTACK_DAMAGE[i]))
                {
                	attack += float.Parse(definition.GetAttributeValue(Manager.SpConfig.KEY_ATTACK_DAMAGE[i])) *
                			float.Parse(def.GetAttributeValue(Manager.SpConfig.KEY_ATTACK_HIT_COUNT[i]));
                }
            }
			atkText.text = attack.ToString();
		}
		else if(def.AttributeMap["attackDamage"] != null)
		{
			atkText.text = definition.GetAttributeValue("attackDamage");
		}
		else if(def.AttributeMap["rangeAtkDamage"] != null)
		{
			atkText.text = definition.GetAttributeValue("rangeAtkDamage");
		}
		else if(def.AttributeMap["damage"] != null)
		{
			atkText.text = definition.GetAttributeValue("damage");
		}
	}
}

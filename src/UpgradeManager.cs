/*
 * Spends the selected profile's coins or gems to raise the levels of heroes, auto heroes, units,
 * special skills and support upgrades, or to buy items, after checking the level cap and a
 * stage-based unlock level. Upgrade and PurchaseItem read prices from definitions, compare them
 * with the balance, deduct through Purchase, and write results both to the in-memory profile and
 * to the key-pair store. NextUnlockLevel feeds IsLocked and AutoUnlock, which compare it with the
 * level of the last stage reached.
 */
using UnityEngine;

using System.Collections;
using System.Collections.Generic;

/// <summary>
/// @brief Handle upgrade coin or gems
/// </summary>
public class UpgradeManager : MonoBehaviour{
	/// <summary>
	/// Attribute names read from definitions and level definitions.
	/// </summary>
	private const string KEY_BUY_UNIT = "buyUnit";
	private const string KEY_UPGRADE_PRICE = "upgradePrice";
	private const string KEY_UNLOCK_LEVEL = "unlockLevel";
	private const string KEY_UNLOCK_PRICE = "unlockPrice";
    private UserProfileManager userProfileMgr;
	/// <summary>
	/// Cached selected profile; Upgrade, PurchaseItem and NextUnlockLevel refresh it, while
	/// Purchase, IsLocked and AutoUnlock use whatever was cached last.
	/// </summary>
	private UserProfile userProfile;

    public void Awake ()
    {
        userProfileMgr = Manager.UserProfileManager;
        userProfile = userProfileMgr.GetSelectedProfile();
    }

    /// <summary>
    /// upgrade level with specific key
    /// </summary>
    /// <returns><c>true</c>, if upgrade was successful, <c>false</c> upgrade failed.</returns>
    /// <param name="purType">Purchase type.</param>
    /// <param name="key">Key.</param>
	public bool Upgrade(PurchaseType purType, Configuration config, string key){
		if (config == null) {
			Debug.Log("Config can not be null");
			return false;
		}
		
		userProfile = userProfileMgr.GetSelectedProfile();
		Definition def = config.GetDefinitionByInternalKey(key);
        
		ObjectLevelDefinition current = userProfile.GetCurrectLevel(config, key);
        
        // A LevelNum of "-1" means the entry is not unlocked yet.
        int currentLevel = int.Parse(current.LevelNum);
        // Capped when the definition's level count is not above the current level, or when the
        // current level's upgrade price is the text "Max" (this check is skipped for -1). Example:
        // with 5 levels and current level 5 the upgrade stops here.
        if(def.LevelArray.Count <= currentLevel || (current.LevelNum != "-1" && current.GetAttributeValue(KEY_UPGRADE_PRICE).Equals("Max"))){
			Debug.Log("reach max level");
            return false;
        }
        
        // A first unlock uses the definition's own buy unit and unlock price, which default to "0"
        // and 0 when missing.
        string buyUnitStr = def.AttributeMap[KEY_BUY_UNIT] == null ? "0" : def.AttributeMap[KEY_BUY_UNIT].ToString();
		int unlockPrice = def.AttributeMap[KEY_UNLOCK_PRICE] == null ? 0 : int.Parse(def.AttributeMap[KEY_UNLOCK_PRICE].ToString());
        // Once a level exists, the current level's buy unit and upgrade price replace them, so
        // each step can cost a different amount.
        if(currentLevel != -1) {
            buyUnitStr = current.GetAttributeValue(KEY_BUY_UNIT);
			unlockPrice = int.Parse(current.GetAttributeValue(KEY_UPGRADE_PRICE));
        } 
        
        if(IsLocked(purType, def)){
            Debug.Log("level locked");
            return false;
        }
        
        // Enum.Parse accepts a member name or a numeric string, so the "0" fallback selects the
        // BuyUnit whose value is zero.
        BuyUnit buyUnit = 
            (BuyUnit) System.Enum.Parse(typeof(BuyUnit), buyUnitStr);
        int currency = 
            buyUnit == BuyUnit.Coins ? userProfile.Coins : userProfile.Gems;
        
        if(currency >= unlockPrice) {
            // Unlocking goes from -1 to 1; otherwise the level rises by one, so 3 becomes 4.
            currentLevel = currentLevel == -1? 1 : currentLevel + 1;
            
            ObjectLevelDefinition nextLevel = 
                    config.GetSpecificLevel(key, currentLevel);
            
            // Heroes store only the level number, while the other types store the next level's
            // definition under the key; a type matched by none of these branches stores nothing
            // here.
            if(purType == PurchaseType.Hero) {
                userProfile.HeroLevel = currentLevel;
            } else if(purType == PurchaseType.AutoHero) {
                userProfile.AllAutoHeroLevel[key] = nextLevel;
            } else if(purType == PurchaseType.Unit) {
                userProfile.AllArmyLevel[key] = nextLevel;
            } else if(purType == PurchaseType.SpecialSkill) {
                userProfile.SPLevel[key] = nextLevel;
            } else if(purType == PurchaseType.Support) {
                userProfile.AllSupportLevel[key] = nextLevel;

                //first unlock no mp generator, check here so that MP can up to level
                userProfile.MPLevel = 
                    int.Parse(userProfile.AllSupportLevel["mpGeneratorLevel"].LevelNum);

                // The generator, SP slot and summon slot entries must be present, since a missing
                // dictionary key throws; the slot limits come from each level's size attribute.
                userProfile.SpSlotLimit = 
                    int.Parse(userProfile.AllSupportLevel["SPSlotLimit"].GetAttributeValue("size"));

                userProfile.SummonLimit = 
                    int.Parse(userProfile.AllSupportLevel["summonSlotLimit"].GetAttributeValue("size"));
            }
        
			// The level is saved under the selected hero's key, an underscore and the entry key.
			Purchase(buyUnit, unlockPrice);
            userProfileMgr.AddKeyPairConfig(userProfileMgr.GetSelectedHero() + "_" + key, currentLevel.ToString());
            return true;
        } else {
            Debug.Log("not enough " + buyUnit);
        }
        
		return false;
	}
	
	public bool PurchaseItem(string key){
		return PurchaseItem(key, 1);
	}
	
	public bool PurchaseItem(string key, int amount){
		userProfile = userProfileMgr.GetSelectedProfile();
		
		Definition def = Manager.ItemConfig.GetDefinitionByInternalKey(key);
		
		object obj = def.AttributeMap[KEY_UNLOCK_LEVEL];
		// A missing unlock level counts as 0; an item stays locked while its unlock level is above
		// the level of the last stage reached.
		int unlockLevel = obj == null? 0 : int.Parse(obj.ToString());
		
		int dungeon = userProfile.GetLastDungeon();
		int stage = userProfile.GetLastStage(dungeon);
		
		int level = Manager.DungeonConfig.GetStageLevel(dungeon, stage);
		
		if(unlockLevel > level){
			Debug.Log("level locked");
			return false;
		}
		
		obj = def.AttributeMap[KEY_BUY_UNIT];
		string buyUnitStr = obj == null ? "0" : obj.ToString();
		BuyUnit buyUnit = (BuyUnit) System.Enum.Parse(typeof(BuyUnit), buyUnitStr);
		
		obj = def.AttributeMap[KEY_UPGRADE_PRICE];
		// Items are priced by their upgradePrice attribute times amount, so a price of 50 and an
		// amount of 3 need 150.
		int unlockPrice = obj == null ? 0 : int.Parse(obj.ToString());
        
        int currency = 
            buyUnit == BuyUnit.Coins ? userProfile.Coins : userProfile.Gems;
        
        if(currency >= unlockPrice*amount) {
			Purchase(buyUnit, unlockPrice*amount);
			
			string fullKey =
				userProfileMgr.GetSelectedHero() + "_" + key + "_ItemQty";
			
			// int.Parse throws if the stored quantity is missing or is not a number.
			int itemQty = int.Parse(userProfileMgr.GetKeyPairConfig(fullKey));
			
			itemQty = itemQty + amount;
			
			userProfileMgr.AddKeyPairConfig(fullKey, itemQty.ToString());
			
			// The saved total is updated, and the matching in-memory count grows by amount; that
			// key must already exist for += to work. A missing itemType falls back to "0".
			obj = def.AttributeMap["itemType"];
			string itemTypeStr = obj == null ? "0" : obj.ToString();
			ItemType itemType = (ItemType)System.Enum.Parse(typeof(ItemType), itemTypeStr);
			if(itemType == ItemType.BeforeGame) {
				userProfile.BeforeGameItemQty[key] += amount;
			} else {
				userProfile.InGameItemQty[key] += amount;
			}
			
			// Send Marketing report.
			Hashtable map = new Hashtable();
			// The report carries the item key and the new saved total, not the amount just bought.
			map.Add("ID", key);
			map.Add("Qty", itemQty);
			string name = "[" +  Manager.UserProfileManager.GetSelectedProfile().GameMode + "] Purchase " + PurchaseType.Item;
			M3Wrapper.Report(name, map);
			
			return true;
        } else {
            Debug.Log("not enough " + buyUnit + ", require " + (unlockPrice*amount));
        }
        
		
		return false;
	}
	
	/// <summary>
	/// Deducts without checking the balance, so callers compare first; returns the new balance, or
	/// 0 for a unit that is neither Coins nor Gems.
	/// </summary>
	public int Purchase(BuyUnit buyUnit, int amount){
		int currency = 0;
		
        if(buyUnit == BuyUnit.Coins) {
            userProfile.Coins -= amount;
            // Coin totals are saved per hero, while gems use one shared key.
            userProfileMgr.AddKeyPairConfig(userProfileMgr.GetSelectedHero() + "_CoinTotal", userProfile.Coins.ToString());
            currency = userProfile.Coins;
        } else if (buyUnit == BuyUnit.Gems) {
            userProfile.Gems -= amount;
            userProfileMgr.AddKeyPairConfig("GemTotal", userProfile.Gems.ToString());
			currency = userProfile.Gems;
        }
		
		return currency;
	}
	
	public bool IsLocked(PurchaseType purType, Definition def){
		// Locked when the next unlock level is above the level of the last stage reached, for
		// example an unlock level of 12 against a stage level of 10.
		int dungeon = userProfile.GetLastDungeon();
		int stage = userProfile.GetLastStage(dungeon);
		
		int level = Manager.DungeonConfig.GetStageLevel(dungeon, stage);
		
		return NextUnlockLevel(purType, def) > level;
	}
    
    public int NextUnlockLevel(PurchaseType purType, Definition def){
        // Gathers the current level definitions keyed by def.Key, so that a single lookup below
        // serves every type.
        string unlockLevel = "0";
		Dictionary<string, ObjectLevelDefinition> dics = 
			new Dictionary<string, ObjectLevelDefinition>();
		userProfile = userProfileMgr.GetSelectedProfile();
        if(purType == PurchaseType.Hero) {
            // HeroLevel counts from 1, so level 1 reads element 0.
            dics.Add(def.Key, (ObjectLevelDefinition) def.LevelArray[userProfile.HeroLevel -1]);
        } else if(purType == PurchaseType.Base) {
            dics.Add(def.Key, userProfile.GetCurrectLevel(Manager.EnvUnitConfig, def.Key));
        } else if(purType == PurchaseType.AutoHero) {
            dics = userProfile.AllAutoHeroLevel;
            
            // A locked auto hero takes its first unlock level from the selected hero's attribute
            // named "unlock" plus the key, or 0 when that attribute is absent.
            if(dics[def.Key].LevelNum.Equals("-1")){
				string heroKey = Manager.UserProfileManager.GetSelectedHero();
                Definition heroDef = Manager.ArmyUnitConfig.GetDefinitionByInternalKey(heroKey);
                
                //use hero lock level for first unlock
                string heroUnlockLevel = heroDef.GetAttributeValue("unlock" + def.Key);
                if(heroUnlockLevel != null) {
                    return int.Parse(heroUnlockLevel);   
                }
                return 0;
			}
        } else if(purType == PurchaseType.Unit) {
            dics = userProfile.AllArmyLevel;
        } else if(purType == PurchaseType.SpecialSkill) {
            dics = userProfile.SPLevel;
        } else if(purType == PurchaseType.Support) {
            dics = userProfile.AllSupportLevel;
        } else if(purType == PurchaseType.Item) {
            return int.Parse(def.GetAttributeValue(KEY_UNLOCK_LEVEL));
        }
        
        // Before the first unlock, the definition's own unlock level applies; after it, the unlock
        // level on the current level definition applies; either defaults to 0.
        if(dics[def.Key].LevelNum.Equals("-1")){
            unlockLevel = def.GetAttributeValue(KEY_UNLOCK_LEVEL) ?? "0";
        } else {
            unlockLevel = dics[def.Key].GetAttributeValue(KEY_UNLOCK_LEVEL) == null ? "0" : dics[def.Key].GetAttributeValue(KEY_UNLOCK_LEVEL);
        }
        return int.Parse(unlockLevel);
    }
    
    public bool AutoUnlock(PurchaseType purType, Configuration config, Definition def){
        //ignore item
        if(purType == PurchaseType.Item){
            return false;
        }
        
        int dungeon = userProfile.GetLastDungeon();
		int stage = userProfile.GetLastStage(dungeon);
		
		int level = Manager.DungeonConfig.GetStageLevel(dungeon, stage);
        
        //return false if not unlock level
		if(NextUnlockLevel(purType, def) != level){
            return false; 
        }
        
        //if not 1st time, dont unlock, -1 means first time unlock for secret weapon, atm for first weapon
        if(int.Parse(userProfile.GetCurrectLevel(config, def.Key).LevelNum) > 0){
            return false;
        }
        
        // Only free unlocks happen automatically, with no unlock price or a price of "0"; Upgrade
        // then runs its own checks and raises the level.
        if(def.AttributeMap[KEY_UNLOCK_PRICE] == null){
            return Upgrade(purType, config, def.Key);
        } else {
            if(def.GetAttributeValue(KEY_UNLOCK_PRICE) == "0"){
                return Upgrade(purType, config, def.Key);
            }
        }
        
        return false;
    }
    
    public void ShowWarningPopup(BuyUnit buyUnit, PopupController.PopupHandler pReceiver){
		Localization local = Localization.instance;
		
		Hashtable map = new Hashtable();
        // Any unit other than Coins shows the gem texts.
        if(buyUnit == BuyUnit.Coins) {
            map.Add("Title", local.Get("txt_NotEnoughCoinTitle"));
            map.Add("Message", local.Get("txt_NotEnoughCoinMsg"));
        } else {
            map.Add("Title", local.Get("txt_NotEnoughGemsTitle"));
            map.Add("Message", local.Get("txt_NotEnoughGemsMsg"));
        }
        
        map.Add("PopupIcon", "caution_title");
        map.Add("OKButtonLabel", local.Get("txt_OK"));
        
        // The key picks the dialog layout; the popup reads its text from the attribute map.
        Definition def = new Definition(((int)PopupType.Dialog).ToString());
        def.AttributeMap = map;
        
        Manager.PopupManager.ShowPopup(pReceiver, def);   
	}
}

/*
 * Attaches item components for the selected profile to one shared parent object and routes game
 * events to them. Awake adds a component for each activated before-game item, then decrements and
 * saves that item's stock. RefreshItemDict then groups every item component on the parent by its
 * eventTime so that ItemEventListener can trigger them. UseSlotItem adds and triggers slot items
 * on demand, spending one from the in-game stock only on success, while TriggerItemEffect triggers
 * an item without touching any stock.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ItemManager : MonoBehaviour {
    private ItemConfiguration itemConfig;
    /// <summary>
    /// Item components grouped by the event that triggers them; left empty in tutorial and PVP
    /// modes.
    /// </summary>
    private Dictionary<GameEventType, List<Item>> activatedItemDict;
    /// <summary>
    /// In-game stock per item key, taken from the profile in Awake and decremented by UseSlotItem.
    /// </summary>
    private Dictionary<string, int> slotItemQty;
    private GameObject itemParentObject;
    private int collectedCoin;
    private UserProfile userProfile;
    private List<string> activatedBuffKeys;
    private List<string> pickedItems = new List<string>();
    /// <summary>
    /// Read in Awake, so it must be set before the component wakes.
    /// </summary>
    public bool tutorialMode = false;
    
    public int CollectedCoin {
        get {
            return collectedCoin;
        } 
        set {
            collectedCoin = value;
        }
    }
    
    public List<string> ActivitedBuffKeys {
        get {
            return activatedBuffKeys;
        }
    }

    /// <summary>The keys of the items picked up in this battle.</summary>
    public List<string> PickedItems {
        get {
            return pickedItems;
        }
    }
  
    // Use this for initialization
    public void Awake () {
        itemConfig = Manager.ItemConfig;
        collectedCoin = 0;
        userProfile = Manager.UserProfileManager.GetSelectedProfile();
        activatedBuffKeys = new List<string>();
        if (tutorialMode)
        {
            activatedBuffKeys.Add("CI09_LuckyPotion");
        }
        // Reuses a scene object named ActivitedItem, or creates one under this object; every item
        // component is added to it.
        if (itemParentObject == null)
        {
            itemParentObject = GameObject.Find("ActivitedItem");
            if (itemParentObject == null)
            {
                itemParentObject = new GameObject("ActivitedItem");
                itemParentObject.transform.parent = transform;
            }
        }
        slotItemQty = userProfile.InGameItemQty;
        // Any exception, such as an unknown item type or class, stops the remaining items and the
        // save but is only logged; RefreshItemDict still runs.
        try {
            List<string> activatedItem = userProfile.ActivatedItem;
            for (int i = 0; i < activatedItem.Count; i++) {
                Definition itemDef = itemConfig.GetDefinitionByInternalKey(activatedItem[i]);
                string itemTypeStr = itemDef.GetAttributeValue("itemType");
                ItemType itemType = (ItemType) Enum.Parse(typeof(ItemType), itemTypeStr);
                if (itemType == ItemType.BeforeGame)
                {
                    // The class name defaults to the text after the first underscore, e.g.
                    // CI09_LuckyPotion gives LuckyPotion, unless the definition has an itemClass
                    // attribute.
                    string[] keyObj = activatedItem[i].Split('_');
					string itemClassName = keyObj[1];
					if (itemDef.AttributeMap.ContainsKey("itemClass")) {
						itemClassName = (string)itemDef.AttributeMap["itemClass"];
					}								
                    Item item = (Item)itemParentObject.AddComponent(Type.GetType(itemClassName));
                    item.ItemDef = itemDef;                    
                    userProfile.BeforeGameItemQty[itemDef.Key]--;
                }
            }

            // On the bonus map the stock is saved only when the level has no preset item.
            if (userProfile.CurrentDungeon == DungeonConfiguration.BONUS_MAP)
            {
                LevelDefinition level = Manager.LevelConfig.GetLevel(userProfile.CurrentDungeon, userProfile.CurrentStage);
                Preset presetItem;
                if (!level.PresetType.TryGetValue("item", out presetItem))
                {
                    userProfile.SaveBeforeGameItemQty();
                }
            }
            else
                userProfile.SaveBeforeGameItemQty();
        } catch (Exception e) {
            Debug.Log("** EXCEPTION " + e.Message);
        }
        RefreshItemDict();
    }
    
    public void RefreshItemDict()
    {
        // Rebuilt from scratch on each call and filled from every Item on the parent, including
        // any added earlier by slot use.
        activatedItemDict = new Dictionary<GameEventType, List<Item>>();
        if (tutorialMode || userProfile.GameMode == GamePlayMode.PVP || userProfile.GameMode == GamePlayMode.FakePVP) return;
        Item[] itemComponents = itemParentObject.GetComponents<Item>();
        for (int i = 0; i < itemComponents.Length; i++)
        {
            GameEventType eventType = (GameEventType) Enum.Parse(typeof(GameEventType), itemComponents[i].ItemDef.GetAttributeValue("eventTime"));
            List<Item> itemList = null;
            if (!activatedItemDict.TryGetValue(eventType, out itemList))
            {
                itemList = new List<Item>();
                itemList.Add(itemComponents[i]);
                activatedItemDict.Add(eventType, itemList);
            }
            else
            {
                itemList.Add(itemComponents[i]);
                activatedItemDict[eventType] = itemList;
            }
            activatedBuffKeys.Add(itemComponents[i].ItemDef.Key);
            // Each grouped item's key goes into the buff list and leaves the profile's activated
            // list.
            userProfile.ActivatedItem.Remove(itemComponents[i].ItemDef.Key);
        }
    }

    /// <summary>
    /// Calls TriggerEffect on every item registered for the event; an exception is logged with the
    /// event type and skips the rest of that list.
    /// </summary>
    public void ItemEventListener(GameEventType eventType, object sender, Hashtable args)
    {
        try {
            List<Item> itemList = null;
            if (activatedItemDict.TryGetValue(eventType, out itemList))
            {
                foreach (Item item in itemList)
                {
                    item.TriggerEffect(eventType, args);
                }
            }
        } catch(Exception e) {
            Debug.Log("** EXCEPTION " + e.Message + ", eventType : " + eventType);
        }
    }
    
    public bool UseSlotItem(string key)
    {
        return UseSlotItem(key, new Hashtable());
    }
	
	public bool UseSlotItem(string key, Hashtable hashTable)
	{
        Definition itemDef = itemConfig.GetDefinitionByInternalKey(key);
        Item item = null;
        // Refuses when the stock is zero or less; a key missing from the stock throws.
        if (slotItemQty[itemDef.Key] - 1 < 0){
            return false;
        }
		string[] keyObj = key.Split('_');
		string itemClassName = keyObj[1];
		if (itemDef.AttributeMap.ContainsKey("itemClass")) {
			itemClassName = (string)itemDef.AttributeMap["itemClass"];
		}			
        item = (Item)itemParentObject.AddComponent(Type.GetType(itemClassName));

        item.ItemDef = itemDef;
        // Stock drops by one only when the effect reports success.
        if (item.TriggerEffect(GameEventType.PlayerPressItem, hashTable))
        {
            slotItemQty[itemDef.Key]--;
            return true;
        }		
        return false;
	}
    
    /// <summary>
    /// Creates the component the same way as UseSlotItem, with no stock check or change.
    /// </summary>
    public bool TriggerItemEffect(string key)
    {
        Debug.Log("TriggerItemEffect:" + key);
        Definition itemDef = itemConfig.GetDefinitionByInternalKey(key);
        Item item = null;
        string[] keyObj = key.Split('_');
		string itemClassName = keyObj[1];
		if (itemDef.AttributeMap.ContainsKey("itemClass")) {
			itemClassName = (string)itemDef.AttributeMap["itemClass"];
		}
        item = (Item)itemParentObject.AddComponent(Type.GetType(itemClassName));

        item.ItemDef = itemDef;
        if (item.TriggerEffect(GameEventType.PlayerPressItem, new Hashtable()))
        {
            return true;
        }
        return false;
    }
}

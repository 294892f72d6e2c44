using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// On "GameCore": puts coins and items on the field where enemies fall. An enemy drops the coin item
/// its "dropCoins" attribute names (worth its "coins" when given) and the item its "dropItem" names.
/// </summary>
public class DropItemsManager : MonoBehaviour
{
	public const string COINS_CLASS = "Coins";

	/// <summary>
	/// A pickup object for the item: Coins when its "itemClass" is Coins, else a plain Item; with a
	/// BoxCollider for the tap.
	/// </summary>
	public GameObject LoadItem(Definition itemDef)
	{
		GameObject go = new GameObject("Drop_" + itemDef.Key);
		go.AddComponent<BoxCollider>();
		Item item = itemDef.GetAttributeValue("itemClass") == COINS_CLASS ? go.AddComponent<Coins>() : go.AddComponent<Item>();
		item.ItemDef = itemDef;
		item.MakeDrop();
		return go;
	}

	public void DropFrom(Character unit)
	{
		if (unit.unitDef == null)
			return;
		Vector3 position = unit.transform.position;
		string coinKey = unit.unitDef.GetAttributeValue("dropCoins");
		if (coinKey != null)
		{
			Definition coinDef = Manager.ItemConfig.GetDefinitionByInternalKey(coinKey);
			string value = unit.unitDef.GetAttributeValue("coins");
			if (value != null)
			{
				Definition worth = new Definition(coinDef.Key);
				worth.AttributeMap = (System.Collections.Hashtable)coinDef.AttributeMap.Clone();
				worth.AttributeMap["affectedValue"] = value;
				coinDef = worth;
			}
			LoadItem(coinDef).transform.position = position;
		}
		string itemKey = unit.unitDef.GetAttributeValue("dropItem");
		if (itemKey != null)
			LoadItem(Manager.ItemConfig.GetDefinitionByInternalKey(itemKey)).transform.position = position;
	}
}

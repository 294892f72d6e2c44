using UnityEngine;

/// <summary>
/// Coins dropped by a fallen enemy: a tap adds their "affectedValue" to the coins ItemManager
/// collects in this battle (credited to the profile when the stage is won), times the
/// "affectedValue" of each active LuckyPotion buff.
/// </summary>
public class Coins : Item
{
	protected override void PickUp(ItemManager itemManager)
	{
		if (itemManager == null)
			return;
		float value = AffectedValue;
		foreach (string key in itemManager.ActivitedBuffKeys)
		{
			Definition buff = Manager.ItemConfig.GetDefinitionByInternalKey(key);
			if (buff != null && ClassName(buff) == "LuckyPotion")
				value *= float.Parse(buff.GetAttributeValue("affectedValue"));
		}
		itemManager.CollectedCoin += (int)value;
	}

	/// <summary>The item's class as ItemManager names it: "itemClass", else the key's second part.</summary>
	private static string ClassName(Definition def)
	{
		string itemClass = def.GetAttributeValue("itemClass");
		if (itemClass != null)
			return itemClass;
		string[] parts = def.Key.Split('_');
		return parts.Length > 1 ? parts[1] : def.Key;
	}
}

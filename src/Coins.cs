using UnityEngine;

/// <summary>
/// Coins dropped by a fallen enemy: a tap adds their "affectedValue" to the coins ItemManager
/// collects in this battle (credited to the profile when the stage is won).
/// </summary>
public class Coins : Item
{
	protected override void PickUp(ItemManager itemManager)
	{
		if (itemManager != null)
			itemManager.CollectedCoin += (int)AffectedValue;
	}
}

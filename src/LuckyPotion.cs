using System.Collections;

/// <summary>
/// Before-game item: while it is among ItemManager's active buffs, coins picked up are worth
/// "affectedValue" times as much (Coins reads it).
/// </summary>
public class LuckyPotion : Item
{
	public override bool TriggerEffect(GameEventType eventType, Hashtable args)
	{
		return true;
	}
}

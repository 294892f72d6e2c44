using System.Collections;

/// <summary>Item: the player gains "affectedValue" MP (the generator keeps it within capacity).</summary>
public class MPPotion : Item
{
	public override bool TriggerEffect(GameEventType eventType, Hashtable args)
	{
		MPGenerator.PlayerMP += AffectedValue;
		return true;
	}
}

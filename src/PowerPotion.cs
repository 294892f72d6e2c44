using System.Collections;
using UnityEngine;

/// <summary>Before-game item: at the start the player's hero hits "affectedValue" times as hard.</summary>
public class PowerPotion : Item
{
	public override bool TriggerEffect(GameEventType eventType, Hashtable args)
	{
		Hero hero = GameObject.Find("GameCore").GetComponent<UnitManager>().SummonedHero;
		if (hero == null)
			return false;
		hero.Damage *= AffectedValue;
		return true;
	}
}

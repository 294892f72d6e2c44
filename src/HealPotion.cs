using System.Collections;
using UnityEngine;

/// <summary>Item: the player's hero gets back "affectedValue" life.</summary>
public class HealPotion : Item
{
	public override bool TriggerEffect(GameEventType eventType, Hashtable args)
	{
		Hero hero = GameObject.Find("GameCore").GetComponent<UnitManager>().SummonedHero;
		if (hero == null || hero.IsDead)
			return false;
		hero.Heal(AffectedValue);
		return true;
	}
}

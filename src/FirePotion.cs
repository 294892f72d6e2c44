using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>Item: every enemy unit on the field (not the portal) is hit for "affectedValue".</summary>
public class FirePotion : Item
{
	public override bool TriggerEffect(GameEventType eventType, Hashtable args)
	{
		UnitManager unitManager = GameObject.Find("GameCore").GetComponent<UnitManager>();
		foreach (Character foe in new List<Character>(unitManager.GetUnits(UnitOwner.Enemy)))
		{
			if (foe != null && !foe.isPortal && foe.gameObject.active)
				foe.TakeDamage(AffectedValue);
		}
		return true;
	}
}

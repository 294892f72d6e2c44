/*
 * Freezes each enemy unit except portals, keeps those units in a list and, after AffectedValue
 * seconds, thaws the listed units that still exist and empties the list.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>Item: the enemy units on the field stand still for "affectedValue" seconds.</summary>
public class FreezePotion : Item
{
	private List<Character> frozen = new List<Character>();

	public override bool TriggerEffect(GameEventType eventType, Hashtable args)
	{
		UnitManager unitManager = GameObject.Find("GameCore").GetComponent<UnitManager>();
		foreach (Character foe in unitManager.GetUnits(UnitOwner.Enemy))
		{
			if (foe != null && !foe.isPortal)
			{
				foe.TriggerFreezeUnit(true);
				frozen.Add(foe);
			}
		}
		Invoke("Unfreeze", AffectedValue);
		return true;
	}

	public void Unfreeze()
	{
		foreach (Character foe in frozen)
		{
			// Units destroyed in the meantime compare equal to null and are skipped.
			if (foe != null)
				foe.TriggerFreezeUnit(false);
		}
		frozen.Clear();
	}
}

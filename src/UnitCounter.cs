using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Keeps count of the battle: the live enemy units spawned, the units each side has killed and
/// whether each side's portal fell; the PVP award is worked out from those.
/// </summary>
public class UnitCounter
{
	public const int AWARD_PER_KILL = 1;
	public const int AWARD_PORTAL = 20;

	private List<GameObject> enemySpawnList = new List<GameObject>();
	private Dictionary<UnitOwner, int> killCount = new Dictionary<UnitOwner, int>();
	private Dictionary<UnitOwner, bool> portalDestroyed = new Dictionary<UnitOwner, bool>();

	public List<GameObject> EnemySpawnList
	{
		get { return enemySpawnList; }
	}

	/// <summary>A unit of <paramref name="victim"/>'s side fell, so the other side scores a kill.</summary>
	public void CountKill(UnitOwner victim, bool isPortal)
	{
		UnitOwner killer = victim == UnitOwner.Player ? UnitOwner.Enemy : UnitOwner.Player;
		if (isPortal)
			portalDestroyed[killer] = true;
		else
			killCount[killer] = GetKillCount(killer) + 1;
	}

	private int GetKillCount(UnitOwner owner)
	{
		int count;
		return killCount.TryGetValue(owner, out count) ? count : 0;
	}

	/// <summary>
	/// The side's PVP points: one per foe it killed, and 20 more when it destroyed the foe's portal.
	/// </summary>
	public int CalculatePVPAward(UnitOwner owner)
	{
		bool portal;
		portalDestroyed.TryGetValue(owner, out portal);
		return GetKillCount(owner) * AWARD_PER_KILL + (portal ? AWARD_PORTAL : 0);
	}
}

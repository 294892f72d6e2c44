/*
 * A serializable container for one sync snapshot: a force-sync flag, player and enemy unit tables,
 * elapsed time and the MP state, each a plain get/set property over a private field.
 */
using System;
using System.Collections;

[Serializable]
public class GameDataDTO
{
	bool forceSync;
	public bool ForceSync
	{
		get{ return forceSync; }
		set{ forceSync = value; }
	}

	Hashtable playerUnitInfo;
	public Hashtable PlayerUnitInfo
	{
		get{ return playerUnitInfo; }
		set{ playerUnitInfo = value; }
	}

	Hashtable enemyUnitInfo;
	public Hashtable EnemyUnitInfo
	{
		get{ return enemyUnitInfo; }
		set{ enemyUnitInfo = value; }
	}

	float timePassed;
	public float TimePassed
	{
		get{ return timePassed; }
		set{ timePassed = value; }
	}

	/// <summary>
	/// MPData is a struct, so reading this property yields a copy, and changes to it are lost
	/// unless it is assigned back.
	/// </summary>
	MPData mpData;
    public MPData MPData
	{
		get{ return mpData; }
		set{ mpData = value; }
	}
}

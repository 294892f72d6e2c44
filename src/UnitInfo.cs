/*
 * Two serializable value types carried in sync snapshots. UnitInfo holds one unit's life,
 * animation and event names, movement direction, and position as three floats. MPData holds the
 * current MP, its level, generation rate, required amount and capacity. Both expose plain get/set
 * properties over private fields and enforce no rules of their own.
 */
using UnityEngine;
using System;

/// <summary>
/// As a struct, a UnitInfo read from a property or unboxed from a collection is a copy, so edits
/// take effect only when it is written back.
/// </summary>
[Serializable]
public struct UnitInfo
{
	float life;
	public float Life
	{
		get{ return life; }
		set{ life = value; }
	}

	string currentAnimationaName;
	public string CurrentAnimationaName
	{
		get{ return currentAnimationaName; }
		set{ currentAnimationaName = value; }
	}

	string currentEventName;
	public string CurrentEventName
	{
		get{ return currentEventName; }
		set{ currentEventName = value; }
	}

	Character.Direction moveDirection;
	public Character.Direction MoveDirection
	{
		get{ return moveDirection; }
		set{ moveDirection = value; }
	}
    
	/// <summary>
	/// Position is split into three floats; rebuild it as new Vector3(PositionX, PositionY,
	/// PositionZ).
	/// </summary>
	float positionX;
	public float PositionX
	{
		get{ return positionX; }
		set{ positionX = value; }
	}

	float positionY;
	public float PositionY
	{
		get{ return positionY; }
		set{ positionY = value; }
	}

	float positionZ;
	public float PositionZ
	{
		get{ return positionZ; }
		set{ positionZ = value; }
	}
}

[Serializable]
public struct MPData
{
	/// <summary>
	/// CurrentMP is a float while the rate, requirement and capacity are doubles, so comparisons
	/// with them promote CurrentMP to double.
	/// </summary>
	float currentMP;
	int currentMPLevel;
    double genMPRate;
    double requireMP;
    double capacity;


    public int CurrentMPLevel
    {
        get { return currentMPLevel; }
        set { currentMPLevel = value; }
    }

    public float CurrentMP
    {
        get { return currentMP; }
        set { currentMP = value; }
    }

    public double GenMPRate
    {
        get { return genMPRate; }
        set { genMPRate = value; }
    }

    public double RequireMP
    {
        get { return requireMP; }
        set { requireMP = value; }
    }

    public double Capacity
    {
        get { return capacity; }
        set { capacity = value; }
    }
}

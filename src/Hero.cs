using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A side's hero: it fights like any unit but walks only while its controller holds a direction,
/// kept inside the map, and carries the selected skills.
/// </summary>
public class Hero : Character
{
	private string heroKey;
	private List<Definition> spDef = new List<Definition>();
	private Direction moveDirection = Direction.None;
	private EnvManager envManager;

	public string HeroKey { get { return heroKey; } set { heroKey = value; } }
	public List<Definition> SpDef { get { return spDef; } }
	public Direction MoveDirection { get { return moveDirection; } set { moveDirection = value; } }

	public void Start()
	{
		if (unitManager != null)
			envManager = unitManager.GetComponent<EnvManager>();
	}

	/// <summary>The fallen hero stands again at full life, back on its side.</summary>
	public void Revive()
	{
		dead = false;
		hp = maxHp;
		unitManager.GetUnits(owner).Add(this);
	}

	public override void Update()
	{
		if (dead || frozen || unitManager == null || unitManager.FollowsHost)
			return;
		Fight();
		Walk();
	}

	protected override void Walk()
	{
		if (moveDirection == Direction.None)
			return;
		Vector3 p = transform.position;
		p.x += (moveDirection == Direction.Right ? 1f : -1f) * moveSpeed * Time.deltaTime;
		transform.position = p;
		if (envManager != null && envManager.IsFinishLoad)
			envManager.BoundInMap(gameObject, 1f);
	}
}

using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A unit on the battle field (soldier, hero or portal). It walks toward the other side, stops at the
/// first foe in range, hits it for its damage less the foe's defence (a healer mends its allies
/// instead), and falls at 0 HP.
/// </summary>
public class Character : MonoBehaviour
{
	public enum Direction
	{
		None,
		Left,
		Right
	}

	public delegate void DeadHandler(object sender);
	/// <summary>Told when this unit falls.</summary>
	public DeadHandler deadHandler;

	public UnitOwner owner;
	public Definition unitDef;
	public bool isPortal;
	// PVP: the key of a summoned unit in the match state (UnitManager).
	public string syncKey;

	protected float hp;
	protected float maxHp;
	protected float damage;
	protected float heal;
	protected float range = 1f;
	protected float attackInterval = 1f;
	protected float defense;
	protected float moveSpeed;
	protected bool frozen;
	protected bool dead;
	protected float attackTimer;
	protected UnitManager unitManager;

	public float Hp { get { return hp; } }
	public float MaxHp { get { return maxHp; } }
	public float Damage { get { return damage; } set { damage = value; } }
	public bool IsDead { get { return dead; } }
	public float Defense { get { return defense; } set { defense = value; } }
	public float MoveSpeed { get { return moveSpeed; } set { moveSpeed = value; } }

	/// <summary>
	/// Reads the unit's numbers: a level row overrides the unit's own attributes.
	/// </summary>
	public virtual void Setup(UnitManager manager, Definition def, ObjectLevelDefinition levelDef, UnitOwner unitOwner)
	{
		unitManager = manager;
		unitDef = def;
		owner = unitOwner;
		maxHp = ReadValue(def, levelDef, "maxLife", 1f);
		hp = maxHp;
		damage = ReadValue(def, levelDef, "attackDamage", ReadValue(def, levelDef, "rangeAtkDamage", 0f));
		heal = ReadValue(def, levelDef, "rangeHeal", 0f);
		range = ReadValue(def, levelDef, "range", 1f);
		moveSpeed = ReadValue(def, levelDef, "speed", 0f);
		defense = ReadValue(def, levelDef, "defense", 0f);
		attackInterval = ReadValue(def, levelDef, "attackInterval", 1f);
	}

	protected static float ReadValue(Definition def, ObjectLevelDefinition levelDef, string key, float defaultValue)
	{
		if (levelDef != null && levelDef.HasAttribute(key))
			return float.Parse(levelDef.GetAttributeValue(key));
		if (def != null && def.GetAttributeValue(key) != null)
			return float.Parse(def.GetAttributeValue(key));
		return defaultValue;
	}

	public void TriggerFreezeUnit(bool freeze)
	{
		frozen = freeze;
	}

	/// <summary>
	/// +1 for the player's side (walks right), -1 for the enemy's side.
	/// </summary>
	public float Forward { get { return owner == UnitOwner.Player ? 1f : -1f; } }

	public virtual void Update()
	{
		if (dead || frozen || unitManager == null || unitManager.FollowsHost)
			return;
		if (!Fight())
		{
			attackTimer = 0f;
			Walk();
		}
	}

	/// <summary>
	/// While a foe is in range, acts on it at each attack beat; false when none is in range.
	/// </summary>
	protected bool Fight()
	{
		Character foe = unitManager.FirstFoeInRange(this, range);
		if (foe == null)
			return false;
		attackTimer -= Time.deltaTime;
		if (attackTimer <= 0f)
		{
			attackTimer = attackInterval;
			Act(foe);
		}
		return true;
	}

	/// <summary>
	/// A healer mends the most hurt ally in its range; any other unit hits the foe.
	/// </summary>
	protected void Act(Character foe)
	{
		if (heal > 0f)
		{
			Character ally = unitManager.MostHurtAllyInRange(this, range);
			if (ally != null)
				ally.Heal(heal);
		}
		else
		{
			foe.TakeDamage(damage);
		}
	}

	protected virtual void Walk()
	{
		if (moveSpeed == 0f)
			return;
		Vector3 p = transform.position;
		p.x += Forward * moveSpeed * Time.deltaTime;
		transform.position = p;
	}

	/// <summary>
	/// The hit is the attacker's damage less this unit's defence, never below 0.
	/// </summary>
	public void TakeDamage(float attack)
	{
		if (dead || (unitManager != null && unitManager.FollowsHost))
			return;
		hp -= Mathf.Max(0f, attack - defense);
		if (hp <= 0f)
		{
			hp = 0f;
			Die();
		}
	}

	/// <summary>
	/// PVP client: the unit where the host has it, with the host's life; with none left it falls
	/// here too.
	/// </summary>
	public void Sync(Vector3 position, float life)
	{
		transform.position = position;
		hp = life;
		if (hp <= 0f && !dead)
			Die();
	}

	public void Heal(float amount)
	{
		if (!dead)
			hp = Mathf.Min(maxHp, hp + amount);
	}

	protected virtual void Die()
	{
		dead = true;
		if (deadHandler != null)
			deadHandler(this);
		if (unitManager != null)
			unitManager.UnitDead(this);
		// A hero stays where it fell, so that it can be revived.
		if (!(this is Hero))
			Destroy(transform.parent.gameObject);
	}
}

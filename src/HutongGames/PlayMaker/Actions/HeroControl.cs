using UnityEngine;
using System.Collections.Generic;

namespace HutongGames.PlayMaker.Actions
{
	/// <summary>
	/// The battle's hero control (entered with the match): links the hero's left/right buttons and
	/// skill buttons, moves the hero while a direction is held, casts the selected skills and counts
	/// their cooldowns.
	/// </summary>
	[ActionCategory("Game Logic - Battle")]
	public class HeroControl : FsmStateAction
	{
		public const float DEFAULT_SKILL_RANGE = 6f;

		private UnitManager unitManager;
		private Hero hero;
		private UserProfile profile;
		private Character.Direction heroMoveDirection = Character.Direction.None;
		private List<float> spCoolDownTimer = new List<float>();

		public Character.Direction HeroMoveDirection
		{
			get { return heroMoveDirection; }
			set { heroMoveDirection = value; }
		}

		public List<float> SpCoolDownTimer
		{
			get { return spCoolDownTimer; }
			set { spCoolDownTimer = value; }
		}

		public override void OnEnter()
		{
			unitManager = GameObject.Find("GameCore").GetComponent<UnitManager>();
			profile = Manager.UserProfileManager.GetSelectedProfile();
			hero = unitManager.SummonedHero;

			spCoolDownTimer = new List<float>();
			for (int i = 0; i < hero.SpDef.Count; i++)
				spCoolDownTimer.Add(0f);

			List<SkillButton> skillButtons = new List<SkillButton>();
			foreach (Object found in Object.FindObjectsOfType(typeof(SkillButton)))
				skillButtons.Add((SkillButton)found);
			skillButtons.Sort();
			for (int i = 0; i < skillButtons.Count; i++)
			{
				SkillButton button = skillButtons[i];
				if (i < hero.SpDef.Count)
				{
					button.heroControl = this;
					button.UnLockButton();
					button.SetupButton(hero.SpDef[i], i);
					button.DisableButton(false);
					button.FilledButton.TriggerButton(false);
					button.FilledButton.AllowPress = true;
				}
				else
				{
					button.LockButton();
				}
			}

			foreach (Object found in Object.FindObjectsOfType(typeof(HeroControlButton)))
				((HeroControlButton)found).HeroController = this;
		}

		public override void OnUpdate()
		{
			for (int i = 0; i < spCoolDownTimer.Count; i++)
			{
				if (spCoolDownTimer[i] > 0)
					spCoolDownTimer[i] = Mathf.Max(0f, spCoolDownTimer[i] - Time.deltaTime);
			}
		}

		/// <summary>The hero walks the held direction (None stops it); the PVP client's walks on the host.</summary>
		public void Move()
		{
			if (hero != null)
			{
				hero.MoveDirection = heroMoveDirection;
				unitManager.SendHeroMove(heroMoveDirection);
			}
		}

		/// <summary>
		/// Casts skill <paramref name="spIndex"/>: every foe within its "range" ahead of the hero takes
		/// the skill's damage, and its "attackCoolDown" starts. Refused while cooling down or when the
		/// hero is gone.
		/// </summary>
		public bool PressedSkillButton(int spIndex)
		{
			if (hero == null || hero.IsDead || spIndex < 0 || spIndex >= hero.SpDef.Count || spCoolDownTimer[spIndex] > 0)
				return false;

			Definition spDef = hero.SpDef[spIndex];
			float damage = SkillDamage(spDef);
			string rangeValue = spDef.GetAttributeValue("range");
			float range = rangeValue == null ? DEFAULT_SKILL_RANGE : float.Parse(rangeValue);
			float x = hero.transform.position.x;
			foreach (Character foe in unitManager.FoesBetween(hero.owner, x, x + hero.Forward * range))
				foe.TakeDamage(damage);

			string coolDown = spDef.GetAttributeValue("attackCoolDown");
			spCoolDownTimer[spIndex] = coolDown == null ? 1f : float.Parse(coolDown);
			return true;
		}

		/// <summary>
		/// Part i hits KEY_ATTACK_HIT_COUNT[i] times for the skill level's KEY_ATTACK_DAMAGE[i].
		/// </summary>
		private float SkillDamage(Definition spDef)
		{
			SpecialAttackConfiguration spConfig = Manager.SpConfig;
			ObjectLevelDefinition level;
			profile.SPLevel.TryGetValue(spDef.Key, out level);
			float total = 0f;
			for (int i = 0; i < spConfig.KEY_ATTACK_DAMAGE.Length; i++)
			{
				string damage = level != null && level.HasAttribute(spConfig.KEY_ATTACK_DAMAGE[i])
					? level.GetAttributeValue(spConfig.KEY_ATTACK_DAMAGE[i])
					: spDef.GetAttributeValue(spConfig.KEY_ATTACK_DAMAGE[i]);
				string hits = spDef.GetAttributeValue(spConfig.KEY_ATTACK_HIT_COUNT[i]);
				if (damage != null)
					total += float.Parse(damage) * (hits == null ? 1f : float.Parse(hits));
			}
			return total;
		}
	}
}

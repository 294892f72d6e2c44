using UnityEngine;
using System.Collections.Generic;

namespace HutongGames.PlayMaker.Actions
{
	/// <summary>
	/// The battle's summoning (entered with the match): starts the battle clock and the MP
	/// generation, sets up the summon buttons from the profile's summon list and the MP button, and
	/// summons a unit when the MP and its cooldown allow.
	/// </summary>
	[ActionCategory("Game Logic - Battle")]
	public class SummonControl : FsmStateAction
	{
		private const string LOCKED_SLOT = "Lock";

		private UnitManager unitManager;
		private UserProfile profile;
		private List<SummonButton> summonButtons = new List<SummonButton>();
		private Dictionary<int, float> coolDownTimer = new Dictionary<int, float>();

		public override void OnEnter()
		{
			GameObject gameCore = GameObject.Find("GameCore");
			unitManager = gameCore.GetComponent<UnitManager>();
			profile = Manager.UserProfileManager.GetSelectedProfile();

			GameObject.Find("Timer").GetComponent<GameTimer>().StartTimer();
			gameCore.GetComponent<MPGenerator>().TriggerTimer = true;
			// A PVP battle (a fake one too) takes its energy as it starts.
			if (profile.GameMode != GamePlayMode.PVE)
				Manager.UserProfileManager.DeductPvpPoint();

			GameObject popCorn = GameObject.Find("PopCorn");
			if (popCorn != null)
				popCorn.GetComponent<MPButton>().AllowPass = true;

			summonButtons.Clear();
			foreach (Object found in Object.FindObjectsOfType(typeof(SummonButton)))
				summonButtons.Add((SummonButton)found);
			foreach (SummonButton button in summonButtons)
			{
				string key = button.summonIndex >= 0 && button.summonIndex < profile.SelectedSummonArmy.Count
					? profile.SelectedSummonArmy[button.summonIndex] : LOCKED_SLOT;
				Definition unitDef = key == LOCKED_SLOT ? null : Manager.ArmyUnitConfig.GetDefinitionByInternalKey(key);
				if (unitDef == null)
				{
					button.LockButton();
					continue;
				}
				button.summonControl = this;
				button.SetupButton(unitDef);
				button.FilledButton.AllowPress = false;
				AutoHeroSummonButton autoButton = button as AutoHeroSummonButton;
				if (autoButton != null)
				{
					autoButton.CoolDownTimerLimit = float.Parse(unitDef.GetAttributeValue("coolDownTime"));
					if (autoButton.TweenBGColor == null)
						autoButton.TweenBGColor = autoButton.GetComponentInChildren<TweenColor>();
				}
			}
		}

		public override void OnUpdate()
		{
			foreach (int index in new List<int>(coolDownTimer.Keys))
				coolDownTimer[index] = Mathf.Max(0f, coolDownTimer[index] - Time.deltaTime);
		}

		private float GetCoolDown(int coolDownTimerIndex)
		{
			float timer;
			return coolDownTimer.TryGetValue(coolDownTimerIndex, out timer) ? timer : 0f;
		}

		/// <summary>
		/// Summons the unit of the profile's summon slot <paramref name="summonIndex"/> in front of the
		/// home portal when the player has its "requireMP" and its cooldown timer is out: the MP is
		/// taken and the "coolDownTime" starts on the timer and on the buttons sharing it (an auto
		/// hero's once it falls). Null when refused.
		/// </summary>
		public GameObject PressedSummonButton(int summonIndex, int coolDownTimerIndex)
		{
			if (summonIndex < 0 || summonIndex >= profile.SelectedSummonArmy.Count || GetCoolDown(coolDownTimerIndex) > 0)
				return null;
			Definition unitDef = Manager.ArmyUnitConfig.GetDefinitionByInternalKey(profile.SelectedSummonArmy[summonIndex]);
			if (unitDef == null)
				return null;
			float requireMP = float.Parse(unitDef.GetAttributeValue("requireMP"));
			if (MPGenerator.PlayerMP < requireMP)
				return null;

			MPGenerator.PlayerMP -= requireMP;
			float coolDownTime = float.Parse(unitDef.GetAttributeValue("coolDownTime"));
			GameObject unit = unitManager.UnitSpawn("Summon_" + unitDef.Key, unitDef,
				unitManager.GetNextSpawnPosition(unitDef, UnitOwner.Player), UnitOwner.Player);

			SummonButton pressed = FindButton(summonIndex);
			AutoHeroSummonButton autoButton = pressed as AutoHeroSummonButton;
			if (autoButton != null)
			{
				// An auto hero's slot waits while the hero fights; its cooldown starts when it falls.
				coolDownTimer[coolDownTimerIndex] = float.PositiveInfinity;
				Character character = unit.GetComponent<Character>();
				character.deadHandler += autoButton.CoolDownButton;
				character.deadHandler += delegate(object sender) { coolDownTimer[coolDownTimerIndex] = coolDownTime; };
				return unit;
			}

			coolDownTimer[coolDownTimerIndex] = coolDownTime;
			foreach (SummonButton button in summonButtons)
			{
				if (button != null && button.coolDownTimerIndex == coolDownTimerIndex && button.summonIndex >= 0
					&& !(button is AutoHeroSummonButton))
				{
					button.FilledButton.FillDuration = coolDownTime;
					button.FilledButton.TriggerButton(true);
				}
			}
			return unit;
		}

		private SummonButton FindButton(int summonIndex)
		{
			foreach (SummonButton button in summonButtons)
			{
				if (button != null && button.summonIndex == summonIndex)
					return button;
			}
			return null;
		}
	}
}

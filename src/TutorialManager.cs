using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The tutorial battle's manager, as the tutorial's PlayMaker actions use it: it sits beside the
/// TutorialObjectCollector on the tutorial FSM's owner and keeps the section and page shown
/// (tutorialSection, tutorialID) and the enemy the tutorial set up. It shows the arrow and the
/// pointing hand, and readies the demo skill and the demo summon that TutorialSetup locked.
/// </summary>
public class TutorialManager : MonoBehaviour
{
	/// <summary>The unit the demo summon button calls.</summary>
	public const string TUTORIAL_SUMMON_KEY = "Trump";
	/// <summary>
	/// The summon slot the demo button summons from (the first after the two auto-hero slots), and
	/// the cooldown timer it uses.
	/// </summary>
	public const int TUTORIAL_SUMMON_INDEX = 2;
	public const int TUTORIAL_SUMMON_TIMER = 2;

	public int tutorialSection;
	public int tutorialID;
	public Character enemy;

	[SerializeField]
	private GameObject arrow;
	[SerializeField]
	private UISprite pointer;

	private TutorialObjectCollector collector;
	private string originalSummonKey;

	void Awake()
	{
		collector = GetComponent<TutorialObjectCollector>();
	}

	/// <summary>Shows or hides the arrow.</summary>
	public void setArrowPoint(bool show)
	{
		arrow.active = show;
	}

	/// <summary>
	/// Moves the pointing hand onto the scene point <paramref name="pointName"/>, written
	/// "Root:Point" (the point object under that root, e.g. "UI:Skill1"), shows it and runs its
	/// animation.
	/// </summary>
	public void showPointer(string pointName)
	{
		GameObject point = GameObject.Find(pointName.Replace(':', '/'));
		pointer.transform.position = point.transform.position;
		pointer.gameObject.active = true;
		UISpriteAnimationAdvanced animation = pointer.GetComponent<UISpriteAnimationAdvanced>();
		if (animation != null) animation.enabled = true;
	}

	/// <summary>
	/// The first skill button comes back for the demo skill (the hero's first skill), ready at
	/// once: no cooldown left and no fill.
	/// </summary>
	public void setupSkill()
	{
		SkillButton skillButton = collector.skillButton;
		Hero hero = collector.unitManager.SummonedHero;
		skillButton.UnLockButton();
		skillButton.SetupButton(hero.SpDef[0], 0);
		skillButton.DisableButton(false);
		if (skillButton.heroControl != null) skillButton.heroControl.SpCoolDownTimer[0] = 0;
		skillButton.FilledButton.FillDuration = 0;
		skillButton.FilledButton.TriggerButton(false);
		skillButton.FilledButton.AllowPress = true;
	}

	/// <summary>
	/// The first summon button comes back (TutorialSetup turned it off with no unit) with the
	/// tutorial's ally, which takes the first summon slot of the profile for this battle (given
	/// back in OnDisable), on its own cooldown timer.
	/// </summary>
	public void setupSummon()
	{
		List<string> army = Manager.UserProfileManager.GetSelectedProfile().SelectedSummonArmy;
		if (originalSummonKey == null) originalSummonKey = army[TUTORIAL_SUMMON_INDEX];
		army[TUTORIAL_SUMMON_INDEX] = TUTORIAL_SUMMON_KEY;

		SummonButton summonButton = collector.summonButton;
		summonButton.summonIndex = TUTORIAL_SUMMON_INDEX;
		summonButton.coolDownTimerIndex = TUTORIAL_SUMMON_TIMER;
		summonButton.enabled = true;
		summonButton.collider.enabled = true;
		summonButton.SetupButton(Manager.ArmyUnitConfig.GetDefinitionByInternalKey(TUTORIAL_SUMMON_KEY));
		summonButton.DisableButton(false);
	}

	void OnDisable()
	{
		if (originalSummonKey != null) {
			Manager.UserProfileManager.GetSelectedProfile().SelectedSummonArmy[TUTORIAL_SUMMON_INDEX] = originalSummonKey;
			originalSummonKey = null;
		}
	}
}

/*
 * Runs a scripted tutorial level. Start prepares the scene: it builds a name-to-transform lookup,
 * routes the summon and skill lock buttons to delegates, sets fixed MP generator values, swaps a
 * demo skill into the selected profile and raises both portals' defense. Then it opens section 0.
 * Each LoadTutorialSection freezes the units and shows a popup. Confirm answers go to
 * HandlePopupNext, keyed by the popup's tutorialID. Close answers go to HandlePopupClose, keyed by
 * tutSection, which unfreezes units and sets the tutorialChecking state. Update polls that state
 * every frame, and when its condition holds it changes state and usually loads the next section.
 * OnDisable puts the profile's skill choice and level back.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TutorialManagerOld : MonoBehaviour {
	[SerializeField]
	private GameObject gameCore;
	[SerializeField]
	private GameObject[] tutorialObjects;
	[SerializeField]
	private UISprite pointer;
	[SerializeField]
	private GameObject arrow;

	[SerializeField]
	private ButtonTransponder summonLock;
	[SerializeField]
	private ButtonTransponder skillLock;
	[SerializeField]
	private GameObject itemLock;

	[SerializeField]
	private HeroControlButton[] controlButton;
	[SerializeField]
	private SummonButton summonButton;
	[SerializeField]
	private SkillButton skillButton;
	[SerializeField]
	private TutorialManager tutorialManager;
	[SerializeField]
	private SlotItemButton itemButton;

	/// <summary>
	/// Built in Start from the tutorialObjects names; section 7 looks up "MPButtonPoint" here.
	/// </summary>
	private Dictionary<string, Transform> tutorialPointsObject;
	private LevelManager levelManager;
	private UnitManager unitManager;
	private DropItemsManager dropItemsManager;
	private MPGenerator mpGenerator;
	private UserProfile currentProfile;
	
	private UISpriteAnimationAdvanced pointerAni;
	private TweenPosition pointerTweener;
	
	/// <summary>
	/// These two values are saved in Start, before the profile is overwritten, so
	/// ResetTutorialSkill can restore them.
	/// </summary>
	private string originalSB1Key;
	private int originalSP3Level;
	private string demoSPKey;
	
	private Hero hero;
	private Character homePortal;
	private Character enemyPortal;
	private Character enemy;
	private Character enemy2;
	private Character creature;
	private Item dropItem;
	private Coins dropCoins;
	/// <summary>
	/// The hero's Hp when HeroHP checking begins; any later drop below it moves on to section 2.
	/// </summary>
	private float hpForChecking;
	/// <summary>
	/// Holds the enemy's world position while it lives. When the enemy is gone, it places the
	/// dropped coins or item, and is then overwritten with that drop's screen point for the arrow.
	/// </summary>
	private Vector3 lastEnemyPoint;
	
	private TweenPosition cameraTweener;
	private CameraMove cameraMove;
	
	/// <summary>
	/// The current section, set only by LoadTutorialSection. It picks the HandlePopupClose branch
	/// and gates the summon and skill delegates.
	/// </summary>
	private int tutSection;
	private TutorialChecking tutorialChecking;
	
	/// <summary>
	/// True from a successful ShowPopup until HandlePopupClose. A creature or enemy that reaches
	/// the hero while it is true is frozen.
	/// </summary>
	private bool popupShowing;
	private TutorialPopup currentPopup;
	
	public Dictionary<string, Transform> TutorialPointsObject {
		get { return tutorialPointsObject; }
		set { tutorialPointsObject = value; }
	}
	
	void Start() {
		currentProfile = Manager.UserProfileManager.GetSelectedProfile();
		
		tutorialPointsObject = new Dictionary<string, Transform>();
		// Dictionary.Add throws if two tutorial objects share a name.
		foreach (GameObject obj in tutorialObjects) {
			tutorialPointsObject.Add(obj.name, obj.transform);
		}
		
		summonLock.mode = ButtonTransponder.ButtonMode.byDelegate;
		summonLock.msgReceiver = gameObject;
		summonLock.onClickButton = PressedSummonButton;
		
		skillLock.mode = ButtonTransponder.ButtonMode.byDelegate;
		skillLock.msgReceiver = gameObject;
		skillLock.onClickButton = PressedSkillButton;
		
		levelManager = gameCore.GetComponent<LevelManager>();
		unitManager = gameCore.GetComponent<UnitManager>();
		dropItemsManager = gameCore.GetComponent<DropItemsManager>();
		mpGenerator = gameCore.GetComponent<MPGenerator>();
		
		MPGenerator.PlayerMP = 0;
		mpGenerator.GenMPRate = 1;
		mpGenerator.RequireMP = 30;
		mpGenerator.CurrentMPLevel = 0;
		mpGenerator.Capacity = 15;
		
		pointerAni = pointer.GetComponent<UISpriteAnimationAdvanced>();
		pointerAni.gameObject.active = false;
		arrow.active = false;
		
		hero = unitManager.SummonedHero;
		if (hero.HeroKey == "Hero1") {
			demoSPKey = "HEROSP03";
		} else if (hero.HeroKey == "Hero2") {
			demoSPKey = "HEROSP07";
		} else if (hero.HeroKey == "Hero3") {
			demoSPKey = "HEROSP11";
		}
		
		// The selected slot and the level are read before the lines below replace them.
		originalSB1Key = currentProfile.SelectedSP[0];
		originalSP3Level = int.Parse(currentProfile.SPLevel[demoSPKey].LevelNum);
		currentProfile.SelectedSP[0] = demoSPKey;
		
		ObjectLevelDefinition specificLevel = Manager.SpConfig.GetSpecificLevel(demoSPKey, 1);
		// Remove then Add swaps in the level-1 definition; Add alone would throw when the key
		// already exists.
		currentProfile.SPLevel.Remove(demoSPKey);
		currentProfile.SPLevel.Add(demoSPKey, specificLevel);
		// load new level def for demo, release in OnDisable()
		hero.SpDef[0] = Manager.SpConfig.GetDefinitionByInternalKey(demoSPKey);
		
		homePortal = unitManager.HomePortal;
		homePortal.Defense = 1000;
		enemyPortal = unitManager.EnemyPortal;
		enemyPortal.Defense = 1000;
		
		cameraTweener = Camera.mainCamera.GetComponent<TweenPosition>();
		cameraMove = Camera.mainCamera.GetComponent<CameraMove>();
		
		// Called last, so the popup and section 0 state find the hero, pointer and managers
		// already set.
		LoadTutorialSection(0);
	}
	
	void LoadTutorialSection(int section) {
		tutSection = section;
		
		// Every unit that exists is frozen while a popup is up. The creature is left moving for
		// section 4, which PressedSummonButton loads right after summoning it.
		if (hero != null) hero.TriggerFreezeUnit(true);
		if (enemy != null) enemy.TriggerFreezeUnit(true);
		if (enemy2 != null) enemy2.TriggerFreezeUnit(true);
		if (creature != null && tutSection != 4) creature.TriggerFreezeUnit(true);
		
		Hashtable attribute = new Hashtable();
		attribute.Add("tutorialType", ((int)TutorialPopup.TutorialType.Story).ToString());
		attribute.Add("Section", tutSection.ToString());
		
		Definition def = new Definition(((int)PopupType.TutorialPopup).ToString());
		def.AttributeMap = attribute;
		// TutorialResponse receives the answer; popupShowing is set only when a popup was actually
		// returned.
		currentPopup = (TutorialPopup)Manager.PopupManager.ShowPopup(TutorialResponse, def);
		if (currentPopup != null) {
			popupShowing = true;
		}
		
		// SetupIcon lasts one frame: Update resets it to None on its next pass.
		if (tutSection == 0) {
			tutorialChecking = TutorialChecking.SetupIcon;
		}
		else if (tutSection == 1) {
			pointerAni.gameObject.active = false;
			pointerAni.enabled = false;
		}
		else if (tutSection == 3) {
		}
	}
	
	void Update() {		
		// Each case waits on one condition. For example, HeroMove waits for the hero's local x to
		// pass 5 and then wakes the hidden goblin. EnemyCome waits for their gap to fall under 3,
		// then moves to EnemyKill and section 1.
		switch (tutorialChecking) {
		case TutorialChecking.None:
			break;
		case TutorialChecking.SetupIcon:
			tutorialChecking = TutorialChecking.None;
			break;
		case TutorialChecking.HeroMove:
			if (hero.transform.localPosition.x > 5) {
				tutorialChecking = TutorialChecking.EnemyCome;
				enemy.gameObject.active = true;
			}
			break;
		case TutorialChecking.EnemyCome:
			if (enemy.transform.localPosition.x - hero.transform.localPosition.x < 3) {
				tutorialChecking = TutorialChecking.EnemyKill;
				LoadTutorialSection(1);
			}
			break;
		case TutorialChecking.EnemyKill:
			// Unity objects compare equal to null once destroyed, so this catches the enemy's
			// death.
			if (enemy == null) {
				// What happens on the kill depends on the section. In section 1 a second enemy
				// spawns and HeroHP starts. In section 2 coins drop and section 3 opens. In
				// section 4 an MP potion drops and section 5 opens.
				if (tutSection == 1) {
					hpForChecking = hero.Hp;
					tutorialChecking = TutorialChecking.HeroHP;
					Definition hilgaveDef = Manager.ArmyUnitConfig.GetDefinitionByInternalKey("T02_Hilgave");
					enemy = unitManager.UnitSpawn("Tutorial_Hilgave_01", hilgaveDef, 
						new Vector3(hero.transform.position.x + 7, 0.08f, 0.08f), UnitOwner.Enemy).GetComponent<Character>();
					
					enemy.MoveSpeed = 10;
					enemy.Defense = 100000;
				}
				else if (tutSection == 2) {
					Definition coinDef = Manager.ItemConfig.GetDefinitionByInternalKey("TCoins");
					coinDef.AttributeMap["affectedValue"] = "1";
					dropCoins = dropItemsManager.LoadItem(coinDef).GetComponent<Coins>();
					dropCoins.SetAppearTime(1000);
					dropCoins.gameObject.transform.position = lastEnemyPoint;
					
					// The world point becomes a screen point, then is shifted so the screen centre
					// is the origin. On a 1024x768 screen, point (700,500) puts the arrow at
					// (188,116); Screen.width / 2 is integer division.
					lastEnemyPoint = Camera.mainCamera.WorldToScreenPoint(dropCoins.transform.position);
					arrow.transform.localPosition = new Vector3(
						lastEnemyPoint.x - Screen.width / 2,
						lastEnemyPoint.y - Screen.height / 2,
						-4f);
					
					arrow.active = true;
					
					tutorialChecking = TutorialChecking.None;
					
					LoadTutorialSection(3);
				}
				else if (tutSection == 4) {
					Definition itemDef = Manager.ItemConfig.GetDefinitionByInternalKey("CI07_MPPotion");
					dropItem = dropItemsManager.LoadItem(itemDef).GetComponent<Item>();
					// The collider stays off until the section 5 popup closes, where
					// HandlePopupClose turns it back on.
					dropItem.GetComponent<BoxCollider>().enabled = false;
					dropItem.SetAppearTime(1000);
					dropItem.gameObject.transform.position = lastEnemyPoint;	
					
					lastEnemyPoint = Camera.mainCamera.WorldToScreenPoint(dropItem.transform.position);
					arrow.transform.localPosition = new Vector3(
						lastEnemyPoint.x - Screen.width / 2,
						lastEnemyPoint.y - Screen.height / 2,
						-4f);
					
					arrow.active = true;
					
					tutorialChecking = TutorialChecking.PickItem;
					LoadTutorialSection(5);
				}
			}
			else {
				lastEnemyPoint = enemy.transform.position;
			}
			break;

		case TutorialChecking.HeroHP:
			if (hero.Hp < hpForChecking) {
				tutorialChecking = TutorialChecking.None;
				hero.Defense = 1000;
				LoadTutorialSection(2);
			}
			break;
		case TutorialChecking.Sumomn:
			if (creature != null) {
				// The creature is frozen only if a popup is up when it comes within 2 units behind
				// the hero.
				if (hero.transform.localPosition.x - creature.transform.localPosition.x < 2) {
					tutorialChecking = TutorialChecking.None;
					creature.TriggerFreezeUnit(popupShowing);
				}
			}
			break;
		case TutorialChecking.PickItem:
			if (dropItem == null) {
				itemLock.active = false;
				tutorialChecking = TutorialChecking.None;
				currentProfile.InGameItemQty["CI07_MPPotion"]++;
				// TutorialSetup locked the item slots: the potion's slot comes back, showing it.
				itemButton.gameObject.active = true;
				itemButton.SetupButton(Manager.ItemConfig.GetDefinitionByInternalKey("CI07_MPPotion"));
				LoadTutorialSection(6);
			}
			break;
		case TutorialChecking.UseItem:
			// Section 6 close sets GenMPRate to 0 and Capacity to 30, so MP can reach exactly 30
			// only through the potion. The rate is then restored and MP filled to Capacity.
			if (MPGenerator.PlayerMP == 30) {
				mpGenerator.GenMPRate = 1;
				MPGenerator.PlayerMP = (float)mpGenerator.Capacity;
				
				pointerAni.gameObject.active = false;
				tutorialChecking = TutorialChecking.None;
				LoadTutorialSection(7);
			}
			break;
		case TutorialChecking.CheckMPLvUp:
			// Any drop below Capacity ends this check and opens section 8.
			if (MPGenerator.PlayerMP < mpGenerator.Capacity) {
				pointerAni.gameObject.active = false;
				tutorialChecking = TutorialChecking.None;
				LoadTutorialSection(8);
			}
			break;
		case TutorialChecking.EnemyComeAgain:
			if (enemy != null) {
				if (enemy.transform.localPosition.x - hero.transform.localPosition.x < 5) {
					tutorialChecking = TutorialChecking.None;
					enemy.TriggerFreezeUnit(popupShowing);
					if (enemy2 != null) {
						enemy2.TriggerFreezeUnit(true);
					}
				}
			}
			break;
		case TutorialChecking.DestroyPortal:
			// The enemy portal compares null once destroyed, which opens section 9.
			if (enemyPortal == null) {
				tutorialChecking = TutorialChecking.None;
				LoadTutorialSection(9);
			}
			break;
		}
	}
	
	void OnDisable() {
		ResetTutorialSkill();
	}
	
	/// <summary>
	/// Restores the level and selected slot saved in Start; hero.SpDef[0] is not touched here.
	/// </summary>
	void ResetTutorialSkill() {
		ObjectLevelDefinition specificLevel = Manager.SpConfig.GetSpecificLevel(demoSPKey, originalSP3Level);
		currentProfile.SPLevel.Remove(demoSPKey);
		currentProfile.SPLevel.Add(demoSPKey, specificLevel);
		currentProfile.SelectedSP[0] = originalSB1Key;
	}
	
	void TutorialResponse(PopupResponse response) {
		switch(response) {
		case PopupResponse.Confirm:
			HandlePopupNext();
			break;
		case PopupResponse.Close:
			HandlePopupClose();
			break;
		case PopupResponse.Cancel:
			break;
		}
	}
	
	void HandlePopupNext() {
		// Keyed by the popup's own tutorialID, not by tutSection, so several confirms inside one
		// section can each do their own step.
		switch (currentPopup.tutorialID) {
		case 8:
			if (skillButton.heroControl != null) {
				List<float> timer = skillButton.heroControl.SpCoolDownTimer;
				// The cooldown list is edited and then written back through the property, and
				// FillDuration is zeroed along with it.
				timer[0] = 0;
				skillButton.heroControl.SpCoolDownTimer = timer;
				skillButton.FilledButton.FillDuration = 0;
			}
			
			if (enemy != null) {
				enemy.MoveSpeed = 1;
			}
			skillLock.GetComponent<UISprite>().enabled = false;
			break;
		case 10:
			arrow.active = false;
			
			// spawn enemy
			Definition goblinDef = Manager.ArmyUnitConfig.GetDefinitionByInternalKey("T01_Goblin");
			// The spawn point is capped at 39: a hero at x 30 gives 42, clamped to 39, and the
			// second goblin goes one unit further, at 40.
			float pos = hero.transform.position.x + 12f;
			if (pos > 39) pos = 39;
			enemy = unitManager.UnitSpawn("Tutorial_Goblin_01", goblinDef, 
				new Vector3(pos, 0.08f, 0.08f),
				UnitOwner.Enemy).GetComponent<Character>();
			
			enemy2 = unitManager.UnitSpawn("Tutorial_Goblin_01", goblinDef, 
				new Vector3(pos + 1, 0.08f, 0.08f),
				UnitOwner.Enemy).GetComponent<Character>();
			
			// camera sweep to enemy right now
			cameraMove.ChangeTarget(enemy.gameObject);
			
			tutorialChecking = TutorialChecking.EnemyComeAgain;
			break;
		
		case 11:
			summonLock.GetComponent<UISprite>().enabled = false;
			// TutorialSetup turned the summon buttons off; the tutorial manager brings this one back.
			tutorialManager.setupSummon();
			MPGenerator.PlayerMP = 9;
			tutorialChecking = TutorialChecking.None;
			cameraMove.ChangeTarget(hero.gameObject);
			
			if (enemy != null) enemy.TriggerFreezeUnit(true);
			if (enemy2 != null) enemy2.TriggerFreezeUnit(true);
			break;
		
		case 15:
			summonLock.gameObject.active = false;
			tutorialChecking = TutorialChecking.None;
			cameraMove.ChangeTarget(hero.gameObject);
			break;
		
		case 16:
			arrow.active = false;
			break;
		
		case 17:
			cameraMove.ChangeTarget(hero.gameObject);
			break;
			
		}	
	}
	
	void HandlePopupClose() {
		popupShowing = false;
		// Every unit is unfrozen first; the section branches below may freeze units again.
		if (hero != null) hero.TriggerFreezeUnit(false);
		if (creature != null) creature.TriggerFreezeUnit(false);
		if (enemy != null) enemy.TriggerFreezeUnit(false);
		if (enemy2 != null) enemy2.TriggerFreezeUnit(false);
		
		
		switch (tutSection) {
		case 0:
			// The goblin spawns inactive at x 15. Update activates it once the hero's local x
			// passes 5.
			tutorialChecking = TutorialChecking.HeroMove;
			
			// spawn enemy
			Definition goblinDef = Manager.ArmyUnitConfig.GetDefinitionByInternalKey("T01_Goblin");
			
			enemy = unitManager.UnitSpawn("Tutorial_Goblin_01", goblinDef, 
				new Vector3(15, 0.08f, 0.08f),
				UnitOwner.Enemy).GetComponent<Character>();
			
			enemy.MoveSpeed = 10;
			enemy.Defense = -100;
			enemy.gameObject.active = false;
			
			pointerAni.transform.localPosition = new Vector3(180 + 50, -70, 0);
			pointerAni.gameObject.active = true;
			pointerAni.enabled = true;
			DisableHeroControl(false);
			break;
		
		case 1:
			DisableHeroControl(true);
			break;
		
		case 2:
			pointerAni.transform.localPosition = skillLock.transform.localPosition;
			pointerAni.gameObject.active = true;
			pointerAni.enabled = true;
			DisableHeroControl(false);
			break;
		
		case 3:
			// Units are refrozen after the general unfreeze above, so nothing moves until the
			// summon press loads section 4.
			skillLock.gameObject.active = true;
			pointerAni.transform.localPosition = summonLock.transform.localPosition;
			pointerAni.gameObject.active = true;
			pointerAni.enabled = true;
			if (hero != null) hero.TriggerFreezeUnit(true);
			if (enemy != null) enemy.TriggerFreezeUnit(true);
			if (enemy2 != null) enemy2.TriggerFreezeUnit(true);
			DisableHeroControl(true);
			break;
		
		case 4:
			skillLock.gameObject.active = false;
			tutorialChecking = TutorialChecking.EnemyKill;
			DisableHeroControl(false);
			break;
		
		case 5:
			dropItem.GetComponent<BoxCollider>().enabled = true;
			tutorialChecking = TutorialChecking.PickItem;
			DisableHeroControl(false);
			break;
		
		case 6:
			DisableHeroControl(true);
			tutorialChecking = TutorialChecking.UseItem;
			mpGenerator.GenMPRate = 0;
			mpGenerator.Capacity = 30;
			pointerAni.transform.localPosition = itemLock.transform.localPosition;
			pointerAni.gameObject.active = true;
			pointerAni.enabled = true;
			break;
		
		case 7:
			skillLock.gameObject.active = true;
			summonLock.gameObject.active = true;
			tutorialChecking = TutorialChecking.CheckMPLvUp;
			// The world position is used here, because the target point need not share the
			// pointer's parent.
			pointerAni.transform.position = 
				tutorialPointsObject["MPButtonPoint"].transform.position;
					
			pointerAni.gameObject.active = true;
			pointerAni.enabled = true;
			DisableHeroControl(true);
			break;
		
		case 8:
			skillLock.gameObject.active = false;
			summonLock.gameObject.active = false;
			enemyPortal.Defense = -1000;
			tutorialChecking = TutorialChecking.DestroyPortal;
			DisableHeroControl(false);
			break;
		}
	}
	
	/// <summary>
	/// Sets disableControl on every button in controlButton.
	/// </summary>
	void DisableHeroControl(bool disable) {
		foreach (HeroControlButton btn in controlButton) {
			btn.disableControl = disable;
		}
	}
	
	/// <summary>
	/// Reached through the summonLock delegate; presses outside section 3 do nothing here.
	/// </summary>
	void PressedSummonButton() {
		if (tutSection == 3) {
			creature = summonButton.SummonUnit().GetComponent<Character>();
			
			cameraMove.ChangeTarget(creature.gameObject);
					
			pointerAni.gameObject.active = false;
			pointerAni.enabled = false;

			tutorialChecking = TutorialChecking.Sumomn;
			LoadTutorialSection(4);
		}
	}
	
	/// <summary>
	/// Reached through the skillLock delegate; it acts only in section 2, fires the skill, and
	/// waits on EnemyKill for the enemy's death.
	/// </summary>
	void PressedSkillButton() {
		if (tutSection == 2) {
			if (enemy != null)
				enemy.Defense = -100;
			skillLock.gameObject.active = false;
			pointerAni.gameObject.active = false;
			pointerAni.enabled = false;
			skillButton.TriggerSkill();
			tutorialChecking = TutorialChecking.EnemyKill;
		}
		
	}
	
	/// <summary>
	/// States polled by Update; None means nothing is being waited on.
	/// </summary>
	private enum TutorialChecking {
		None,
		SetupIcon,
		HeroMove,
		EnemyCome,
		EnemyKill,
		HeroHP,
		Sumomn,
		EnemyComeAgain,
		PickItem,
		UseItem,
		CheckMPLvUp,
		DestroyPortal
	}
}

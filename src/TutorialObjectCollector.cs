/*
 * Holds the scene references that the tutorial's PlayMaker actions reach through one component.
 * FindObjects fills every field at runtime. Most of the core managers come from the object named
 * "GameCore", the tutorial FSM from this object, the camera mover from the main camera, and the UI
 * buttons from named scene objects. Actions such as TutorialPopupControl read these fields
 * directly, so they need FindObjects to have run first.
 */
using UnityEngine;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;

public class TutorialObjectCollector : MonoBehaviour {
	// GameCore
	public GameObject gameCoreObject;
	public LevelManager levelManager;
	public UnitManager unitManager;
	public DropItemsManager dropItemsManager;
	public MPGenerator mpGenerator;
	public ItemManager itemManager;
	public WaveResolver waveResolver;
	public PlayMakerFSM coreFsm;
	// Tutorial Logic
	public PlayMakerFSM tutorialFsm;
	
	public CameraMove cameraMove;
	public TutorialManager tutorialManager;
	
	// UI button
	public HeroControlButton moveLeft; // Left
	public HeroControlButton moveRight; // Right
	public SkillButton skillButton; //  Skill01
	public SummonButton summonButton; //  Summon01
	public SlotItemButton slotItemButton; //  ItemButton07
	public ItemPanel itemPanel; // ItemControl
	public MPButton mpButton; // PopCorn
	public PauseButton pauseButton; // Pause
	
	/// <summary>
	/// Every lookup is by exact object name. If an object is not found, GameObject.Find returns
	/// null and the GetComponent call that follows throws.
	/// </summary>
	public void FindObjects() {
		gameCoreObject = GameObject.Find("GameCore");
		
		levelManager = gameCoreObject.GetComponent<LevelManager>();
		unitManager = gameCoreObject.GetComponent<UnitManager>();
		dropItemsManager = gameCoreObject.GetComponent<DropItemsManager>();
		mpGenerator = gameCoreObject.GetComponent<MPGenerator>();
		itemManager = gameCoreObject.GetComponent<ItemManager>();
		waveResolver = gameCoreObject.GetComponent<WaveResolver>();
		coreFsm = gameCoreObject.GetComponent<PlayMakerFSM>();
		
		// This is the FSM on this object, unlike coreFsm, which sits on GameCore.
		tutorialFsm = gameObject.GetComponent<PlayMakerFSM>();
		
		cameraMove = Camera.mainCamera.GetComponent<CameraMove>();
		
		// Each button reference comes from its scene object's name, and the matching component
		// must be on that object.
		moveLeft = GameObject.Find("Left").GetComponent<HeroControlButton>();
		moveRight = GameObject.Find("Right").GetComponent<HeroControlButton>();
		skillButton = GameObject.Find("Skill01").GetComponent<SkillButton>();
		summonButton = GameObject.Find("Summon01").GetComponent<SummonButton>();
		slotItemButton = GameObject.Find("ItemButton07").GetComponent<SlotItemButton>();
		itemPanel = GameObject.Find("ItemControl").GetComponent<ItemPanel>();
		mpButton = GameObject.Find("PopCorn").GetComponent<MPButton>();
		pauseButton = GameObject.Find("Pause").GetComponent<PauseButton>();
	}
}

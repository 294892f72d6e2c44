/*
 * Drives a pre-battle selection screen that steps the player through ally, skill and item tabs.
 * Each tab fills a SlotController from the selected profile and a SelectTableController with the
 * definitions the player may choose. Start chooses the slide or scroll table, sets the labels,
 * wires the back and next buttons, then runs the shared reload sequence: slots, then table cells,
 * then locking cells already held in slots. Back and next both save the current tab's slots to the
 * profile before changing tab; leaving the first or last tab hands control to the scene manager.
 * In PVP with a full room, a countdown presses next automatically.
 */
using System.Collections.Generic;
using UnityEngine;
using ExitGames.Client.Photon.LoadBalancing;

public class SelectionController : MonoBehaviour {

    [SerializeField]
	private UILabel titleLabel;
	
	[SerializeField]
	private UILabel stageLabel;
	
	[SerializeField]
	private UISprite epIcon;
	
	[SerializeField]
	private UILabel epLabel;
	
	[SerializeField]
	private UILabel countDownMessage;
	
	[SerializeField]
	private SlotController slotController;
	
	[SerializeField]
	private Transform scrollPanel;
	
	[SerializeField]
	private Transform slidePanel;
	
	[SerializeField]
	private SelectTableController scrollTableController;
	
	[SerializeField]
	private SelectTableController slideTableController;
	
	/// <summary>
	/// In PVE, Start overwrites this with the slide or scroll table; in PVP it keeps the inspector
	/// value.
	/// </summary>
	[SerializeField]
	private SelectTableController tableController;
	
	[SerializeField]
	private UIButtonEventDispatcher backButtonDispatcher;
	
	[SerializeField]
	private UIButtonEventDispatcher nextButtonDispatcher;
	
	[SerializeField]
	private InfoPanel infoPanel;

    /// <summary>
    /// Also forms the title's localization key, e.g. Ally gives "txt_SelectAlly".
    /// </summary>
    public SelectionTab currentTab = SelectionTab.Ally;

    private UserProfile currentProfile;
    /// <summary>
    /// Its PresetType decides through IsLockedTab which tabs keep their preset picks, so it must be
    /// set before any reload.
    /// </summary>
    private LevelDefinition stageDef;

    private bool isCompleteCountDown = false;
    /// <summary>
    /// Seconds of the PVP countdown, used as both the tween's start value and its duration.
    /// </summary>
    private const float COUNT_DOWN_LIMIT = 10f;


    private void Start() {
		currentProfile = Manager.UserProfileManager.GetSelectedProfile();
		titleLabel.text = Localization.instance.Get("txt_Select" + currentTab);
		// Only the non-bonus stage label uses this number.
		int stageNum = Manager.DungeonConfig.GetStageLevel(currentProfile.CurrentDungeon, currentProfile.CurrentStage);
		stageDef = Manager.LevelConfig.GetLevel(currentProfile.CurrentDungeon, currentProfile.CurrentStage);

		if (currentProfile.GameMode == GamePlayMode.PVE) {
    		// PVE Mode
    		if (currentProfile.CurrentDungeon == DungeonConfiguration.BONUS_MAP) {
				// The bonus map uses the slide table and shows the stage's own name; other
				// dungeons use the scroll table and show "Stage" plus the number.
				tableController = slideTableController;
				slidePanel.gameObject.SetActive(true);
				scrollPanel.gameObject.SetActive(false);
				stageLabel.text = Localization.instance.Get(stageDef.LevelSetting["name"]);
    		} else {
				tableController = scrollTableController;
				slidePanel.gameObject.SetActive(false);
				scrollPanel.gameObject.SetActive(true);
				stageLabel.text = Localization.instance.Get("txt_StageNum") + " " + stageNum;
    		}

    		LevelDefinition currentStageDef = Manager.LevelConfig.GetLevel(currentProfile.CurrentDungeon, currentProfile.CurrentStage);
    		string epValue = null;
    		if (currentStageDef.LevelSetting.TryGetValue("costEP", out epValue)) {
    			// Shifts the EP icon and label right by the stage text's printed width times the
    			// label's x scale, plus 20; e.g. width 50 at scale 2 moves them 120 units. The
    			// shift uses +=, so it relies on Start running once.
    			Vector2 stageNameSize = stageLabel.font.CalculatePrintedSize(stageLabel.text, false, UIFont.SymbolStyle.None);
    			stageNameSize.x *= stageLabel.transform.localScale.x;
    			epIcon.transform.localPosition += new Vector3(stageNameSize.x + 20f, 0, 0);
    			epLabel.transform.localPosition += new Vector3(stageNameSize.x + 20f, 0, 0);
    			epIcon.enabled = true;
    			epLabel.text = epValue;
    		} else {
    			// Without a costEP setting, both the EP icon and the EP label are hidden.
    			epIcon.enabled = false;
    			epLabel.enabled = false;
    		}
    	} else {
    		// PVP Mode
    		stageLabel.enabled = false;
    	}

    	if (backButtonDispatcher != null) {
    	    backButtonDispatcher.ClickHandler += HandleBackButtonClick;
    	}

    	if (nextButtonDispatcher != null) {
    	    nextButtonDispatcher.ClickHandler += HandleNextButtonClick;
    	}

    	// Order matters: slots must exist before LockAllSelectedCell can match their definitions
    	// to table cells.
    	ReloadSlot();
		ReloadTable();
		LockAllSelectedCell();

		// With no empty slot left, every cell is locked so nothing more can be added.
		if (slotController.emptySlotCount == 0) {
			tableController.LockAllCells();
			Debug.Log("emptySlotCount:" + slotController.emptySlotCount);
		}

		if (Manager.UserProfileManager.GetSelectedProfile().GameMode == GamePlayMode.PVP) {
			// The countdown starts only when the client has joined, the room holds MAX_PLAYERS
			// players and the profile has enough PVP points.
			if (Manager.PhotonNetworkManager.State == ClientState.Joined && Manager.PhotonNetworkManager.CurrentRoom.Players.Count == PhotonNetworkManager.MAX_PLAYERS
			    && Manager.UserProfileManager.EnoughPvpPoint()) {
				// 雙人連線
				
				iTween.ValueTo(gameObject, iTween.Hash("from", COUNT_DOWN_LIMIT, "to", 0, "time", COUNT_DOWN_LIMIT, "easetype"
					, iTween.EaseType.linear, "onupdate", "UpdateCountDown", "oncomplete", "CompleteCountDown"));
			}
		}
	}

    void Update() {
        // Escape closes the top popup if one is showing; otherwise it acts as the back button with
        // a null sender.
        if (Input.GetKeyDown(KeyCode.Escape)) {
            PopupManager popupManager = Manager.PopupManager;
            if (popupManager.IsShowing) {
                // close popup if showing
                popupManager.HideLastPopup();
            } else {
                // else handle back button
                HandleBackButtonClick(null);
            }
        }
    }
	
	/// <summary>
	/// Returns true only when the stage presets this key as Config or RandomSelect. A missing key
	/// or any other preset returns false.
	/// </summary>
	private bool IsLockedTab(string presetKey) {
        Preset presetType;
        if (stageDef.PresetType.TryGetValue(presetKey, out presetType)) {
    		if (presetType == Preset.Config || presetType == Preset.RandomSelect) {
    			return true;
    		}
    	}
    	return false;
    }
	
	/// <summary>
	/// For each filled slot, flags and locks the matching table cell so the same definition cannot
	/// be added twice. Empty slots and definitions with no cell are skipped.
	/// </summary>
	private void LockAllSelectedCell() {
		foreach (Slot slot in slotController.slotList) {
			if (slot.Def == null) {
				continue;
			}
			SelectTableCell cell = tableController.FindCellWithDef(slot.Def);
			if (cell != null) {
				cell.selectInSlot = true;
				cell.LockCell(true);
			}
		}
	}
	
	/// <summary>
	/// Builds the cell list for the current tab and hands it to the table with HandlerCellClicked.
	/// The table gets 2 columns for allies and skills and 4 for items, except on the bonus map,
	/// where the slide table keeps its own layout. A locked tab locks both the slots and every
	/// cell.
	/// </summary>
	private void ReloadTable() {
		List<Definition> cellDefinitionList = new List<Definition>();
		
		bool isLockedTab = false;
		switch (currentTab) {
			case SelectionTab.Ally:
				if(currentProfile.CurrentDungeon != DungeonConfiguration.BONUS_MAP)
				    tableController.GetComponent<UITable>().columns = 2;
				cellDefinitionList = getAllyCellDefinitionList();
				if (IsLockedTab("army")) {
					isLockedTab = true;
				}
				break;
			case SelectionTab.Skill:
				if(currentProfile.CurrentDungeon != DungeonConfiguration.BONUS_MAP)
				    tableController.GetComponent<UITable>().columns = 2;
				cellDefinitionList = getSkillCellDefinitionList();
				if (IsLockedTab("skill")) {
					isLockedTab = true;
				}
				break;
			case SelectionTab.Item:
			// Item and PVPItem share one list builder, which branches on the game mode itself.
			case SelectionTab.PVPItem:
				if(currentProfile.CurrentDungeon != DungeonConfiguration.BONUS_MAP)
				    tableController.GetComponent<UITable>().columns = 4;
				cellDefinitionList = getItemCellDefinitionList();
				if (IsLockedTab("item")) {
					isLockedTab = true;
				}
				break;
		}
		tableController.AddCells(currentTab, cellDefinitionList, HandlerCellClicked);
		slotController.LockAllCells(isLockedTab);
		
		if (isLockedTab) tableController.LockAllCells();
	}
	
	/// <summary>
	/// Picks the configuration, the saved keys and the slot count for the current tab. On a locked
	/// tab, the slot count equals the number of preset picks instead of the profile's limit.
	/// </summary>
	private void ReloadSlot() {
		List<Definition> slotDefinitionList = new List<Definition>();

		List<string> selectedKeys = new List<string>();
		int slotLimit = 1;

		Configuration CurrentConfig = Manager.ArmyUnitConfig;
		switch (currentTab) {
			case SelectionTab.Ally:
				CurrentConfig = Manager.ArmyUnitConfig;
				selectedKeys = currentProfile.SelectedArmy;
				if (IsLockedTab("army")) {
					slotLimit = currentProfile.SelectedArmy.Count;
				} else {
					slotLimit = currentProfile.SummonLimit;
				}
				break;
			case SelectionTab.Skill:
				CurrentConfig = Manager.SpConfig;
				selectedKeys = currentProfile.SelectedSP;
				if (IsLockedTab("skill")) {
					slotLimit = currentProfile.SelectedSP.Count;
				} else {
					slotLimit = currentProfile.SpSlotLimit;
				}
				break;
			case SelectionTab.PVPItem:
				CurrentConfig = Manager.ItemConfig;
				// PVP item slots read the second SlotItemKey list from index 4 on. For example, 7
				// keys give entries 4 to 6 in 4 slots, leaving the last slot empty. The list must
				// hold at least four entries, or GetRange throws.
				List<string> pvpSlotItemKey = currentProfile.SlotItemKey[1];
				selectedKeys = pvpSlotItemKey.GetRange(4, pvpSlotItemKey.Count - 4);
				slotLimit = 4;
				break;
			case SelectionTab.Item:
				CurrentConfig = Manager.ItemConfig;
				selectedKeys = currentProfile.ActivatedItem;
				slotLimit = 1;
				break;
		}
		slotDefinitionList = getSlotDefinitionList(CurrentConfig, selectedKeys, slotLimit);

		slotController.AddSlots(  slotDefinitionList, HandlerSlotClicked );
	}
	
	/// <summary>
	/// Returns exactly slotLimit entries. Entry i holds the definition for selectedKeys[i], or null
	/// for an empty slot once the keys run out. For example, a limit of 3 with keys [a] gives
	/// [def(a), null, null]. Keys beyond the limit are dropped.
	/// </summary>
	private List<Definition> getSlotDefinitionList(Configuration config, List<string> selectedKeys, int slotLimit) {
		List<Definition> slotDefinitionList = new List<Definition>();
		for (int i = 0; i < slotLimit; i++) {
			if (i > selectedKeys.Count - 1) {
				slotDefinitionList.Add(null);
			} else {
				slotDefinitionList.Add(config.GetDefinitionByInternalKey( selectedKeys[i] ));
			}
		}
		return slotDefinitionList;
	}
	
	/// <summary>
	/// Lists summon units the profile has a level for (LevelNum other than "-1"). It iterates over
	/// a copy of the profile's dictionary and writes each unit's current-level stats into the
	/// configuration's shared definition so cells can show them.
	/// </summary>
	private List<Definition> getAllyCellDefinitionList() {
		List<Definition> list = new List<Definition>();
		Dictionary<string, ObjectLevelDefinition> armyDict = new Dictionary<string, ObjectLevelDefinition>(currentProfile.AllArmyLevel);
		Configuration config = Manager.ArmyUnitConfig;
		foreach(KeyValuePair<string, ObjectLevelDefinition> pair in armyDict) {
			if (pair.Value.LevelNum != "-1" && Manager.ArmyUnitConfig.IsUnitKey(pair.Key) ) {
				Definition def = config.GetDefinitionByInternalKey( pair.Key );
				if ((string)def.AttributeMap["unitType"] != "SummonUnit") {
					continue;
				}
				string actualValue = string.Empty;
				// Writes only one main stat: the one named by upgradeAttribute if the level has
				// it, otherwise the first of attackDamage, rangeAtkDamage or rangeHeal that the
				// level has. maxLife is written separately below.
				if (def.AttributeMap["upgradeAttribute"] != null && pair.Value.GetAttributeValue((string)def.AttributeMap["upgradeAttribute"]) != null) {
					Debug.Log("getAllyCellDefinitionList:" + def.AttributeMap["upgradeAttribute"] + " " + pair.Value.GetAttributeValue((string)def.AttributeMap["upgradeAttribute"]));
					actualValue = pair.Value.GetAttributeValue((string)def.AttributeMap["upgradeAttribute"]);
					if (def.AttributeMap[(string)def.AttributeMap["upgradeAttribute"]] == null) {
						def.AttributeMap.Add((string)def.AttributeMap["upgradeAttribute"], actualValue);
					} else {
						def.AttributeMap[(string)def.AttributeMap["upgradeAttribute"]] = actualValue;
					}
				} else if (pair.Value.GetAttributeValue("attackDamage") != null) {
					actualValue = pair.Value.GetAttributeValue("attackDamage");
					if (def.AttributeMap["attackDamage"] == null) {
						def.AttributeMap.Add("attackDamage", actualValue);
					} else {
						def.AttributeMap["attackDamage"] = actualValue;
					}
				} else if (pair.Value.GetAttributeValue("rangeAtkDamage") != null) {
					actualValue = pair.Value.GetAttributeValue("rangeAtkDamage");
					if (def.AttributeMap["rangeAtkDamage"] == null) {
						def.AttributeMap.Add("rangeAtkDamage", actualValue);
					} else {
						def.AttributeMap["rangeAtkDamage"] = actualValue;
					}
				} else if (pair.Value.GetAttributeValue("rangeHeal") != null) {
					actualValue = pair.Value.GetAttributeValue("rangeHeal");
					if (def.AttributeMap["rangeHeal"] == null) {
						def.AttributeMap.Add("rangeHeal", actualValue);
					} else {
						def.AttributeMap["rangeHeal"] = actualValue;
					}
				}
				if (pair.Value.GetAttributeValue("maxLife") != null) {
					actualValue = pair.Value.GetAttributeValue("maxLife");
					if (def.AttributeMap["maxLife"] == null) {
						def.AttributeMap.Add("maxLife", actualValue);
					} else {
						def.AttributeMap["maxLife"] = actualValue;
					}
				}
				list.Add( def );
			}
		}
		
		return list;
	}
	
	/// <summary>
	/// Lists skills the profile has a level for, writing level values into the shared skill
	/// definitions.
	/// </summary>
	private List<Definition> getSkillCellDefinitionList() {
		List<Definition> list = new List<Definition>();
		Dictionary<string, ObjectLevelDefinition> spDict = new Dictionary<string, ObjectLevelDefinition>(currentProfile.SPLevel);
		Configuration config = Manager.SpConfig;
		foreach(KeyValuePair<string, ObjectLevelDefinition> pair in spDict) {
			if (pair.Value.LevelNum != "-1") {
				Definition def = config.GetDefinitionByInternalKey( pair.Key );
				
				// 找到群體SP傷害，才需要做修改 attr: All_AttackDamage = Def_AttackDamage
				float actualValue = 0.0f;
				// When an upgradeAttribute is set and the level has it, the level's value is
				// parsed to a float and written back as a string.
				if (def.AttributeMap["upgradeAttribute"] != null && pair.Value.GetAttributeValue((string)def.AttributeMap["upgradeAttribute"]) != null) {
					actualValue = float.Parse(pair.Value.GetAttributeValue((string)def.AttributeMap["upgradeAttribute"]));
					if (def.AttributeMap[(string)def.AttributeMap["upgradeAttribute"]] == null) {
						def.AttributeMap.Add((string)def.AttributeMap["upgradeAttribute"], actualValue.ToString());
					} else {
						def.AttributeMap[(string)def.AttributeMap["upgradeAttribute"]] = actualValue.ToString();
					}
				} else {
					// Otherwise, for each damage key present on the definition, adds the level's
					// damage times the definition's hit count to a running total and stores the
					// total under that key. For example, damages 10 and 5 with hit counts 3 and 2
					// store "30" and then "40", because the total is not reset between keys.
					for(int i=0;i<Manager.SpConfig.KEY_ATTACK_DAMAGE.Length;i++) {
						if (def.AttributeMap[Manager.SpConfig.KEY_ATTACK_DAMAGE[i]] != null) {
							actualValue += float.Parse(pair.Value.GetAttributeValue(Manager.SpConfig.KEY_ATTACK_DAMAGE[i])) * float.Parse(def.GetAttributeValue(Manager.SpConfig.KEY_ATTACK_HIT_COUNT[i]));
							if (def.AttributeMap[Manager.SpConfig.KEY_ATTACK_DAMAGE[i]] == null) {
								def.AttributeMap.Add(Manager.SpConfig.KEY_ATTACK_DAMAGE[i], actualValue.ToString());
							} else {
								def.AttributeMap[Manager.SpConfig.KEY_ATTACK_DAMAGE[i]] = actualValue.ToString();
							}
						}
					}
				}
				
				list.Add( def );
			}
		}
		
		return list;
	}
	
	/// <summary>
	/// Collects selectable item keys with quantities, then writes each quantity as an int into the
	/// definition's "qty" entry.
	/// </summary>
	private List<Definition> getItemCellDefinitionList() {
		List<Definition> cellList =  new List<Definition>();
		ItemConfiguration config = Manager.ItemConfig;
		Dictionary<string, int> selectableItem = new Dictionary<string, int>();

		// Only PVE and PVP are handled; any other mode, such as FakePVP, yields an empty list.
		switch (currentProfile.GameMode) {
		    case GamePlayMode.PVE: {
				AddBeforeGameToSelectableList(selectableItem, currentProfile.GameMode);
    		    break;
    		}
		    case GamePlayMode.PVP: {
				Dictionary<string, int> qty = new Dictionary<string, int>(currentProfile.InGameItemQty);
				List<Definition> ingamePVP = Extensions.ArrayToList(config.GetPVPInGameItemList());
				for(int i=0;i<ingamePVP.Count;i++) {
					// Every PVP in-game item must have an entry in InGameItemQty, or the
					// dictionary lookup throws. A repeated key makes Add throw.
					selectableItem.Add(ingamePVP[i].Key, qty[ingamePVP[i].Key]);
				}
    		    break;
    		}
    	}
		
		foreach (KeyValuePair<string, int> pair in selectableItem) {
			Definition def = config.GetDefinitionByInternalKey( pair.Key );
			
			if (def.AttributeMap["qty"] == null) {
				def.AttributeMap.Add("qty", pair.Value);
			} else {
				def.AttributeMap["qty"] = pair.Value;
			}
				
			cellList.Add( def );
		}
		
		return cellList;
	}
	
	/// <summary>
	/// Adds the before-game items whose attribute named after the mode ("PVE" or "PVP") is "1".
	/// Each such item needs an entry in BeforeGameItemQty.
	/// </summary>
	private void AddBeforeGameToSelectableList(Dictionary<string, int> selectableItem, GamePlayMode gameMode) {
		string gameModeString = gameMode == GamePlayMode.PVE ? "PVE" : "PVP";
		List<Definition> beforeGameItems = Extensions.ArrayToList(Manager.ItemConfig.BeforeItemList);
		
		for(int i=0;i<beforeGameItems.Count;i++) {
			if ((string)beforeGameItems[i].AttributeMap[gameModeString] == "1") {
				selectableItem.Add(beforeGameItems[i].Key, currentProfile.BeforeGameItemQty[beforeGameItems[i].Key]);
			}
		}
	}
	
	/// <summary>
	/// Writes the slot keys back to the profile for the current tab. Locked tabs are skipped so
	/// their preset picks are kept.
	/// </summary>
	private void SaveSlotToProfile()
	{
		List<string> selectedKeyList = slotController.GetSelectedSlotKeyList();
		
		switch ( currentTab) {
			case SelectionTab.Ally:
				if (!IsLockedTab("army")) {
					Debug.Log("SaveSlotToProfile:Ally");
					currentProfile.SelectedArmy = selectedKeyList;
					currentProfile.SaveSelectedArmy();
				}
				break;
			case SelectionTab.Skill:
				if (!IsLockedTab("skill")) {
					Debug.Log("SaveSlotToProfile:Skill");
					currentProfile.SelectedSP = selectedKeyList;
					currentProfile.SaveSelectedSP();
				}
				break;
			case SelectionTab.Item:
				if (!IsLockedTab("item")) {
					Debug.Log("SaveSlotToProfile:Item");
					currentProfile.ActivatedItem = selectedKeyList;
					currentProfile.SaveUsedItem();
				}
				break;
			case SelectionTab.PVPItem:
				Debug.Log("SaveSlotToProfile:PVPItem");
				// Rebuilds the PVP list as the shared in-game item keys followed by the chosen
				// keys. ReloadSlot skips the first four entries when reading, so the two agree
				// when the shared list has four items.
				List<string> newPvpItemKeys = new List<string>();
				List<Definition> sharedInGameItemList = Extensions.ArrayToList(Manager.ItemConfig.GetSharedInGameItemList());
				for(int i=0;i<sharedInGameItemList.Count;i++) {
					newPvpItemKeys.Add(sharedInGameItemList[i].Key);
				}
				newPvpItemKeys.AddRange(selectedKeyList);
				currentProfile.SlotItemKey[1] = newPvpItemKeys;
				currentProfile.SaveSlotItemKey();
				break;
		}
	}

	/// <summary>
	/// Unflags the matching cell before clearing the slot, so UnlockAllUnselectedCells treats that
	/// cell as free again.
	/// </summary>
	private void HandlerSlotClicked(Slot sender) {
		infoPanel.showInfo(false);
		
		SelectTableCell cell = tableController.FindCellWithDef(sender.Def);
		if (cell != null) {
			cell.selectInSlot = false;
		}
		
		slotController.ClearSlot(sender);
		if (slotController.emptySlotCount > 0) {
			tableController.UnlockAllUnselectedCells();
		}
	}
	
	/// <summary>
	/// Shows the clicked definition's info, puts it in an empty slot, and locks every cell once no
	/// empty slot remains.
	/// </summary>
	private void HandlerCellClicked(SelectTableCell sender) {
		infoPanel.setupInfo(sender.Def);
		infoPanel.showInfo(true);
		
		slotController.AddToEmptySlot(sender.Def);
		if (slotController.emptySlotCount == 0) {
			tableController.LockAllCells();
		}
	}


	/// <summary>
	/// Saves first so the tab being left is kept. From Ally it finishes any PVP setup and leaves
	/// the scene. Skill goes back to Ally, and Item or PVPItem go back to Skill. The old slots are
	/// then removed before the reload.
	/// </summary>
	private void HandleBackButtonClick(GameObject sender) {
		SaveSlotToProfile();
		
		switch (currentTab) {
			case SelectionTab.Ally:
                CompleteSelectInPVP();
				Manager.SceneManager.OnClickBack();
				return;
			case SelectionTab.Skill:
				currentTab = SelectionTab.Ally;
				break;
			case SelectionTab.Item:
			case SelectionTab.PVPItem:
				currentTab = SelectionTab.Skill;
				break;
		}

		slotController.RemoveAllSlots();
        ReloadSlot();
		ReloadTable();
		LockAllSelectedCell();
		
		if (slotController.emptySlotCount == 0) {
			tableController.LockAllCells();
		}

		titleLabel.text = Localization.instance.Get("txt_Select" + currentTab);
	}

	/// <summary>
	/// Saves, then advances: Ally to Skill, and Skill to Item in PVE or PVPItem in any other mode.
	/// </summary>
	private void HandleNextButtonClick(GameObject sender) {
        infoPanel.showInfo(false);
        SaveSlotToProfile();

		switch (currentTab) {
			case SelectionTab.Ally:
				currentTab = SelectionTab.Skill;
				LockAllSelectedCell();
                break;
            case SelectionTab.Skill:
				if (currentProfile.GameMode == GamePlayMode.PVE) {
					currentTab = SelectionTab.Item;
				} else {
					currentTab = SelectionTab.PVPItem;
				}
				LockAllSelectedCell();
				break;
			case SelectionTab.Item:
                // On the item tab the stage's EP cost must be deducted to continue; if it cannot
                // be, a warning shows and the tab stays.
                if (Manager.EnergyControl.DeductStageEPCost()) {
                    Manager.SceneManager.OnClickContinue();
                } else {
                    Manager.EnergyControl.ShowEPWarning();
                }
                return;
            case SelectionTab.PVPItem:
                CompleteSelectInPVP();
				Manager.SceneManager.OnClickContinue();
				return;
		}

		ReloadSlot();
		ReloadTable();
		LockAllSelectedCell();
		
		if (slotController.emptySlotCount == 0) {
			tableController.LockAllCells();
		}

		titleLabel.text = Localization.instance.Get("txt_Select" + currentTab);
	}

    /// <summary>
    /// In PVP it continues only while the start state is WaitingSetup, then moves it to
    /// WaitingStartGame. FakePVP sets both start states and continues. PVE does nothing.
    /// </summary>
    private void CompleteSelectInPVP() {
        switch (Manager.UserProfileManager.GetSelectedProfile().GameMode) {
		    case GamePlayMode.PVP: {
                // 2P連線完成選助手
                if (Manager.NetworkEventManager.StartGameState == StartGameState.WaitingSetup) {
                    Manager.SceneManager.OnClickContinue();
                    Manager.NetworkEventManager.StartGameState = StartGameState.WaitingStartGame;
                }
                break;
            }
		    case GamePlayMode.FakePVP: {
                // 單機選助手
                Manager.NetworkEventManager.StartGameState = StartGameState.WaitingStartGame;
                Manager.NetworkEventManager.ClientStartState = StartGameState.WaitingStartGame;
				Manager.SceneManager.OnClickContinue();
                break;
            }
        }
    }

    /// <summary>
    /// Target of the countdown tween's onupdate message; its body is empty.
    /// </summary>
    private void UpdateCountDown(float value) {
    }

    /// <summary>
    /// Remembers the tab before pressing next. If the timer ends on Skill, next moves to PVPItem
    /// and CompleteSelectInPVP then continues the scene. On PVPItem, next already calls
    /// CompleteSelectInPVP, so it is not called again.
    /// </summary>
    public void CompleteCountDown() {
        isCompleteCountDown = true;

        SelectionTab tab = currentTab;
        HandleNextButtonClick(this.gameObject);

        if (tab != SelectionTab.PVPItem) {
            CompleteSelectInPVP();
        }
    }
}

/*
 * Manages four slot buttons for the Skill, Ally and Item tabs, choosing the tab by the current
 * panel's name. Start creates the buttons and calls RefreshSlotGroup. That method loads the tab's
 * slot limit and saved keys from the selected profile, marks and locks the matching select
 * buttons, then lays out and fills the active slots. AddToSlot fills the first free slot, pressing
 * a slot releases its select button, and SaveSlot writes the filled slots back to the profile.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class SlotGroupControl : MonoBehaviour {
	
	const float PANEL_WIDTH = 560f;
	
	public GameObject selectButtonObject;
	
	public SelectItem selectItem;
	public SelectAlly selectAlly;
	public SelectSkill selectSkill;
	
	[SerializeField]
	private UITabHost tabHost;	
	
	private List<SlotButton> slotButtons;
	
	// Information Panel
	[SerializeField]
	private InfoPanel infoPanel;
	public InfoPanel InfoPanel{ get {return infoPanel;} set {infoPanel = value;} }
	
	
	/// <summary>
	/// Only the first currentSlotLimit buttons are shown, searched and saved; the layout assumes it
	/// is at most four.
	/// </summary>
	private int currentSlotLimit = 4;
	
	public void Start(){
		slotButtons = new List<SlotButton>();
		
		for(int i=0;i<4;++i){
			GameObject slotButtonParent = (GameObject) Instantiate(selectButtonObject);
			slotButtonParent.transform.parent = this.transform;
			slotButtonParent.transform.localScale = Vector3.one;
			
			SlotButton slotButton = slotButtonParent.GetComponentInChildren<SlotButton>();
			slotButton.pressHandler = SlotButtonPress;
			slotButtons.Add(slotButton);
		}
		
		RefreshSlotGroup();
	}
	
	public void RefreshSlotGroup() {
		infoPanel.showInfo(false);
		
		List<string> definitionKeyList = new List<string>();
		Configuration config = Manager.SpConfig;
		
		UserProfile profile = Manager.UserProfileManager.GetSelectedProfile();
		
		// A panel name other than Skill, Ally or Item keeps the limit from the previous call and
		// leaves an empty key list.
		if (tabHost.CurrentTab.Panel.name == "Skill") {
			currentSlotLimit = profile.SpSlotLimit;
			definitionKeyList = profile.SelectedSP;
			
			config = Manager.SpConfig;
			
			foreach (string key in definitionKeyList) {
				SelectButton temp = selectSkill.GetSelectedItemByKey(key);
				temp.inSlot = true;
				temp.LockButton(true);
			}
			
			// When the saved selection already fills every slot, all select buttons are locked so
			// nothing more can be picked.
			if (currentSlotLimit == definitionKeyList.Count) {
				selectSkill.LockAllButton(true);
			}
		} else
		if (tabHost.CurrentTab.Panel.name == "Ally") {
			currentSlotLimit = profile.SummonLimit;
			definitionKeyList = profile.SelectedArmy;
			
			config = Manager.ArmyUnitConfig;
			foreach (string key in definitionKeyList) {
				SelectButton temp = selectAlly.GetSelectedItemByKey(key);
				temp.inSlot = true;
				temp.LockButton(true);
			}
			
			if (currentSlotLimit == definitionKeyList.Count) {
				selectAlly.LockAllButton(true);
			}
		} else if (tabHost.CurrentTab.Panel.name == "Item") {
			// PVE uses a single slot backed by ActivatedItem. Other modes read entry 1 of
			// SlotItemKey from position four onward, so that list must hold at least four keys.
			if (profile.GameMode == GamePlayMode.PVE) {
				currentSlotLimit = 1;
				definitionKeyList = profile.ActivatedItem;
			} else {
				List<string> tempKeyList = profile.SlotItemKey[1];
				definitionKeyList = tempKeyList.GetRange(4, tempKeyList.Count-4);
				
				currentSlotLimit = 4;
			}
			
			config = Manager.ItemConfig;
			foreach (string key in definitionKeyList) {
				SelectButton temp = selectItem.GetSelectedItemByKey(key);
				temp.inSlot = true;
				temp.LockButton(true);
			}
			
			if (currentSlotLimit == definitionKeyList.Count) {
				selectItem.LockAllButton(true);
			}
		}
		
		// Slots are centred in a 560-wide area, narrowed by 80 on each side per missing slot. With
		// limit 2 the margin is 160, the width 240 and the step 120, giving x of -60 and 60. With
		// limit 4 the x values are -210, -70, 70 and 210.
		float margin = (4 - currentSlotLimit) * 80;
		float xPosition = (PANEL_WIDTH - (margin * 2)) / currentSlotLimit;
		for (int i=0;i<4;++i){
			if (i < currentSlotLimit) {
				
				slotButtons[i].transform.parent.localPosition =
					new Vector3(xPosition*(i+0.5f) - (PANEL_WIDTH - (margin * 2)) / 2,0,0);
					
				slotButtons[i].transform.parent.gameObject.SetActive(true);
				
				if (i < definitionKeyList.Count){
					slotButtons[i].SetupButton(config, definitionKeyList[i]);
				}
				else {
					slotButtons[i].SetupButton(null as Definition);
				}
			} else {
				slotButtons[i].transform.parent.localPosition = Vector3.zero;
				slotButtons[i].transform.parent.gameObject.SetActive(false);
			}
		}
	}
	
	public bool AddToSlot(Definition def) {
		int targetPosition = -1;
		int usedSlot = 0;
		
		for (int i = 0;i<currentSlotLimit;++i) {
			if (slotButtons[i].Def == def) return false;
			// Records the first empty slot and counts the filled ones; a definition that is
			// already slotted returns false at once.
			if (slotButtons[i].Def == null && targetPosition == -1) {
				targetPosition = i;
			} else if (slotButtons[i].Def != null) {
				usedSlot++;
			}
		}
		
		// With all but one slot filled, this add takes the last one, so the tab's select buttons
		// are locked. For example, limit 4 with 3 used.
		if (usedSlot == currentSlotLimit - 1) {
			if (tabHost.CurrentTab.Panel.name == "Item") {
				selectItem.LockAllButton(true);
			} else if (tabHost.CurrentTab.Panel.name == "Ally") {
				selectAlly.LockAllButton(true);
			} else if (tabHost.CurrentTab.Panel.name == "Skill") {
				selectSkill.LockAllButton(true);
			}
		}
		
		if (targetPosition != -1) {
			slotButtons[targetPosition].SetupButton(def);
			return true;
		}
		else return false;
	}
	
	/// <summary>
	/// SlotButton calls this before clearing its definition, so Def still names the removed entry,
	/// whose select button is released before the list is refreshed.
	/// </summary>
	public void SlotButtonPress(SlotButton slotButton) {
		infoPanel.showInfo(false);
		
		if (tabHost.CurrentTab.Panel.name == "Item") {
			Debug.Log("SlotButtonPress " + slotButton);
			selectItem.SlotButtonPress(slotButton);
			if (slotButton.Def != null) {
				selectItem.GetSelectedItemByKey(slotButton.Def.Key).inSlot = false;
				selectItem.Refresh();
			}
		} else if (tabHost.CurrentTab.Panel.name == "Ally") {
			if (slotButton.Def != null) {
				
				selectAlly.GetSelectedItemByKey(slotButton.Def.Key).inSlot = false;
				selectAlly.Refresh();
			}
		} else if (tabHost.CurrentTab.Panel.name == "Skill") {
			if (slotButton.Def != null) {
				selectSkill.GetSelectedItemByKey(slotButton.Def.Key).inSlot = false;
				selectSkill.Refresh();
			}
		}
	}
	
	
	public List<string> GetSelectedSlotKeyList() {
		List<string> keyList = new List<string>();
		// Keys come in slot order and empty slots are skipped, so gaps close up when saved.
		for (int i = 0; i < currentSlotLimit; i++) {
			if (slotButtons[i].Def != null) {
				keyList.Add(slotButtons[i].Def.Key);
			}
		}
		
		return keyList;
	}
	
	public void SaveSlot() {
		List<string> keyList = GetSelectedSlotKeyList();
		
		UserProfile profile = Manager.UserProfileManager.GetSelectedProfile();
		
		if (tabHost.CurrentTab.Panel.name == "Skill") {
			profile.SelectedSP = keyList;
			profile.SaveSelectedSP();
		} else
		if (tabHost.CurrentTab.Panel.name == "Ally") {
			profile.SelectedArmy = keyList;
			profile.SaveSelectedArmy();
		} else
		if (tabHost.CurrentTab.Panel.name == "Item") {
			if (profile.GameMode == GamePlayMode.PVE) {
				profile.ActivatedItem = keyList;
				profile.SaveUsedItem();
			} else {
				// Outside PVE, the saved list holds the shared in-game item keys followed by the
				// chosen keys; RefreshSlotGroup reads the chosen keys back from position four.
				List<string> keyList2 = new List<string>();
				
				List<Definition> defList = Manager.ItemConfig.GetSharedInGameItemList().ArrayToList();
				for (int i = 0; i < defList.Count; i++) {
					keyList2.Add(defList[i].Key);
				}
				
				keyList2.AddRange(keyList);
								
				profile.SlotItemKey[1] = keyList2;
				
				Manager.UserProfileManager.GetSelectedProfile().SaveSlotItemKey();
			}
		}
	}
}

/*
 * Builds a row of slot objects from a definition list and tracks how many hold no definition.
 * AddSlots destroys the previous slots and creates one per definition, using its list index as the
 * slot id. It starts emptySlotCount at the list size and subtracts each filled slot; ClearSlot and
 * AddToEmptySlot keep that count in step afterwards. Slot clicks go through HandlerSlotClicked to
 * the handler given to AddSlots.
 */
using UnityEngine;
using System.Collections.Generic;

public class SlotController : MonoBehaviour {
	
	const float PANEL_WIDTH = 640f;
	
	public Slot.ClickSlotHandler clickHandler;
	
	public List<Slot> slotList;
	public int emptySlotCount;
	
	[SerializeField]
	private Transform slotGroup;
	
	[SerializeField]
	private Slot slotPrefab;
	
	private void Start() {
		slotList = new List<Slot>();
	}
	
	public void AddSlots(List<Definition> defList, Slot.ClickSlotHandler clickDelegate) {
		this.clickHandler = clickDelegate;
		
		RemoveAllSlots();
		
		this.emptySlotCount = defList.Count;
		
		float itemCount = defList.Count;
		float extraMargin = 30 + (4.0f - itemCount) * 30;
		float slotWidth = (PANEL_WIDTH - (extraMargin * 2)) / itemCount;
		
		for (int i = 0; i < itemCount; i++) {
			Slot s = Instantiate(slotPrefab) as Slot;
			s.SetupSlot(defList[i], i, HandlerSlotClicked);
			if (s.Def != null) emptySlotCount--;
			Transform slotTransform = s.gameObject.transform;
			slotTransform.parent = slotGroup;
			slotTransform.localScale = Vector3.one;
			// Slots sit at fixed 120-unit steps starting at x 56, so index 0 is at 56 and index 2
			// at 296.
			slotTransform.localPosition = new Vector3(i * 120 + 56, 0, 0);
			
			slotList.Add(s);
		}
	}
	
	public void RemoveAllSlots() {
		foreach( Slot s in slotList ) {
			Destroy(s.gameObject);
		}
		slotList.Clear();
	}
	
	public void RemoveSlotsWithAnimation() {
	}
	
	private void RemoveSlotsAnimationEnd() {
	}
	
	public int FindEmptySlot(){
		foreach (Slot slot in slotList) {
			if (slot.Def == null) {
				return slot.slotId;
			}
		}
		return -1;
	}
	
	public void LockAllCells(bool isLock){
		foreach (Slot slot in slotList) {
			slot.LockSlot(isLock);
		}
	}
	
	public void ClearSlot (Slot target) {
		if (target.ClearSlot()) {
			emptySlotCount++;
		}
	}
	
	public bool AddToEmptySlot(Definition def) {
		int idFirstEmptySlot = -1;
		foreach(Slot slot in slotList) {
			// A definition already in any slot rejects the add, even when an empty slot exists.
			if (slot.Def == def) return false;
			else if (slot.Def == null) {
				if (idFirstEmptySlot == -1) {
					idFirstEmptySlot = slot.slotId;
				}
			}
		}
		
		if (idFirstEmptySlot != -1) {
			// Indexes slotList by slotId, which relies on ids matching list positions as AddSlots
			// assigns them.
			slotList[idFirstEmptySlot].SetupSlot(def);
			emptySlotCount--;
			return true;
		}
		
		return false;
	}
	
	public List<string> GetSelectedSlotKeyList() {
		List<string> keyList = new List<string>();
		
		for (int i = 0; i < slotList.Count; i++) {
			if (slotList[i].Def != null) {
				keyList.Add(slotList[i].Def.Key);
			}
		}
		
		return keyList;
	}
	
	private void HandlerSlotClicked (Slot sender) {
		if (clickHandler != null) {
			clickHandler(sender);
		}
	}
}

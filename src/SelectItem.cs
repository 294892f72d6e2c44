using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Select list of items with their owned quantity: before-game items flagged for the stage mode
/// (PVE), or the PVP in-game items.
/// </summary>
public class SelectItem : SelectList {

	protected override List<KeyValuePair<Definition, int>> GetSelectableList() {
		List<KeyValuePair<Definition, int>> list = new List<KeyValuePair<Definition, int>>();
		UserProfile profile = Manager.UserProfileManager.GetSelectedProfile();
		if (profile.GameMode == GamePlayMode.PVE) {
			foreach (Definition def in Manager.ItemConfig.BeforeItemList) {
				if ((string)def.AttributeMap["PVE"] == "1") {
					list.Add(new KeyValuePair<Definition, int>(def, profile.BeforeGameItemQty[def.Key]));
				}
			}
		} else {
			foreach (Definition def in Manager.ItemConfig.GetPVPInGameItemList()) {
				list.Add(new KeyValuePair<Definition, int>(def, profile.InGameItemQty[def.Key]));
			}
		}
		return list;
	}

	/// <summary>
	/// A slot of the item tab was pressed; the item it held goes back to the list.
	/// </summary>
	public void SlotButtonPress(SlotButton slotButton) {
		Debug.Log("SelectItem.SlotButtonPress " + slotButton.Def);
		if (slotButton.Def != null) {
			SelectButton button = GetSelectedItemByKey(slotButton.Def.Key);
			if (button != null) button.inSlot = false;
		}
	}
}

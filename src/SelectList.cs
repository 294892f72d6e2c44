using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Shared part of SelectAlly, SelectSkill and SelectItem: a table of SelectButtons built from what
/// the profile owns. A click puts the entry into the slot group; an entry in a slot stays locked.
/// </summary>
public abstract class SelectList : MonoBehaviour {

	[SerializeField]
	protected GameObject selectButtonObject;

	[SerializeField]
	protected UITable addTarget;

	[SerializeField]
	protected SlotGroupControl slotGroup;

	protected List<SelectButton> buttonList;

	public List<SelectButton> Buttons {
		get { return buttonList; }
	}

	/// <summary>
	/// The buttons are built in Awake, so the slot group can look them up in its Start.
	/// </summary>
	protected virtual void Awake() {
		buttonList = new List<SelectButton>();
		foreach (KeyValuePair<Definition, int> pair in GetSelectableList()) {
			GameObject buttonParent = (GameObject)Instantiate(selectButtonObject);
			buttonParent.transform.parent = addTarget.transform;
			buttonParent.transform.localScale = Vector3.one;
			buttonParent.transform.localPosition = Vector3.zero;

			SelectButton button = buttonParent.GetComponentInChildren<SelectButton>();
			button.SetupButton(pair.Key, pair.Value, OnSelect);
			buttonList.Add(button);
		}
		addTarget.Reposition();
	}

	/// <summary>
	/// The owned definitions, each with the quantity to show (-1 for none).
	/// </summary>
	protected abstract List<KeyValuePair<Definition, int>> GetSelectableList();

	public SelectButton GetSelectedItemByKey(string key) {
		foreach (SelectButton button in buttonList) {
			if (button.Def.Key == key) return button;
		}
		return null;
	}

	public void LockAllButton(bool isLock) {
		foreach (SelectButton button in buttonList) {
			button.LockButton(isLock);
		}
	}

	/// <summary>
	/// Unlocks every entry that is not in a slot, after a slot was emptied.
	/// </summary>
	public void Refresh() {
		foreach (SelectButton button in buttonList) {
			button.LockButton(button.inSlot);
		}
	}

	private void OnSelect(SelectButton sender) {
		if (slotGroup.AddToSlot(sender.Def)) {
			sender.inSlot = true;
			sender.LockButton(true);
			slotGroup.InfoPanel.setupInfo(sender.Def);
			slotGroup.InfoPanel.showInfo(true);
		}
	}
}

using UnityEngine;

/// <summary>
/// One pickable entry of a select list (SelectAlly, SelectSkill, SelectItem). inSlot marks an
/// entry that already sits in a slot of the SlotGroupControl; a locked button ignores clicks.
/// </summary>
public class SelectButton : MonoBehaviour {

	public delegate void SelectHandler(SelectButton sender);
	public SelectHandler selectHandler;

	public bool inSlot;

	[SerializeField]
	private UISprite icon;

	[SerializeField]
	private UILabel qtyLabel;

	private Definition def;
	private bool isLocked;

	public Definition Def {
		get { return def; }
	}

	public bool IsLocked {
		get { return isLocked; }
	}

	/// <summary>
	/// qty below 0 means the entry has no quantity to show.
	/// </summary>
	public void SetupButton(Definition def, int qty, SelectHandler handler) {
		this.def = def;
		this.selectHandler = handler;
		icon.spriteName = def.GetAttributeValue("icon");
		if (qtyLabel != null) {
			qtyLabel.text = qty < 0 ? " " : "x " + qty;
		}
		LockButton(false);
	}

	public void LockButton(bool isLock) {
		isLocked = isLock;
		icon.color = isLock ? new Color(0.5f, 0.5f, 0.5f, 1f) : Color.white;
	}

	void OnClick() {
		if (isLocked) return;
		if (selectHandler != null) selectHandler(this);
	}
}

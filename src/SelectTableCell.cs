using UnityEngine;

/// <summary>
/// One cell of a selection table: the icon of a definition and, for items, the owned quantity.
/// A locked cell ignores clicks; an item owned none of stays locked.
/// </summary>
public class SelectTableCell : MonoBehaviour {

	public delegate void ClickCellHandler(SelectTableCell sender);
	public ClickCellHandler clickHandler;

	// True while the cell's definition sits in a slot; such a cell stays locked.
	public bool selectInSlot;

	[SerializeField]
	private UISprite icon;

	[SerializeField]
	private UILabel valueLabel;

	[SerializeField]
	private UISprite lockIcon;

	private Definition def;
	private bool isLocked;
	private bool noneOwned;

	public Definition Def {
		get { return def; }
	}

	public bool IsLocked {
		get { return isLocked; }
	}

	public void SetupCell(SelectionTab tab, Definition def, ClickCellHandler clickDelegate) {
		this.def = def;
		this.clickHandler = clickDelegate;
		icon.spriteName = def.GetAttributeValue("icon");
		if (valueLabel != null) {
			if (tab == SelectionTab.Item || tab == SelectionTab.PVPItem) {
				valueLabel.text = "x " + def.AttributeMap["qty"];
			} else {
				valueLabel.text = " ";
			}
		}
		selectInSlot = false;
		noneOwned = (tab == SelectionTab.Item || tab == SelectionTab.PVPItem) && def.AttributeMap["qty"].ToString() == "0";
		LockCell(false);
	}

	public void LockCell(bool isLock) {
		isLocked = isLock || noneOwned;
		icon.color = isLocked ? new Color(0.5f, 0.5f, 0.5f, 1f) : Color.white;
		if (lockIcon != null) lockIcon.enabled = isLocked;
	}

	void OnClick() {
		if (isLocked) return;
		if (clickHandler != null) clickHandler(this);
	}
}

using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Builds the table of selectable cells for a tab. A clicked cell is marked as in a slot and locked
/// before the tab's handler gets it, so a definition cannot be picked twice.
/// </summary>
public class SelectTableController : MonoBehaviour {

	[SerializeField]
	private SelectTableCell cellPrefab;

	private List<SelectTableCell> cellList = new List<SelectTableCell>();
	private SelectTableCell.ClickCellHandler clickHandler;

	/// <summary>
	/// Replaces every cell with one per definition, in list order.
	/// </summary>
	public void AddCells(SelectionTab tab, List<Definition> defList, SelectTableCell.ClickCellHandler handler) {
		clickHandler = handler;
		RemoveAllCells();

		foreach (Definition def in defList) {
			SelectTableCell cell = (SelectTableCell)Instantiate(cellPrefab);
			Transform t = cell.gameObject.transform;
			t.parent = transform;
			t.localScale = Vector3.one;
			t.localPosition = Vector3.zero;
			cell.SetupCell(tab, def, HandlerCellClicked);
			cellList.Add(cell);
		}
		GetComponent<UITable>().Reposition();
	}

	private void RemoveAllCells() {
		foreach (SelectTableCell cell in cellList) {
			// Detached first, so the table does not lay out cells that wait for their destruction.
			cell.transform.parent = null;
			Destroy(cell.gameObject);
		}
		cellList.Clear();
	}

	public SelectTableCell FindCellWithDef(Definition def) {
		if (def == null) return null;
		foreach (SelectTableCell cell in cellList) {
			if (cell.Def.Key == def.Key) return cell;
		}
		return null;
	}

	public void LockAllCells() {
		foreach (SelectTableCell cell in cellList) {
			cell.LockCell(true);
		}
	}

	public void UnlockAllUnselectedCells() {
		foreach (SelectTableCell cell in cellList) {
			if (!cell.selectInSlot) cell.LockCell(false);
		}
	}

	private void HandlerCellClicked(SelectTableCell sender) {
		sender.selectInSlot = true;
		sender.LockCell(true);
		if (clickHandler != null) clickHandler(sender);
	}
}

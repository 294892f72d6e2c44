// Stands in for NGUI 2.x layout and scrolling: UITable, UIDraggablePanel, UIDragPanelContents.
// Written from the game's callers. NGUI 2.x widgets carry their pixel size in their transform's scale; the table
// measures children that way.
using System.Collections.Generic;
using UnityEngine;

public class UITable : MonoBehaviour
{
	/// <summary>Children per row; 0 puts them all in one row.</summary>
	public int columns = 0;
	/// <summary>Set to lay the table out again at the end of this frame.</summary>
	public bool repositionNow = false;

	/// <summary>The table's child transforms, ordered by name.</summary>
	public List<Transform> children
	{
		get
		{
			List<Transform> list = new List<Transform>();
			foreach (Transform child in transform) list.Add(child);
			list.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
			return list;
		}
	}

	void Start()
	{
		Reposition();
	}

	void LateUpdate()
	{
		if (repositionNow)
		{
			repositionNow = false;
			Reposition();
		}
	}

	/// <summary>Lays the active children out by name in rows of <see cref="columns"/>, left to right and top to
	/// bottom, in cells as big as the biggest child.</summary>
	public void Reposition()
	{
		List<Transform> list = children.FindAll(t => t.gameObject.activeSelf);
		float cellW = 0f, cellH = 0f;
		foreach (Transform t in list)
		{
			Vector2 size = Size(t);
			if (size.x > cellW) cellW = size.x;
			if (size.y > cellH) cellH = size.y;
		}
		for (int i = 0; i < list.Count; i++)
		{
			int col = columns > 0 ? i % columns : i;
			int row = columns > 0 ? i / columns : 0;
			list[i].localPosition = new Vector3(col * cellW, -row * cellH, list[i].localPosition.z);
		}
	}

	/// <summary>Extent of the widgets under t, in the table's space.</summary>
	static Vector2 Size(Transform t)
	{
		float w = 0f, h = 0f;
		foreach (UIWidget widget in t.GetComponentsInChildren<UIWidget>())
		{
			float sx = 1f, sy = 1f;
			for (Transform p = widget.transform; p != null; p = p.parent)
			{
				sx *= p.localScale.x;
				sy *= p.localScale.y;
				if (p == t) break;
			}
			if (System.Math.Abs(sx) > w) w = System.Math.Abs(sx);
			if (System.Math.Abs(sy) > h) h = System.Math.Abs(sy);
		}
		return new Vector2(w, h);
	}
}

public class UIDraggablePanel : MonoBehaviour
{
	Vector3 mStart;
	bool mHasStart;

	void Awake()
	{
		Remember();
	}

	/// <summary>Scrolls back to where the panel started.</summary>
	public void ResetPosition()
	{
		Remember();
		Vector3 p = transform.localPosition;
		MoveRelative(new Vector3(mStart.x - p.x, mStart.y - p.y, mStart.z - p.z));
	}

	/// <summary>Scrolls the contents by the given amount: the panel moves and its clipping area moves the other
	/// way, so the visible window stays in place.</summary>
	public void MoveRelative(Vector3 relative)
	{
		Remember();
		transform.localPosition = transform.localPosition + relative;
		UIPanel panel = GetComponent<UIPanel>();
		if (panel != null)
		{
			Vector4 c = panel.clipRange;
			panel.clipRange = new Vector4(c.x - relative.x, c.y - relative.y, c.z, c.w);
		}
	}

	void Remember()
	{
		if (mHasStart) return;
		mHasStart = true;
		mStart = transform.localPosition;
	}
}

public class UIDragPanelContents : MonoBehaviour
{
	/// <summary>The panel that drags on this object scroll.</summary>
	public UIDraggablePanel draggablePanel;
}

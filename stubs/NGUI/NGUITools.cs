// Stands in for NGUI 2.x NGUITools (the helpers the game calls). Written from the game's callers.
using UnityEngine;

public static class NGUITools
{
	/// <summary>The first T on go or on one of its parents; null when there is none.</summary>
	public static T FindInParents<T>(GameObject go) where T : Component
	{
		if (go == null) return null;
		for (Transform t = go.transform; t != null; t = t.parent)
		{
			T comp = t.GetComponent<T>();
			if (comp != null) return comp;
		}
		return null;
	}

	/// <summary>The object's path from its root, e.g. "UI Root/Panel/Button".</summary>
	public static string GetHierarchy(GameObject obj)
	{
		return obj == null ? "" : Runtime.PathOf(obj);
	}
}

// Stands in for the Radical extension library (the one helper the game calls). Written from the game's callers.
using UnityEngine;

public static class Radical
{
	/// <summary>Deactivates every child GameObject of the component's object (the object itself stays as it is).</summary>
	public static void DeactivateChildren(Component component)
	{
		foreach (Transform child in component.transform) child.gameObject.SetActive(false);
	}
}

using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Knows the scene's panel groups by name (UIPanelGroup registers itself) and closes the one
/// registered last.
/// </summary>
public class PanelManager : MonoBehaviour {
	private List<KeyValuePair<string, UIPanelGroup>> panels = new List<KeyValuePair<string, UIPanelGroup>>();

	public void AddPanel(string name, UIPanelGroup panel) {
		panels.RemoveAll(p => p.Key == name || p.Value == null);
		panels.Add(new KeyValuePair<string, UIPanelGroup>(name, panel));
	}

	/// <summary>
	/// Hides the last registered panel group that is still there and forgets it.
	/// </summary>
	public void CloseLastPanel() {
		panels.RemoveAll(p => p.Value == null);
		if (panels.Count == 0) return;
		UIPanelGroup panel = panels[panels.Count - 1].Value;
		panels.RemoveAt(panels.Count - 1);
		panel.Hide();
	}
}

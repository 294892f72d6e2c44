using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Shows popups on a stack. A popup is built from the prefab at Resources path
/// "Prefabs/Popup/&lt;PopupType name&gt;" (for a Definition, its Key is the PopupType number; a number
/// with no PopupType name gives "Prefabs/Popup/&lt;number&gt;"). The popup is put under this object,
/// so it lives as long as the Manager, set up with the handler and the Definition, and shown.
/// </summary>
public class PopupManager : MonoBehaviour {
	public const string PREFAB_PATH = "Prefabs/Popup/";

	private List<PopupController> popups = new List<PopupController>();
	private int lastTicket = 0;

	public bool IsShowing {
		get { return popups.Count > 0; }
	}

	public int NumOfPopupOnTop() {
		return popups.Count;
	}

	public PopupController ShowPopup(PopupController.PopupHandler handler, Definition def) {
		PopupController popup = CreatePopup(PrefabName(def.Key));
		if (popup == null) return null;
		popup.SetupPopUp(handler, def);
		return Open(popup);
	}

	public PopupController ShowPopup(PopupType type, PopupController.PopupHandler handler) {
		return ShowPopup(handler, new Definition(((int)type).ToString()));
	}

	public PopupController ShowPopup(PopupType type, PopupController.PopupHandler handler, Configuration config, Definition def) {
		return ShowPopup(type.ToString(), handler, config, def);
	}

	public PopupController ShowPopup(PopupController.PopupType type, PopupController.PopupHandler handler, Configuration config, Definition def) {
		return ShowPopup(type.ToString(), handler, config, def);
	}

	private PopupController ShowPopup(string name, PopupController.PopupHandler handler, Configuration config, Definition def) {
		PopupController popup = CreatePopup(name);
		if (popup == null) return null;
		popup.SetupPopUp(handler, config, def);
		return Open(popup);
	}

	/// <summary>
	/// Hides the popup on top; its handler hears only FinishHide.
	/// </summary>
	public void HideLastPopup() {
		if (popups.Count > 0) {
			Close(popups[popups.Count - 1]);
		}
	}

	public void HidePopup(int showTicket) {
		PopupController popup = popups.Find(p => p.showTicket == showTicket);
		if (popup != null) {
			Close(popup);
		}
	}

	/// <summary>
	/// Hides every shown popup of that type: shown for that PopupType, or of that kind (GetPopupType).
	/// </summary>
	public void ForceHidePopup(PopupType type) {
		foreach (PopupController popup in popups.ToArray()) {
			if (popup.shownAs == type.ToString() || popup.GetPopupType().ToString() == type.ToString()) {
				Close(popup);
			}
		}
	}

	internal void RemovePopup(PopupController popup) {
		popups.Remove(popup);
	}

	private static string PrefabName(string key) {
		int number;
		if (int.TryParse(key, out number)) {
			return ((PopupType)number).ToString();
		}
		return key;
	}

	private PopupController CreatePopup(string name) {
		GameObject prefab = Resources.Load(PREFAB_PATH + name, typeof(GameObject)) as GameObject;
		if (prefab == null) {
			Debug.Log("PopupManager: no popup prefab at " + PREFAB_PATH + name);
			return null;
		}
		GameObject go = (GameObject)Instantiate(prefab);
		go.transform.parent = transform;
		PopupController popup = go.GetComponent<PopupController>();
		popup.shownAs = name;
		popup.showTicket = ++lastTicket;
		return popup;
	}

	private PopupController Open(PopupController popup) {
		popups.Add(popup);
		popup.Show();
		return popup;
	}

	private void Close(PopupController popup) {
		popups.Remove(popup);
		popup.Hide();
	}
}

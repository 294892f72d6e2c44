using UnityEngine;

/// <summary>
/// The building blocks the scene and prefab builders in host/Scenes share (they take it in with
/// `using static SceneKit;`): child objects, tappable buttons, the popup prefab's root, and the
/// pieces more than one screen binds alike.
/// </summary>
public static class SceneKit
{
	/// <summary>
	/// A new object "name" under parent.
	/// </summary>
	public static GameObject Child(GameObject parent, string name)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		return go;
	}

	/// <summary>
	/// A tappable child: "name" with the collider UICamera's raycast hits.
	/// </summary>
	public static GameObject Button(GameObject parent, string name)
	{
		GameObject go = Child(parent, name);
		go.AddComponent<BoxCollider>();
		return go;
	}

	/// <summary>
	/// A tappable child whose click sends method to receiver by message (ButtonTransponder).
	/// </summary>
	public static GameObject Button(GameObject parent, string name, GameObject receiver, string method)
	{
		GameObject button = Button(parent, name);
		Transponder(button, receiver, method);
		return button;
	}

	/// <summary>
	/// The ButtonTransponder on button that sends method to receiver by message on click.
	/// </summary>
	public static void Transponder(GameObject button, GameObject receiver, string method)
	{
		ButtonTransponder transponder = button.AddComponent<ButtonTransponder>();
		transponder.mode = ButtonTransponder.ButtonMode.byMessage;
		transponder.trigger = ButtonTransponder.ButtonAction.onClick;
		transponder.msgReceiver = receiver;
		transponder.msgCall = method;
	}

	/// <summary>
	/// A tappable child whose click goes to the ButtonTransponder's delegate, which the script
	/// binding it sets.
	/// </summary>
	public static ButtonTransponder DelegateButton(GameObject parent, string name)
	{
		ButtonTransponder transponder = Button(parent, name).AddComponent<ButtonTransponder>();
		transponder.mode = ButtonTransponder.ButtonMode.byDelegate;
		transponder.trigger = ButtonTransponder.ButtonAction.onClick;
		return transponder;
	}

	/// <summary>
	/// The button's UIImageButton, over the sprite of its child "Background".
	/// </summary>
	public static UIImageButton ImageButton(GameObject button)
	{
		UIImageButton image = button.AddComponent<UIImageButton>();
		image.target = Child(button, "Background").AddComponent<UISprite>();
		return image;
	}

	/// <summary>
	/// A popup prefab's root, named after its PopupType: UIPanel, the popup script, and the dimming
	/// "ScreenPlane" the popup binds as screenPlane.
	/// </summary>
	public static T Popup<T>(PopupType type) where T : Component
	{
		GameObject root = new GameObject(type.ToString());
		root.AddComponent<UIPanel>();
		T popup = root.AddComponent<T>();
		HostApp.Set(popup, "screenPlane", Child(root, "ScreenPlane").AddComponent<UISprite>());
		return popup;
	}

	/// <summary>
	/// A popup's button "name" (UIImageButton) with its "Label", bound as the popup's field and
	/// field + "Label"; a click sends method to the popup.
	/// </summary>
	public static GameObject PopupButton(Component popup, string field, GameObject parent, string name, string method)
	{
		GameObject button = Button(parent, name, popup.gameObject, method);
		HostApp.Set(popup, field, ImageButton(button));
		HostApp.Set(popup, field + "Label", Child(button, "Label").AddComponent<UILabel>());
		return button;
	}

	/// <summary>
	/// The stage's header as SelectionController and UpgradePanel bind it: "StageLabel" (with its
	/// font "Font") and the energy cost "EPIcon", "EPLabel".
	/// </summary>
	public static void StageHeader(Component target, GameObject parent)
	{
		UILabel stageLabel = Child(parent, "StageLabel").AddComponent<UILabel>();
		stageLabel.font = Child(parent, "Font").AddComponent<UIFont>();
		HostApp.Set(target, "stageLabel", stageLabel);
		HostApp.Set(target, "epIcon", Child(parent, "EPIcon").AddComponent<UISprite>());
		HostApp.Set(target, "epLabel", Child(parent, "EPLabel").AddComponent<UILabel>());
	}

	/// <summary>
	/// The coin and gem counters "CoinInfo" (labels "CoinText", "GemText").
	/// </summary>
	public static CoinInfo Counters(GameObject parent)
	{
		CoinInfo coinInfo = Child(parent, "CoinInfo").AddComponent<CoinInfo>();
		coinInfo.CoinText = Child(coinInfo.gameObject, "CoinText").AddComponent<UILabel>();
		coinInfo.GemText = Child(coinInfo.gameObject, "GemText").AddComponent<UILabel>();
		return coinInfo;
	}

	/// <summary>
	/// A scene's "SoundControl": its background music (played on its own), the six common effects
	/// in SoundControl.CommonSFX order, and the scene's effects; blank clips named after their use.
	/// </summary>
	public static SoundControl BuildSoundControl(GameObject parent, string bgm, params string[] sfx)
	{
		SoundControl sound = Child(parent, "SoundControl").AddComponent<SoundControl>();
		sound.BgmSound = new AudioClip(bgm);
		string[] common = System.Enum.GetNames(typeof(SoundControl.CommonSFX));
		AudioClip[] commonClips = new AudioClip[common.Length];
		for (int i = 0; i < common.Length; i++)
			commonClips[i] = new AudioClip("sfx_" + common[i]);
		AudioClip[] clips = new AudioClip[sfx.Length];
		for (int i = 0; i < sfx.Length; i++)
			clips[i] = new AudioClip(sfx[i]);
		HostApp.Set(sound, "CommonSFXList", commonClips);
		HostApp.Set(sound, "SFXList", clips);
		HostApp.Set(sound, "automaticalPlayBGM", true);
		return sound;
	}

	/// <summary>
	/// A draggable panel "panel" (UIPanel, UIDraggablePanel) holding the table "table" laid out in
	/// that many columns.
	/// </summary>
	public static UITable DragTable(GameObject parent, string panel, string table, int columns)
	{
		GameObject panelObject = Child(parent, panel);
		panelObject.AddComponent<UIPanel>();
		panelObject.AddComponent<UIDraggablePanel>();
		UITable uiTable = Child(panelObject, table).AddComponent<UITable>();
		uiTable.columns = columns;
		return uiTable;
	}
}

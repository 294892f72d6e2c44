using UnityEngine;

namespace Host.Scenes
{
	/// <summary>
	/// The revive popup "Prefabs/Popup/Revive" (PopupType.Revive): src/RevivePopup.cs with what it
	/// binds: ScreenPlane, Title, Message, CoinNum, GemNum, the buttons OKButton and CancelButton
	/// (UIImageButton with a Label; a click reaches ConfirmPressed/CancelPressed through a
	/// ButtonTransponder), the "ItemPanel" for the picked-up item icons and their icon template.
	/// </summary>
	public static class RevivePopupPrefab
	{
		public static void Register()
		{
			Runtime.RegisterPrefab(InitSceneScene.PopupPrefabs + PopupType.Revive, Build);
		}

		static GameObject Child(GameObject parent, string name)
		{
			return InitSceneScene.Child(parent, name);
		}

		static GameObject Build()
		{
			GameObject root = new GameObject(PopupType.Revive.ToString());
			root.AddComponent<UIPanel>();
			RevivePopup popup = root.AddComponent<RevivePopup>();
			HostApp.Set(popup, "screenPlane", Child(root, "ScreenPlane").AddComponent<UISprite>());
			HostApp.Set(popup, "title", Child(root, "Title").AddComponent<UILabel>());
			HostApp.Set(popup, "message", Child(root, "Message").AddComponent<UILabel>());
			HostApp.Set(popup, "coinNum", Child(root, "CoinNum").AddComponent<UILabel>());
			HostApp.Set(popup, "gemNum", Child(root, "GemNum").AddComponent<UILabel>());
			HostApp.Set(popup, "okButton", Button(root, "OKButton", "ConfirmPressed"));
			HostApp.Set(popup, "okButtonLabel", Child(root.transform.Find("OKButton").gameObject, "Label").AddComponent<UILabel>());
			HostApp.Set(popup, "cancelButton", Button(root, "CancelButton", "CancelPressed"));
			HostApp.Set(popup, "cancelButtonLabel", Child(root.transform.Find("CancelButton").gameObject, "Label").AddComponent<UILabel>());
			HostApp.Set(popup, "itemPanel", Child(root, "ItemPanel").transform);
			HostApp.Set(popup, "iconPrefab", Child(root, "IconTemplate").AddComponent<UISprite>());
			return root;
		}

		static UIImageButton Button(GameObject parent, string name, string answer)
		{
			GameObject go = Child(parent, name);
			go.AddComponent<BoxCollider>();
			UIImageButton button = go.AddComponent<UIImageButton>();
			button.target = Child(go, "Background").AddComponent<UISprite>();
			ButtonTransponder transponder = go.AddComponent<ButtonTransponder>();
			transponder.mode = ButtonTransponder.ButtonMode.byMessage;
			transponder.trigger = ButtonTransponder.ButtonAction.onClick;
			transponder.msgReceiver = parent;
			transponder.msgCall = answer;
			return button;
		}
	}
}

using UnityEngine;
using static SceneKit;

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

		static GameObject Build()
		{
			RevivePopup popup = Popup<RevivePopup>(PopupType.Revive);
			GameObject root = popup.gameObject;
			HostApp.Set(popup, "title", Child(root, "Title").AddComponent<UILabel>());
			HostApp.Set(popup, "message", Child(root, "Message").AddComponent<UILabel>());
			HostApp.Set(popup, "coinNum", Child(root, "CoinNum").AddComponent<UILabel>());
			HostApp.Set(popup, "gemNum", Child(root, "GemNum").AddComponent<UILabel>());
			PopupButton(popup, "okButton", root, "OKButton", "ConfirmPressed");
			PopupButton(popup, "cancelButton", root, "CancelButton", "CancelPressed");
			HostApp.Set(popup, "itemPanel", Child(root, "ItemPanel").transform);
			HostApp.Set(popup, "iconPrefab", Child(root, "IconTemplate").AddComponent<UISprite>());
			return root;
		}
	}
}

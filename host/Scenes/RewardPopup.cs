using UnityEngine;

namespace Host.Scenes
{
	/// <summary>
	/// The reward popup "Prefabs/Popup/Reward" (PopupType.Reward, which the daily reward and the
	/// friend page show): src/RewardPopup.cs with what it binds: ScreenPlane, Icon, Title, Message,
	/// BottomMessage, the buttons OKButton, CancelButton, CloseButton (UIImageButton with a Label;
	/// a click reaches the popup's ConfirmPressed/CancelPressed/ClosePressed through a
	/// ButtonTransponder) and the draggable strip "Items" whose table "ItemTable" gets one
	/// "Prefabs/Popup/RewardItem" (sprite Icon, label Qty) per rewarded thing. It replaces
	/// InitScene's default message popup at the same path.
	/// </summary>
	public static class RewardPopupPrefab
	{
		public const string ItemPrefab = InitSceneScene.PopupPrefabs + "RewardItem";

		public static void Register()
		{
			Runtime.RegisterPrefab(InitSceneScene.PopupPrefabs + PopupType.Reward, Build);
			Runtime.RegisterPrefab(ItemPrefab, BuildItem);
		}

		static GameObject Child(GameObject parent, string name)
		{
			return InitSceneScene.Child(parent, name);
		}

		static GameObject Build()
		{
			GameObject root = new GameObject(PopupType.Reward.ToString());
			root.AddComponent<UIPanel>();
			RewardPopup popup = root.AddComponent<RewardPopup>();
			HostApp.Set(popup, "screenPlane", Child(root, "ScreenPlane").AddComponent<UISprite>());
			HostApp.Set(popup, "icon", Child(root, "Icon").AddComponent<UISprite>());
			HostApp.Set(popup, "title", Child(root, "Title").AddComponent<UILabel>());
			HostApp.Set(popup, "message", Child(root, "Message").AddComponent<UILabel>());
			HostApp.Set(popup, "bottomMessage", Child(root, "BottomMessage").AddComponent<UILabel>());
			HostApp.Set(popup, "okButton", Button(root, "OKButton", "ConfirmPressed"));
			HostApp.Set(popup, "okButtonLabel", Child(root.transform.Find("OKButton").gameObject, "Label").AddComponent<UILabel>());
			HostApp.Set(popup, "cancelButton", Button(root, "CancelButton", "CancelPressed"));
			HostApp.Set(popup, "cancelButtonLabel", Child(root.transform.Find("CancelButton").gameObject, "Label").AddComponent<UILabel>());
			HostApp.Set(popup, "closeButton", Button(root, "CloseButton", "ClosePressed"));

			GameObject items = Child(root, "Items");
			HostApp.Set(popup, "itemDragPanel", items.AddComponent<UIPanel>());
			HostApp.Set(popup, "itemPanel", Child(items, "ItemTable").AddComponent<UITable>().transform);
			HostApp.Set(popup, "itemPrefab", Resources.Load(ItemPrefab));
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

		static GameObject BuildItem()
		{
			GameObject item = new GameObject("RewardItem");
			Child(item, "Icon").AddComponent<UISprite>();
			Child(item, "Qty").AddComponent<UILabel>();
			return item;
		}
	}
}

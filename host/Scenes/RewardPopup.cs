using UnityEngine;
using static SceneKit;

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

		static GameObject Build()
		{
			RewardPopup popup = Popup<RewardPopup>(PopupType.Reward);
			GameObject root = popup.gameObject;
			HostApp.Set(popup, "icon", Child(root, "Icon").AddComponent<UISprite>());
			HostApp.Set(popup, "title", Child(root, "Title").AddComponent<UILabel>());
			HostApp.Set(popup, "message", Child(root, "Message").AddComponent<UILabel>());
			HostApp.Set(popup, "bottomMessage", Child(root, "BottomMessage").AddComponent<UILabel>());
			PopupButton(popup, "okButton", root, "OKButton", "ConfirmPressed");
			PopupButton(popup, "cancelButton", root, "CancelButton", "CancelPressed");
			HostApp.Set(popup, "closeButton", ImageButton(Button(root, "CloseButton", root, "ClosePressed")));

			GameObject items = Child(root, "Items");
			HostApp.Set(popup, "itemDragPanel", items.AddComponent<UIPanel>());
			HostApp.Set(popup, "itemPanel", Child(items, "ItemTable").AddComponent<UITable>().transform);
			HostApp.Set(popup, "itemPrefab", Resources.Load(ItemPrefab));
			return root;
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

using UnityEngine;
using static SceneKit;

namespace Host.Scenes
{
	/// <summary>
	/// FriendsPage: what FriendPagePanel binds: BackButton (UIButtonEventDispatcher), the player's
	/// code "PlayerCode" and icon "PlayerIcon", "FriendTotal", "NextFriendTotal", the text field
	/// "FriendCodeInput" (InputController with its label) and the table "FriendList" that gets one
	/// "Prefabs/Friends/FriendRow" per friend (label "Code", sprite "Icon").
	/// </summary>
	public static class FriendsPageScene
	{
		public const string FriendRowPrefab = "Prefabs/Friends/FriendRow";

		public static void Register()
		{
			Runtime.RegisterScene(Scene.FriendsPage.ToString(), Build);
			Runtime.RegisterPrefab(FriendRowPrefab, BuildFriendRow);
		}

		static void Build()
		{
			GameObject root = new GameObject("FriendsPage");

			GameObject back = Button(root, "BackButton");
			back.AddComponent<UIButtonEventDispatcher>();

			GameObject input = Button(root, "FriendCodeInput");
			InputController inputController = input.AddComponent<InputController>();
			HostApp.Set(inputController, "label", Child(input, "Label").AddComponent<UILabel>());

			UITable table = DragTable(root, "FriendPanel", "FriendList", 1);

			FriendPagePanel panel = Child(root, "FriendPagePanel").AddComponent<FriendPagePanel>();
			HostApp.Set(panel, "backButton", back);
			HostApp.Set(panel, "giftFriend", Resources.Load(FriendRowPrefab));
			HostApp.Set(panel, "playerFrdCode", Child(root, "PlayerCode").AddComponent<UILabel>());
			HostApp.Set(panel, "playerIcon", Child(root, "PlayerIcon").AddComponent<UISprite>());
			HostApp.Set(panel, "frdTotal", Child(root, "FriendTotal").AddComponent<UILabel>());
			HostApp.Set(panel, "nextFrdTotal", Child(root, "NextFriendTotal").AddComponent<UILabel>());
			HostApp.Set(panel, "inputController", inputController);
			HostApp.Set(panel, "frdList", table);
		}

		/// <summary>
		/// A friend's row: the friend's code "Code" and picture "Icon" on its background.
		/// </summary>
		static GameObject BuildFriendRow()
		{
			GameObject row = new GameObject("FriendRow");
			Child(row, "Code").AddComponent<UILabel>();
			Child(row, "Background").AddComponent<UISprite>();
			Child(row, "Icon").AddComponent<UISprite>();
			return row;
		}
	}
}

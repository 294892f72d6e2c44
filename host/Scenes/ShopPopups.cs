using UnityEngine;

namespace Host.Scenes
{
	/// <summary>
	/// The shop and transfer popups, "Prefabs/Popup/Shop" and "Prefabs/Popup/Transfer" (PopupManager
	/// loads them by PopupType name; InitScene leaves these two to this file), and the shop's package
	/// row "Prefabs/Shop/ShopPackage". Each popup: UIPanel + the popup script on the root, the dimming
	/// "ScreenPlane", and the window "Window" that the popup's TweenScaleWithBounce grows and shrinks
	/// (so a popup hides over a few frames, as the scripts' comments expect). Buttons have a collider
	/// and a ButtonTransponder that sends the popup script's method by message on click.
	/// </summary>
	public static class ShopPopupsScene
	{
		public const string PackagePrefab = "Prefabs/Shop/ShopPackage";

		public static void Register()
		{
			Runtime.RegisterPrefab(InitSceneScene.PopupPrefabs + PopupType.Shop, BuildShop);
			Runtime.RegisterPrefab(InitSceneScene.PopupPrefabs + PopupType.Transfer, BuildTransfer);
			Runtime.RegisterPrefab(PackagePrefab, BuildPackage);
		}

		/// <summary>
		/// Shop: "PackageTable" (UITable of ShopPackage rows), "SpecialPackageSlot" (the limited-time
		/// offer, with its "TimeLabel"), "ShopCoinInfo" (hidden while an offer shows), "FreeGemsButton" (its
		/// "FreeGemsIcon" and "FreeGemsLabel" sprites), "ShopCloseButton", and the shop's music clip.
		/// </summary>
		static GameObject BuildShop()
		{
			GameObject root = new GameObject(PopupType.Shop.ToString());
			root.AddComponent<UIPanel>();
			ShopPopup shop = root.AddComponent<ShopPopup>();
			HostApp.Set(shop, "screenPlane", Child(root, "ScreenPlane").AddComponent<UISprite>());
			GameObject window = Child(root, "Window");
			HostApp.Set(shop, "animationObject", Grow(window));

			HostApp.Set(shop, "packageTable", Child(window, "PackageTable").AddComponent<UITable>());
			HostApp.Set(shop, "shopPackage", ((GameObject)Resources.Load(PackagePrefab)).GetComponent<ShopPackage>());
			GameObject slot = Child(window, "SpecialPackageSlot");
			SpecialPackageSlot special = slot.AddComponent<SpecialPackageSlot>();
			HostApp.Set(special, "timeLabel", Child(slot, "TimeLabel").AddComponent<UILabel>());
			HostApp.Set(shop, "spPackageSlot", special);
			HostApp.Set(shop, "coinInfo", Child(window, "ShopCoinInfo").transform);

			GameObject freeGems = Button(window, "FreeGemsButton", root, "FreeGemPressed");
			HostApp.Set(shop, "freeCoinsBtn", Child(freeGems, "FreeGemsIcon").AddComponent<UISprite>());
			HostApp.Set(shop, "freeCoinsLable", Child(freeGems, "FreeGemsLabel").AddComponent<UISprite>());
			Button(window, "ShopCloseButton", root, "ClosePressed");

			HostApp.Set(shop, "audioClip", new AudioClip("bgm_shop"));
			return root;
		}

		/// <summary>
		/// One package: clicked to buy; "Quantity", "Price" and the currency icon "UnitIcon".
		/// </summary>
		static GameObject BuildPackage()
		{
			GameObject root = new GameObject("ShopPackage");
			root.AddComponent<BoxCollider>();
			ShopPackage package = root.AddComponent<ShopPackage>();
			HostApp.Set(package, "quantityLabel", Child(root, "Quantity").AddComponent<UILabel>());
			HostApp.Set(package, "priceLabel", Child(root, "Price").AddComponent<UILabel>());
			HostApp.Set(package, "unitIcon", Child(root, "UnitIcon").AddComponent<UISprite>());
			return root;
		}

		/// <summary>
		/// Transfer: "TransferTitle", "TransferMessage", the balances "CurrentCoins" and "CurrentGems",
		/// the rates "TransferGems" and "TransferCoins", the rising effects "GemEffect" and
		/// "CoinEffect" (TweenPosition + TweenColor), the buttons "TransferButton" (1 gem),
		/// "TransferX10Button", "GetGemsButton" and "TransferCloseButton". The transfer buttons are
		/// UIImageButtons whose "Background", "Label" and "Gem" the popup greys.
		/// </summary>
		static GameObject BuildTransfer()
		{
			GameObject root = new GameObject(PopupType.Transfer.ToString());
			root.AddComponent<UIPanel>();
			TransferPopup popup = root.AddComponent<TransferPopup>();
			HostApp.Set(popup, "screenPlane", Child(root, "ScreenPlane").AddComponent<UISprite>());
			GameObject window = Child(root, "Window");
			HostApp.Set(popup, "animationObject", Grow(window));

			HostApp.Set(popup, "title", Child(window, "TransferTitle").AddComponent<UILabel>());
			HostApp.Set(popup, "message", Child(window, "TransferMessage").AddComponent<UILabel>());
			HostApp.Set(popup, "currentCookie", Child(window, "CurrentCoins").AddComponent<UILabel>());
			HostApp.Set(popup, "currentGems", Child(window, "CurrentGems").AddComponent<UILabel>());
			HostApp.Set(popup, "transferCookie", Child(window, "TransferCoins").AddComponent<UILabel>());
			HostApp.Set(popup, "transferGem", Child(window, "TransferGems").AddComponent<UILabel>());
			HostApp.Set(popup, "transferCookieEffect", Effect(window, "CoinEffect"));
			HostApp.Set(popup, "transferGemEffect", Effect(window, "GemEffect"));

			GameObject ok = Button(window, "TransferButton", root, "TransferPressed");
			HostApp.Set(popup, "okButton", ImageButton(ok));
			HostApp.Set(popup, "okButtonLabel", Child(ok, "Label").AddComponent<UILabel>());
			HostApp.Set(popup, "okBtnGem", Child(ok, "Gem").AddComponent<UISprite>());
			GameObject x10 = Button(window, "TransferX10Button", root, "TransferX10Pressed");
			HostApp.Set(popup, "x10Button", ImageButton(x10));
			HostApp.Set(popup, "x10ButtonLabel", Child(x10, "Label").AddComponent<UILabel>());
			HostApp.Set(popup, "x10Btngem", Child(x10, "Gem").AddComponent<UISprite>());
			HostApp.Set(popup, "freeGemButton", ImageButton(Button(window, "GetGemsButton", root, "GetGemsPressed")));
			HostApp.Set(popup, "closeButton", ImageButton(Button(window, "TransferCloseButton", root, "ClosePressed")));
			return root;
		}

		/// <summary>
		/// The popup window's grow-in tween (started by the popup's Show and Hide), off until then.
		/// </summary>
		static TweenScaleWithBounce Grow(GameObject window)
		{
			TweenScaleWithBounce tween = window.AddComponent<TweenScaleWithBounce>();
			tween.from = Vector3.zero;
			tween.to = Vector3.one;
			tween.duration = 0.3f;
			tween.bounceVolume = 0.2f;
			tween.enabled = false;
			return tween;
		}

		static UILabel Effect(GameObject parent, string name)
		{
			GameObject go = Child(parent, name);
			UILabel label = go.AddComponent<UILabel>();
			go.AddComponent<TweenPosition>().enabled = false;
			TweenColor color = go.AddComponent<TweenColor>();
			color.to = new Color(1f, 1f, 1f, 0f);
			color.enabled = false;
			return label;
		}

		static UIImageButton ImageButton(GameObject button)
		{
			UIImageButton image = button.AddComponent<UIImageButton>();
			image.target = Child(button, "Background").AddComponent<UISprite>();
			return image;
		}

		/// <summary>
		/// A tappable child whose click sends method to receiver.
		/// </summary>
		static GameObject Button(GameObject parent, string name, GameObject receiver, string method)
		{
			GameObject button = Child(parent, name);
			button.AddComponent<BoxCollider>();
			ButtonTransponder transponder = button.AddComponent<ButtonTransponder>();
			transponder.mode = ButtonTransponder.ButtonMode.byMessage;
			transponder.trigger = ButtonTransponder.ButtonAction.onClick;
			transponder.msgReceiver = receiver;
			transponder.msgCall = method;
			return button;
		}

		static GameObject Child(GameObject parent, string name)
		{
			return InitSceneScene.Child(parent, name);
		}
	}
}

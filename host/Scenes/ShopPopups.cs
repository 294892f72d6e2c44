using UnityEngine;
using static SceneKit;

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
			ShopPopup shop = Popup<ShopPopup>(PopupType.Shop);
			GameObject root = shop.gameObject;
			GameObject window = Window(shop);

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
			TransferPopup popup = Popup<TransferPopup>(PopupType.Transfer);
			GameObject root = popup.gameObject;
			GameObject window = Window(popup);

			HostApp.Set(popup, "title", Child(window, "TransferTitle").AddComponent<UILabel>());
			HostApp.Set(popup, "message", Child(window, "TransferMessage").AddComponent<UILabel>());
			HostApp.Set(popup, "currentCookie", Child(window, "CurrentCoins").AddComponent<UILabel>());
			HostApp.Set(popup, "currentGems", Child(window, "CurrentGems").AddComponent<UILabel>());
			HostApp.Set(popup, "transferCookie", Child(window, "TransferCoins").AddComponent<UILabel>());
			HostApp.Set(popup, "transferGem", Child(window, "TransferGems").AddComponent<UILabel>());
			HostApp.Set(popup, "transferCookieEffect", Effect(window, "CoinEffect"));
			HostApp.Set(popup, "transferGemEffect", Effect(window, "GemEffect"));

			GameObject ok = PopupButton(popup, "okButton", window, "TransferButton", "TransferPressed");
			HostApp.Set(popup, "okBtnGem", Child(ok, "Gem").AddComponent<UISprite>());
			GameObject x10 = PopupButton(popup, "x10Button", window, "TransferX10Button", "TransferX10Pressed");
			HostApp.Set(popup, "x10Btngem", Child(x10, "Gem").AddComponent<UISprite>());
			HostApp.Set(popup, "freeGemButton", ImageButton(Button(window, "GetGemsButton", root, "GetGemsPressed")));
			HostApp.Set(popup, "closeButton", ImageButton(Button(window, "TransferCloseButton", root, "ClosePressed")));
			return root;
		}

		/// <summary>
		/// The popup's "Window" with the grow-in tween the popup binds as animationObject (started by
		/// the popup's Show and Hide), off until then.
		/// </summary>
		static GameObject Window(Component popup)
		{
			GameObject window = Child(popup.gameObject, "Window");
			TweenScaleWithBounce tween = window.AddComponent<TweenScaleWithBounce>();
			tween.from = Vector3.zero;
			tween.to = Vector3.one;
			tween.duration = 0.3f;
			tween.bounceVolume = 0.2f;
			tween.enabled = false;
			HostApp.Set(popup, "animationObject", tween);
			return window;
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
	}
}

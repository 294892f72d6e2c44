using System;
using System.Collections.Generic;
using Muneris.VirtualStore;
using UnityEngine;
using static SceneKit;

namespace Host.Scenes
{
	/// <summary>
	/// InitScene: the Manager object (also registered as the prefab "Prefabs/Core/Manager" that
	/// Manager.LoadManager instantiates when a scene starts without it), and the default popup
	/// prefabs "Prefabs/Popup/&lt;PopupType name&gt;": the message popup for every PopupType except the
	/// ones other files build (Shop, Transfer, Revive) and TutorialPopup (the paged tutorial popup).
	/// A builder registering its own popup at the same path later replaces the default.
	/// </summary>
	public static class InitSceneScene
	{
		public const string ManagerPrefab = "Prefabs/Core/Manager";
		public const string PopupPrefabs = "Prefabs/Popup/";
		static readonly string[] BuiltElsewhere = { "Shop", "Transfer", "Revive" };

		public static void Register()
		{
			Runtime.RegisterScene("InitScene", Build);
			Runtime.RegisterPrefab(ManagerPrefab, BuildManager);
			foreach (string name in Enum.GetNames(typeof(PopupType)))
			{
				if (Array.IndexOf(BuiltElsewhere, name) >= 0) continue;
				string type = name;
				if (type == PopupType.TutorialPopup.ToString())
					Runtime.RegisterPrefab(PopupPrefabs + type, () => BuildTutorialPopup(type));
				else
					Runtime.RegisterPrefab(PopupPrefabs + type, () => BuildMessagePopup(type, type != PopupType.LoadingIAP.ToString()));
			}
		}

		static void Build()
		{
			BuildManager();
		}

		/// <summary>
		/// "Manager": on the root what Manager fetches with GetComponent (PanelManager, PopupManager,
		/// M3Wrapper); on children what it fetches with GetComponentInChildren. Manager itself is
		/// added last, so the components it reaches in its Awake are there and awake before it.
		/// </summary>
		public static GameObject BuildManager()
		{
			GameObject root = new GameObject("Manager");

			GameObject profile = Child(root, "Profile");
			profile.AddComponent<UserProfileManager>();
			profile.AddComponent<DailyRewardManager>();
			profile.AddComponent<AchievementManager>();
			profile.AddComponent<VersionControl>();
			profile.AddComponent<EnergyControl>();

			GameObject config = Child(root, "Configuration");
			config.AddComponent<GameConfiguration>();
			config.AddComponent<LevelConfiguration>();
			config.AddComponent<EnvUnitConfiguration>();
			config.AddComponent<ArmyUnitConfiguration>();
			config.AddComponent<SpecialAttackConfiguration>();
			config.AddComponent<ItemConfiguration>();
			config.AddComponent<DungeonConfiguration>();
			StockStore(config.AddComponent<PackageConfiguration>());
			config.AddComponent<GiftConfiguration>();
			config.AddComponent<TutorialConfiguration>();
			config.AddComponent<AchievementConfiguration>();

			GameObject network = Child(root, "Network");
			network.AddComponent<NetworkEventManager>();
			network.AddComponent<RequestManager>();
			network.AddComponent<ResponseManager>();

			Child(root, "Facebook").AddComponent<FacebookWrapper>();

			root.AddComponent<PanelManager>();
			root.AddComponent<PopupManager>();
			root.AddComponent<M3Wrapper>();
			root.AddComponent<Manager>();
			return root;
		}

		/// <summary>
		/// The store's side, as its server's catalogue: the Muneris store gets a product package for
		/// each package of the package configuration (id and price; "gems" and/or "cookies" by unitType).
		/// </summary>
		static void StockStore(PackageConfiguration config)
		{
			List<ProductPackage> packages = new List<ProductPackage>();
			foreach (PackageConfiguration.PackageType type in Enum.GetValues(typeof(PackageConfiguration.PackageType)))
				foreach (Definition def in config.GetPackageListByType(type))
				{
					string unit = def.GetAttributeValue("unitType");
					List<ProductPackageBundle> bundles = new List<ProductPackageBundle>();
					if (unit == "Coins" || unit == "Both")
						bundles.Add(new ProductPackageBundle(new Product("cookies"), int.Parse(def.GetAttributeValue(unit == "Both" ? "qtyCoins" : "quantity"))));
					if (unit == "Gems" || unit == "Both")
						bundles.Add(new ProductPackageBundle(new Product("gems"), int.Parse(def.GetAttributeValue(unit == "Both" ? "qtyGems" : "quantity"))));
					packages.Add(new ProductPackage(def.Key, def.Key, def.GetAttributeValue("price"), bundles));
				}
			VirtualStore.SetProductPackages(packages);
		}

		/// <summary>
		/// The message popup: Title, Message, ImageText, Icon, and the buttons OKButton, CancelButton and
		/// CloseButton (each with a Label), which a click answers through ButtonTransponder. The loading
		/// popup has no buttons.
		/// </summary>
		public static GameObject BuildMessagePopup(string name, bool buttons)
		{
			GameObject root = new GameObject(name);
			MessagePopup popup = root.AddComponent<MessagePopup>();
			HostApp.Set(popup, "title", Child(root, "Title").AddComponent<UILabel>());
			HostApp.Set(popup, "message", Child(root, "Message").AddComponent<UILabel>());
			HostApp.Set(popup, "imageText", Child(root, "ImageText").AddComponent<UILabel>());
			HostApp.Set(popup, "icon", Child(root, "Icon").AddComponent<UISprite>());
			if (buttons)
			{
				ButtonTransponder ok = DelegateButton(root, "OKButton");
				HostApp.Set(popup, "okButton", ok);
				HostApp.Set(popup, "okButtonLabel", Child(ok.gameObject, "Label").AddComponent<UILabel>());
				ButtonTransponder cancel = DelegateButton(root, "CancelButton");
				HostApp.Set(popup, "cancelButton", cancel);
				HostApp.Set(popup, "cancelButtonLabel", Child(cancel.gameObject, "Label").AddComponent<UILabel>());
				ButtonTransponder close = DelegateButton(root, "CloseButton");
				HostApp.Set(popup, "closeButton", close);
				HostApp.Set(popup, "closeButtonLabel", Child(close.gameObject, "Label").AddComponent<UILabel>());
			}
			return root;
		}

		/// <summary>
		/// The tutorial popup: Title, Message, NextButton and CloseButton.
		/// </summary>
		public static GameObject BuildTutorialPopup(string name)
		{
			GameObject root = new GameObject(name);
			TutorialPopup popup = root.AddComponent<TutorialPopup>();
			HostApp.Set(popup, "title", Child(root, "Title").AddComponent<UILabel>());
			HostApp.Set(popup, "message", Child(root, "Message").AddComponent<UILabel>());
			HostApp.Set(popup, "nextButton", DelegateButton(root, "NextButton"));
			HostApp.Set(popup, "closeButton", DelegateButton(root, "CloseButton"));
			return root;
		}
	}
}

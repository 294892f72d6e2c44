using UnityEngine;
using static SceneKit;

namespace Host.Scenes
{
	/// <summary>
	/// UpgradeMenu: the header (UpgradePanel: stage label, energy cost, ContinueButton, BackButton),
	/// coins and gems (CoinInfo, BuyCoinsButton, BuyGemsButton, GemsToCoinsButton) and the tab host "UpgradeTabHost"
	/// with the tabs HeroTab, SupportTab, ItemTab (UITab + UIButton + the tab's UITabController),
	/// each showing the rows of its panel's table. The row prefabs "Prefabs/Upgrade/&lt;Name&gt;Row"
	/// hold the Upgrade*Button on their child "UpgradeButton". UITabHost is added after the tab
	/// controllers, so it starts after them.
	/// </summary>
	public static class UpgradeMenuScene
	{
		const string Rows = "Prefabs/Upgrade/";

		public static void Register()
		{
			Runtime.RegisterScene(Scene.UpgradeMenu.ToString(), Build);
			Runtime.RegisterPrefab(Rows + "HeroRow", () => Row<UpgradeHeroButton>("HeroRow", true));
			Runtime.RegisterPrefab(Rows + "SPRow", () => Row<UpgradeSPButton>("SPRow", false));
			Runtime.RegisterPrefab(Rows + "CreatureRow", () => Row<UpgradeCreatureButton>("CreatureRow", true));
			Runtime.RegisterPrefab(Rows + "SupportRow", () => Row<UpgradeSupportButton>("SupportRow", false));
			Runtime.RegisterPrefab(Rows + "ItemRow", () => Row<UpgradeItemButton>("ItemRow", false));
		}

		static void Build()
		{
			GameObject root = new GameObject("UpgradeMenu");
			BuildSoundControl(root, "bgm_upgrade");

			GameObject header = Child(root, "UpgradePanel");
			UpgradePanel upgradePanel = header.AddComponent<UpgradePanel>();
			HostApp.Set(upgradePanel, "continueButton", Button(header, "ContinueButton").AddComponent<UIButtonEventDispatcher>());
			HostApp.Set(upgradePanel, "backButton", Button(header, "BackButton").AddComponent<UIButtonEventDispatcher>());
			StageHeader(upgradePanel, header);

			Counters(root);

			// The tab host's panel owns every row (UpgradeButton finds the host through it).
			GameObject hostObject = Child(root, "UpgradeTabHost");
			hostObject.AddComponent<UIPanel>();
			UIDragPanelContents dragArea = Child(hostObject, "DragArea").AddComponent<UIDragPanelContents>();

			UITab heroTab = Tab<UpgradeHero>(hostObject, "Hero");
			HostApp.Set(heroTab.TabController, "upgardeHeroItem", Resources.Load(Rows + "HeroRow"));
			HostApp.Set(heroTab.TabController, "upgradeSPItem", Resources.Load(Rows + "SPRow"));
			UITab supportTab = Tab<UpgradeSupport>(hostObject, "Support");
			HostApp.Set(supportTab.TabController, "upgradeCreatureItem", Resources.Load(Rows + "CreatureRow"));
			HostApp.Set(supportTab.TabController, "upgradeSupportItem", Resources.Load(Rows + "SupportRow"));
			UITab itemTab = Tab<UpgradeItem>(hostObject, "Item");
			HostApp.Set(itemTab.TabController, "upgradeItem", Resources.Load(Rows + "ItemRow"));

			UITabHost tabHost = hostObject.AddComponent<UITabHost>();
			HostApp.Set(tabHost, "defaultTab", heroTab);
			HostApp.Set(tabHost, "currentDraggablePanel", dragArea);
			foreach (UITab tab in new[] { heroTab, supportTab, itemTab })
			{
				HostApp.Set(tab, "tabHost", tabHost);
				HostApp.Set(tab.TabController, "tabHost", tabHost);
			}

			ShopButton(root, "BuyCoinsButton", BuyUnit.Coins, tabHost);
			ShopButton(root, "BuyGemsButton", BuyUnit.Gems, tabHost);
			ShopButton(root, "GemsToCoinsButton", BuyUnit.Gems, tabHost, PopupType.Transfer);
		}

		/// <summary>
		/// A BuyButton opening the shop on the packages of that unit (or the popup of that type).
		/// </summary>
		static void ShopButton(GameObject root, string name, BuyUnit unit, UITabHost tabHost, PopupType type = PopupType.Shop)
		{
			BuyButton buy = Button(root, name).AddComponent<BuyButton>();
			HostApp.Set(buy, "popupType", type);
			HostApp.Set(buy, "buyUnit", unit);
			HostApp.Set(buy, "tabHost", tabHost);
		}

		/// <summary>
		/// "&lt;name&gt;Tab": the tab button (icon, label) carrying UITab, UIButton and the tab
		/// controller; "&lt;name&gt;Panel": its scrolling panel with the table "&lt;name&gt;Table".
		/// </summary>
		static UITab Tab<T>(GameObject hostObject, string name) where T : UITabController
		{
			GameObject tabObject = Button(hostObject, name + "Tab");
			UISprite tabIcon = Child(tabObject, "Icon").AddComponent<UISprite>();
			UILabel tabLabel = Child(tabObject, "Label").AddComponent<UILabel>();
			tabObject.AddComponent<UIButton>();
			UITab tab = tabObject.AddComponent<UITab>();

			UITable table = DragTable(hostObject, name + "Panel", name + "Table", 1);

			T controller = tabObject.AddComponent<T>();
			HostApp.Set(controller, "tabIcon", tabIcon);
			HostApp.Set(controller, "tabLabel", tabLabel);
			HostApp.Set(controller, "addTarget", table);
			HostApp.Set(tab, "panel", table.transform.parent.GetComponent<UIPanel>());
			tab.TabController = controller;
			return tab;
		}

		/// <summary>
		/// A row: its child "UpgradeButton" (clicked to upgrade) with the labels of the shared
		/// button and, for heroes and creatures, health and attack.
		/// </summary>
		static GameObject Row<T>(string name, bool health) where T : UpgradeButton
		{
			GameObject row = new GameObject(name);
			GameObject buttonObject = Button(row, "UpgradeButton");
			T button = buttonObject.AddComponent<T>();
			HostApp.Set(button, "nameLabel", Child(row, "Name").AddComponent<UILabel>());
			HostApp.Set(button, "icon", Child(row, "Icon").AddComponent<UISprite>());
			HostApp.Set(button, "buttonLabel", Child(buttonObject, "Label").AddComponent<UILabel>());
			HostApp.Set(button, "levelLabel", Child(row, "Level").AddComponent<UILabel>());
			HostApp.Set(button, "buyAmountLabel", Child(buttonObject, "Price").AddComponent<UILabel>());
			HostApp.Set(button, "buyUnitSprite", Child(buttonObject, "Unit").AddComponent<UISprite>());
			HostApp.Set(button, "lockIcon", Child(row, "Lock").AddComponent<UISprite>());
			HostApp.Set(button, "lockLabel", Child(row, "LockLabel").AddComponent<UILabel>());
			if (health)
			{
				HostApp.Set(button, "healthIcon", Child(row, "HealthIcon").AddComponent<UISprite>());
				HostApp.Set(button, "healthText", Child(row, "Health").AddComponent<UILabel>());
			}
			if (health || typeof(T) == typeof(UpgradeSPButton))
			{
				HostApp.Set(button, "atkIcon", Child(row, "AtkIcon").AddComponent<UISprite>());
				HostApp.Set(button, "atkText", Child(row, "Atk").AddComponent<UILabel>());
			}
			if (typeof(T) == typeof(UpgradeItemButton))
			{
				HostApp.Set(button, "qtyText", Child(row, "Qty").AddComponent<UILabel>());
			}
			return row;
		}
	}
}

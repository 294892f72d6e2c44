/*
 * Builds the SelectionMenu scene and the Slot and Cell prefabs it fills its slots and tables from,
 * registering all three with Runtime. Build makes the Next and Back buttons first, then the
 * intro's SelectionMenu, the SlotController and the SelectionController, and sets their private
 * fields by name through HostApp.Set. The slot and cell templates are loaded with Resources.Load
 * under the same paths Register binds to BuildSlot and BuildCell. The one Next dispatcher is
 * handed to both the intro menu and the selection controller.
 */
using UnityEngine;
using static SceneKit;

namespace Host.Scenes
{
	/// <summary>
	/// SelectionMenu: the stage intro (SelectionMenu: intro text, coin and gem award, the hero
	/// models Hero1Model..Hero3Model, HeroInfo), the selection (SlotController on "Slots", then
	/// SelectionController on "Selection", so the slots start first: Title, StageLabel, EPIcon,
	/// EPLabel, the tables ScrollTable / SlideTable of the panels ScrollPanel / SlidePanel,
	/// InfoPanel, BackButton, NextButton, which the intro shares), and the item drawer "ItemDrawer"
	/// opened by "ItemDrawerButton". Prefabs: "Prefabs/Selection/Slot", "Prefabs/Selection/Cell".
	/// </summary>
	public static class SelectionMenuScene
	{
		/// <summary>
		/// Each path is both a key given to RegisterPrefab and the path later passed to
		/// Resources.Load, so renaming it changes both ends at once.
		/// </summary>
		const string SlotPrefab = "Prefabs/Selection/Slot";
		const string CellPrefab = "Prefabs/Selection/Cell";

		public static void Register()
		{
			Runtime.RegisterScene(Scene.SelectionMenu.ToString(), Build);
			Runtime.RegisterPrefab(SlotPrefab, BuildSlot);
			Runtime.RegisterPrefab(CellPrefab, BuildCell);
		}

		static void Build()
		{
			GameObject root = new GameObject("SelectionMenu");
			// Created once and shared: next goes to both SelectionMenu and SelectionController,
			// back only to SelectionController.
			UIButtonEventDispatcher next = Button(root, "NextButton").AddComponent<UIButtonEventDispatcher>();
			UIButtonEventDispatcher back = Button(root, "BackButton").AddComponent<UIButtonEventDispatcher>();

			GameObject intro = Child(root, "Intro");
			SelectionMenu menu = intro.AddComponent<SelectionMenu>();
			HostApp.Set(menu, "stageIntro", Child(intro, "StageIntro").AddComponent<UILabel>());
			GameObject coins = Child(intro, "CoinsAward");
			HostApp.Set(menu, "coinsIcon", Child(coins, "CoinsIcon").AddComponent<UISprite>());
			HostApp.Set(menu, "coinsLabel", Child(coins, "CoinsLabel").AddComponent<UILabel>());
			GameObject gems = Child(intro, "GemsAward");
			HostApp.Set(menu, "gemsIcon", Child(gems, "GemsIcon").AddComponent<UISprite>());
			HostApp.Set(menu, "gemsLabel", Child(gems, "GemsLabel").AddComponent<UILabel>());
			Transform[] models = new Transform[3];
			// The names are one-based while the array stays zero-based: index 0 holds Hero1Model
			// and index 2 holds Hero3Model.
			for (int i = 0; i < models.Length; i++) models[i] = Child(intro, "Hero" + (i + 1) + "Model").transform;
			HostApp.Set(menu, "heroModel", models);
			GameObject heroInfo = Child(intro, "HeroInfo");
			HostApp.Set(menu, "heroInfo", heroInfo.transform);
			HostApp.Set(menu, "attackLabel", Child(heroInfo, "Attack").AddComponent<UILabel>());
			HostApp.Set(menu, "healthLabel", Child(heroInfo, "Health").AddComponent<UILabel>());
			HostApp.Set(menu, "nextButtonDispatcher", next);

			GameObject slots = Child(root, "Slots");
			// Made before the selection controller so that the same instance can be set as that
			// controller's slotController below.
			SlotController slotController = slots.AddComponent<SlotController>();
			HostApp.Set(slotController, "slotGroup", Child(slots, "SlotGroup").transform);
			// Resources.Load returns a plain Object, so it is cast to GameObject before the Slot
			// that BuildSlot put on the prefab root is taken as the template.
			HostApp.Set(slotController, "slotPrefab", ((GameObject)Resources.Load(SlotPrefab)).GetComponent<Slot>());

			GameObject selection = Child(root, "Selection");
			SelectionController controller = selection.AddComponent<SelectionController>();
			HostApp.Set(controller, "titleLabel", Child(selection, "Title").AddComponent<UILabel>());
			StageHeader(controller, selection);
			HostApp.Set(controller, "countDownMessage", Child(selection, "CountDown").AddComponent<UILabel>());
			HostApp.Set(controller, "slotController", slotController);
			GameObject scrollPanel = Child(selection, "ScrollPanel");
			GameObject slidePanel = Child(selection, "SlidePanel");
			HostApp.Set(controller, "scrollPanel", scrollPanel.transform);
			HostApp.Set(controller, "slidePanel", slidePanel.transform);
			HostApp.Set(controller, "scrollTableController", Table(scrollPanel, "ScrollTable"));
			// GetComponentInChildren searches scrollPanel and its children, so it finds the
			// controller that Table just put on ScrollTable; run before that line, it would set
			// null.
			HostApp.Set(controller, "tableController", scrollPanel.GetComponentInChildren<SelectTableController>());  // the inspector value PVP keeps
			HostApp.Set(controller, "slideTableController", Table(slidePanel, "SlideTable"));
			HostApp.Set(controller, "backButtonDispatcher", back);
			HostApp.Set(controller, "nextButtonDispatcher", next);

			GameObject info = Child(selection, "InfoPanel");
			InfoPanel infoPanel = info.AddComponent<InfoPanel>();
			HostApp.Set(infoPanel, "icon", Child(info, "Icon").AddComponent<UISprite>());
			HostApp.Set(infoPanel, "nameLabel", Child(info, "Name").AddComponent<UILabel>());
			HostApp.Set(infoPanel, "descLabel", Child(info, "Desc").AddComponent<UILabel>());
			HostApp.Set(infoPanel, "attackLabel", Child(info, "Attack").AddComponent<UILabel>());
			HostApp.Set(infoPanel, "healthLabel", Child(info, "Health").AddComponent<UILabel>());
			HostApp.Set(controller, "infoPanel", infoPanel);
			info.SetActive(false);      // shown once a cell is picked

			GameObject drawer = Child(root, "ItemDrawer");
			ItemPanel itemPanel = drawer.AddComponent<ItemPanel>();
			// Moves the drawer from its local origin to 120 units up over 0.3 seconds. It stays
			// disabled until something starts it, and when it finishes, FinishTweenItemPanel is
			// sent to the drawer, which also holds ItemPanel.
			TweenPosition tween = drawer.AddComponent<TweenPosition>();
			tween.from = Vector3.zero;
			tween.to = new Vector3(0f, 120f, 0f);
			tween.duration = 0.3f;
			tween.eventReceiver = drawer;
			tween.callWhenFinished = "FinishTweenItemPanel";
			tween.enabled = false;
			HostApp.Set(itemPanel, "panelTweenPosition", tween);
			// A click sends OnReleaseItemButton to the drawer object, where ItemPanel receives it.
			Button(drawer, "ItemDrawerButton", drawer, "OnReleaseItemButton");
		}

		/// <summary>
		/// Used for both ScrollTable and SlideTable: each gets its own UITable and
		/// SelectTableController, with the Cell prefab's SelectTableCell as the template for its
		/// cells.
		/// </summary>
		static SelectTableController Table(GameObject panel, string name)
		{
			GameObject tableObject = Child(panel, name);
			tableObject.AddComponent<UITable>();
			SelectTableController table = tableObject.AddComponent<SelectTableController>();
			HostApp.Set(table, "cellPrefab", ((GameObject)Resources.Load(CellPrefab)).GetComponent<SelectTableCell>());
			return table;
		}

		/// <summary>
		/// A slot: its button "SlotButton" (UIImageButton over the sprite "Icon", clicked through a
		/// UIButtonEventDispatcher) and the cancel mark "Cancel".
		/// </summary>
		static GameObject BuildSlot()
		{
			GameObject root = new GameObject("Slot");
			Slot slot = root.AddComponent<Slot>();
			// Slot's public animation field gets an Animation on the same root object.
			slot.animation = root.AddComponent<Animation>();
			GameObject buttonObject = Button(root, "SlotButton");
			UIImageButton imageButton = buttonObject.AddComponent<UIImageButton>();
			// The Icon sprite is what the image button swaps as its state changes, not a sprite on
			// the button object itself.
			imageButton.target = Child(buttonObject, "Icon").AddComponent<UISprite>();
			buttonObject.AddComponent<UIButtonEventDispatcher>();
			HostApp.Set(slot, "slotButton", imageButton);
			HostApp.Set(slot, "cancel", Child(root, "Cancel").AddComponent<UISprite>());
			return root;
		}

		/// <summary>
		/// A table cell "Cell" (clicked): its icon, value label and lock mark.
		/// </summary>
		static GameObject BuildCell()
		{
			GameObject root = new GameObject("Cell");
			// The collider is what lets the cell receive the click its controller reacts to.
			root.AddComponent<BoxCollider>();
			SelectTableCell cell = root.AddComponent<SelectTableCell>();
			HostApp.Set(cell, "icon", Child(root, "Icon").AddComponent<UISprite>());
			HostApp.Set(cell, "valueLabel", Child(root, "Value").AddComponent<UILabel>());
			HostApp.Set(cell, "lockIcon", Child(root, "Lock").AddComponent<UISprite>());
			return root;
		}
	}
}

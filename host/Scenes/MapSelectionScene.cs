using UnityEngine;
using static SceneKit;

namespace Host.Scenes
{
	/// <summary>
	/// MapSelection: what MapPanel binds (BackButton, ContinueButton, RewardButton, the dungeon
	/// buttons "Map1".."Map3" with UIImageButton, the draggable "StagePopup" holding the table
	/// "Stages" and "StageName", the table "BonusStages", StageArrow, NewLabel, PVPAlert, PVPArrow),
	/// the energy meter "EPBar" and the LobbyButton. The stage button prefabs
	/// "Prefabs/Map/StageButton" (labels "Level" and "EPLabel", sprite "icon") and
	/// "Prefabs/Map/BonusStageButton" (children Cooldown, Lock, EPLabel, icon) are what MapPanel
	/// instantiates; it names the stage buttons by their level ("001"...) and the bonus ones by
	/// their index ("000"...).
	/// </summary>
	public static class MapSelectionScene
	{
		public const string StageButtonPrefab = "Prefabs/Map/StageButton";
		public const string BonusStageButtonPrefab = "Prefabs/Map/BonusStageButton";
		const int MapButtons = 3;

		public static void Register()
		{
			Runtime.RegisterScene(Scene.MapSelection.ToString(), Build);
			Runtime.RegisterPrefab(StageButtonPrefab, BuildStageButton);
			Runtime.RegisterPrefab(BonusStageButtonPrefab, BuildBonusStageButton);
		}

		static void Build()
		{
			GameObject root = new GameObject("MapSelection");

			GameObject back = Button(root, "BackButton");
			Child(back, "Background").AddComponent<UISprite>();
			back.AddComponent<BackButton>();
			GameObject next = Button(root, "ContinueButton");
			next.AddComponent<ContinueButton>();
			GameObject reward = Button(root, "RewardButton");
			reward.AddComponent<UIButtonEventDispatcher>();

			GameObject[] maps = new GameObject[MapButtons];
			for (int i = 0; i < maps.Length; i++)
			{
				maps[i] = Button(root, "Map" + (i + 1));
				UIImageButton image = maps[i].AddComponent<UIImageButton>();
				image.target = Child(maps[i], "Image").AddComponent<UISprite>();
				maps[i].AddComponent<UIButtonEventDispatcher>();
			}

			UITable stages = DragTable(root, "StagePopup", "Stages", 5);
			GameObject popup = stages.transform.parent.gameObject;
			UILabel stageName = Child(popup, "StageName").AddComponent<UILabel>();
			UITable bonusStages = Child(root, "BonusStages").AddComponent<UITable>();

			GameObject newLabel = Child(root, "NewLabel");
			newLabel.AddComponent<UILabel>();

			LobbyButton lobby = Button(root, "LobbyButton").AddComponent<LobbyButton>();
			lobby.glow = Child(lobby.gameObject, "Glow").AddComponent<UISprite>();

			GameObject epBarObject = Child(root, "EPBar");
			EPBar epBar = epBarObject.AddComponent<EPBar>();
			HostApp.Set(epBar, "currentEnergy", Child(epBarObject, "CurrentEnergy").AddComponent<UILabel>());
			HostApp.Set(epBar, "maxEnergy", Child(epBarObject, "MaxEnergy").AddComponent<UILabel>());
			HostApp.Set(epBar, "warningIcon", Child(epBarObject, "WarningIcon").AddComponent<UISprite>());
			HostApp.Set(epBar, "energyBar", Child(epBarObject, "EnergyBar").AddComponent<UIFilledSprite>());
			HostApp.Set(epBar, "nextEPTime", Child(epBarObject, "NextEPTime").AddComponent<UILabel>());

			MapPanel map = Child(root, "MapPanel").AddComponent<MapPanel>();
			HostApp.Set(map, "backButton", back);
			HostApp.Set(map, "continueButton", next);
			HostApp.Set(map, "rewardButton", reward);
			HostApp.Set(map, "mapButtons", maps);
			HostApp.Set(map, "popup", popup);
			HostApp.Set(map, "stageButtonPrefab", Resources.Load(StageButtonPrefab));
			HostApp.Set(map, "stageButtonParent", stages.transform);
			HostApp.Set(map, "bonusStageButtonPrefab", Resources.Load(BonusStageButtonPrefab));
			HostApp.Set(map, "bonusStageButtonParent", bonusStages.transform);
			HostApp.Set(map, "stageName", stageName);
			HostApp.Set(map, "stageArrow", Child(root, "StageArrow").transform);
			HostApp.Set(map, "newLabel", newLabel.transform);
			HostApp.Set(map, "pvpAlert", Child(root, "PVPAlert").AddComponent<PVPAlert>());
			HostApp.Set(map, "pvpArrow", Child(root, "PVPArrow").AddComponent<UISprite>());
			HostApp.Set(map, "lobbyButton", lobby.gameObject);
		}

		/// <summary>
		/// A stage button: the level number label "Level", the energy cost label "EPLabel" and its
		/// energy icon "icon".
		/// </summary>
		static GameObject BuildStageButton()
		{
			GameObject button = new GameObject("StageButton");
			button.AddComponent<BoxCollider>();
			Child(button, "Level").AddComponent<UILabel>();
			Child(button, "EPLabel").AddComponent<UILabel>();
			Child(button, "icon").AddComponent<UISprite>();
			button.AddComponent<UIButton>();
			button.AddComponent<UIButtonEventDispatcher>();
			return button;
		}

		/// <summary>
		/// A bonus stage button: the cooldown label "Cooldown", the lock "Lock" (hidden until
		/// locked), the energy cost "EPLabel" and its icon "icon".
		/// </summary>
		static GameObject BuildBonusStageButton()
		{
			GameObject button = new GameObject("BonusStageButton");
			button.AddComponent<BoxCollider>();
			Child(button, "Cooldown").AddComponent<UILabel>();
			GameObject lockImage = Child(button, "Lock");
			lockImage.AddComponent<UISprite>();
			lockImage.SetActive(false);
			Child(button, "EPLabel").AddComponent<UILabel>();
			Child(button, "icon").AddComponent<UISprite>();
			button.AddComponent<UIButton>();
			button.AddComponent<UIButtonEventDispatcher>();
			return button;
		}
	}
}

using HutongGames.PlayMaker.Actions;
using UnityEngine;
using static SceneKit;

namespace Host.Scenes
{
	/// <summary>
	/// OP_Hero1..OP_Hero3, the heroes' opening battles: the battle scene (BattleScene.BuildBattle and
	/// its game-core FSM driver) in tutorial mode, without waves, and the tutorial: "Tutorial"
	/// (TutorialManagerOld, which runs the steps; the tutorial FSM's owner with PlayMakerFSM,
	/// TutorialObjectCollector, TutorialManager and TutorialFsm, which plays the FSM's part), and
	/// under "UI" the pointing hand "Pointer", the "Arrow", the lock overlays "SkillLock",
	/// "SummonLock" and "ItemLock" over the first skill and summon buttons and the item panel, and the
	/// points the pointer goes to ("RightPoint", "Skill1", "Summon1", "Item7", "MPButton",
	/// "MPButtonPoint"). The buttons sit under the containers TutorialSetup looks up: "SkillControl",
	/// "AutoHeroControl", "SummonControl" (and "ItemControl").
	/// </summary>
	public static class TutorialScenes
	{
		public static readonly Vector3 RightPoint = new Vector3(230f, -70f, 0f);
		public static readonly Vector3 SkillPoint = new Vector3(300f, -250f, 0f);
		public static readonly Vector3 SummonPoint = new Vector3(-300f, -250f, 0f);
		public static readonly Vector3 ItemPoint = new Vector3(400f, 0f, 0f);
		public static readonly Vector3 MPPoint = new Vector3(-400f, -250f, 0f);

		public const string Potion = "CI07_MPPotion";

		public static void Register()
		{
			Runtime.RegisterScene(Scene.OP_Hero1.ToString(), Build);
			Runtime.RegisterScene(Scene.OP_Hero2.ToString(), Build);
			Runtime.RegisterScene(Scene.OP_Hero3.ToString(), Build);
		}

		static GameObject Point(GameObject ui, string name, Vector3 position)
		{
			GameObject go = Child(ui, name);
			go.transform.localPosition = position;
			return go;
		}

		static void Build()
		{
			GameObject core = BattleScene.BuildBattle();
			core.AddComponent<BattleFsm>();
			core.GetComponent<LevelManager>().tutorialMode = true;
			core.GetComponent<ItemManager>().tutorialMode = true;
			// The opening battle has no waves: the tutorial brings its own enemies.
			core.GetComponent<WaveResolver>().enabled = false;

			GameObject ui = GameObject.Find("UI");
			GameObject skills = GameObject.Find("SkillGroup");
			skills.name = "SkillControl";
			GameObject summons = GameObject.Find("SummonGroup");
			summons.name = "SummonControl";
			GameObject autoHeroes = Child(ui, "AutoHeroControl");
			for (int i = 0; i < BattleScene.AutoSummonButtons; i++)
				GameObject.Find("AutoSummon0" + (i + 1)).transform.parent = autoHeroes.transform;
			GameObject.Find("Skill01").transform.localPosition = SkillPoint;
			GameObject.Find("Summon01").transform.localPosition = SummonPoint;
			GameObject.Find("ItemControl").transform.localPosition = ItemPoint;
			GameObject.Find("PopCorn").transform.localPosition = MPPoint;

			GameObject pointerObject = Point(ui, "Pointer", Vector3.zero);
			UISprite pointer = pointerObject.AddComponent<UISprite>();
			pointerObject.AddComponent<UISpriteAnimationAdvanced>();
			GameObject arrow = Point(ui, "Arrow", Vector3.zero);
			arrow.AddComponent<UISprite>();
			ButtonTransponder skillLock = Lock(ui, "SkillLock", SkillPoint);
			ButtonTransponder summonLock = Lock(ui, "SummonLock", SummonPoint);
			GameObject itemLock = Point(ui, "ItemLock", ItemPoint);
			itemLock.AddComponent<UISprite>();

			GameObject[] points = {
				Point(ui, "RightPoint", RightPoint),
				Point(ui, "Skill1", SkillPoint),
				Point(ui, "Summon1", SummonPoint),
				Point(ui, "Item7", ItemPoint),
				Point(ui, "MPButton", MPPoint),
				Point(ui, "MPButtonPoint", MPPoint),
			};

			GameObject tutorial = new GameObject("Tutorial");
			tutorial.AddComponent<PlayMakerFSM>();
			TutorialObjectCollector collector = tutorial.AddComponent<TutorialObjectCollector>();
			TutorialManager manager = tutorial.AddComponent<TutorialManager>();
			collector.tutorialManager = manager;
			HostApp.Set(manager, "arrow", arrow);
			HostApp.Set(manager, "pointer", pointer);

			TutorialManagerOld steps = tutorial.AddComponent<TutorialManagerOld>();
			HostApp.Set(steps, "gameCore", core);
			HostApp.Set(steps, "tutorialObjects", points);
			HostApp.Set(steps, "pointer", pointer);
			HostApp.Set(steps, "arrow", arrow);
			HostApp.Set(steps, "summonLock", summonLock);
			HostApp.Set(steps, "skillLock", skillLock);
			HostApp.Set(steps, "itemLock", itemLock);
			HostApp.Set(steps, "controlButton", new HeroControlButton[] {
				GameObject.Find("Left").GetComponent<HeroControlButton>(),
				GameObject.Find("Right").GetComponent<HeroControlButton>() });
			HostApp.Set(steps, "summonButton", GameObject.Find("Summon01").GetComponent<SummonButton>());
			HostApp.Set(steps, "skillButton", GameObject.Find("Skill01").GetComponent<SkillButton>());
			HostApp.Set(steps, "tutorialManager", manager);
			HostApp.Set(steps, "itemButton", GameObject.Find(PotionSlot()).GetComponent<SlotItemButton>());

			tutorial.AddComponent<TutorialFsm>();
		}

		/// <summary>
		/// The item slot that ItemControl gives the tutorial's MP potion: the slots take the shared,
		/// then the PVE in-game items in order.
		/// </summary>
		static string PotionSlot()
		{
			System.Collections.ArrayList items = Manager.ItemConfig.GetSharedInGameItemList();
			items.AddRange(Manager.ItemConfig.GetPVEInGameItemList());
			for (int i = 0; i < items.Count; i++)
			{
				if (((Definition)items[i]).Key == Potion) return "ItemButton0" + (i + 1);
			}
			return null;
		}

		/// <summary>A lock overlay: a tap on it goes to the tutorial (its delegate), not the button under it.</summary>
		static ButtonTransponder Lock(GameObject ui, string name, Vector3 position)
		{
			ButtonTransponder transponder = DelegateButton(ui, name);
			transponder.transform.localPosition = position;
			transponder.gameObject.AddComponent<UISprite>();
			return transponder;
		}
	}

	/// <summary>
	/// Plays the tutorial FSM's part, which is editor data: at the start it has the collector find
	/// the scene's objects; once the game-core FSM is in the match (its battle actions entered), it
	/// enters TutorialSetup on its owner.
	/// </summary>
	public class TutorialFsm : MonoBehaviour
	{
		public TutorialSetup setup = new TutorialSetup();

		PlayMakerFSM coreFsm;
		bool setUp;

		/// <summary>The FSM's first state: the collector finds the objects while all are active.</summary>
		void Start()
		{
			coreFsm = GameObject.Find("GameCore").GetComponent<PlayMakerFSM>();
			GetComponent<TutorialObjectCollector>().FindObjects();
		}

		void Update()
		{
			if (!setUp && coreFsm.ActiveStateName == BattleFsm.InGame)
			{
				setUp = true;
				setup.Enter(gameObject);
			}
		}
	}
}

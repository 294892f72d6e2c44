using System.IO;
using System.Xml;
using HutongGames.PlayMaker.Actions;
using UnityEngine;
using static SceneKit;

namespace Host.Scenes
{
	/// <summary>
	/// GamePlay, the battle scene: "Timer" (GameTimer), "GameCore" (LevelManager, UnitManager,
	/// MPGenerator, ItemManager, WaveResolver, DropItemsManager, EnvManager, PlayMakerFSM and
	/// BattleFsm, which plays the game-core FSM's part), the stage backgrounds "StageBG" /
	/// "StageBGPVP" (their BoxCollider is the map), the "Main Camera" (CameraMove), the scene's
	/// SoundControl, and the battle UI: "PopCorn" (MPButton), the summon buttons "AutoSummon01/02"
	/// and "Summon01".."Summon04", the skill buttons "Skill01".."Skill04", "Left" / "Right"
	/// (HeroControlButton), "ItemControl" (ItemPanel) with "ItemButton01".."ItemButton08", "Pause",
	/// the life bars "PlayerLife" / "EnemyLife" (HeroLife) and "WaveProgress" (ProgressBar).
	/// Prefabs: the stage backgrounds "Prefabs/BG/&lt;stageBackground&gt;" and blank clips
	/// "Sound/BGM/battle/&lt;stageBGM&gt;" named in Levels.xml.
	/// </summary>
	public static class BattleScene
	{
		/// <summary>
		/// The stage colliders span x from 0 to MapWidth, so 28 gives a map from 0 to 28 with its
		/// centre at 14.
		/// </summary>
		public const float MapWidth = 28f;
		public const int SummonButtons = 4;
		public const int AutoSummonButtons = 2;
		public const int SkillButtons = 4;
		public const int ItemButtons = 8;

		public static void Register()
		{
			Runtime.RegisterScene(Scene.GamePlay.ToString(), Build);
			XmlDocument levels = new XmlDocument();
			levels.Load(Path.Combine(Runtime.ResourcesPath, "Data", "Levels.xml"));
			// Matches level_setting children at any depth, so every stage in Levels.xml registers
			// its background and BGM here.
			foreach (XmlElement setting in levels.SelectNodes("//Child[@key='level_setting']"))
			{
				string bg = setting.GetAttribute("stageBackground");
				// GetAttribute gives "" for a missing attribute, so stages without a background
				// register nothing.
				if (bg != "")
					Runtime.RegisterPrefab("Prefabs/BG/" + bg, () => new GameObject(bg));
				string bgm = setting.GetAttribute("stageBGM");
				if (bgm != "")
					Runtime.RegisterAsset("Sound/BGM/battle/" + bgm, new AudioClip(bgm));
			}
		}

		static void Build()
		{
			// Only the GamePlay scene gets the FSM driver; BuildBattle alone leaves GameCore
			// without one.
			BuildBattle().AddComponent<BattleFsm>();
		}

		static T Add<T>(GameObject parent, string name) where T : Component
		{
			return Child(parent, name).AddComponent<T>();
		}

		/// <summary>
		/// Everything but the FSM driver (the tutorial scenes drive the same battle their own way).
		/// Returns "GameCore".
		/// </summary>
		public static GameObject BuildBattle()
		{
			new GameObject("Timer").AddComponent<GameTimer>();
			StageBG("StageBG");
			StageBG("StageBGPVP");

			GameObject camera = new GameObject("Main Camera");
			camera.AddComponent<Camera>();
			camera.AddComponent<CameraMove>();
			// Disabled so the tween does not play until something starts it.
			camera.AddComponent<TweenPosition>().enabled = false;

			GameObject ui = new GameObject("UI");
			SoundControl sound = BuildSoundControl(ui, "bgm_battle", System.Enum.GetNames(typeof(SoundControl.InGameSFX)));
			// The scene's BGM is not started automatically when SoundControl starts.
			HostApp.Set(sound, "automaticalPlayBGM", false);

			GameObject core = new GameObject("GameCore");
			core.AddComponent<PlayMakerFSM>();
			LevelManager levelManager = core.AddComponent<LevelManager>();
			UnitManager unitManager = core.AddComponent<UnitManager>();
			MPGenerator mpGenerator = core.AddComponent<MPGenerator>();
			core.AddComponent<ItemManager>();
			core.AddComponent<WaveResolver>();
			core.AddComponent<DropItemsManager>();
			core.AddComponent<EnvManager>();
			levelManager.unitManager = unitManager;
			HostApp.Set(mpGenerator, "mpBar", Add<UIFilledSprite>(ui, "MPBar"));
			HostApp.Set(mpGenerator, "debuffIcon", Add<UISprite>(ui, "MPDebuff"));
			HostApp.Set(mpGenerator, "debuffTweenAlpha", Add<TweenAlpha>(ui, "MPDebuffTween"));
			mpGenerator.levelup = new GameObject("LevelUpEffect");
			// The level-up effect stays hidden until it is switched on.
			mpGenerator.levelup.SetActive(false);

			BuildMPButton(ui);
			GameObject summons = Child(ui, "SummonGroup");
			for (int i = 0; i < AutoSummonButtons; i++)
				BuildSummonButton<AutoHeroSummonButton>(summons, "AutoSummon0" + (i + 1), i);
			for (int i = 0; i < SummonButtons; i++)
				BuildSummonButton<SummonButton>(summons, "Summon0" + (i + 1), AutoSummonButtons + i);
			GameObject skills = Child(ui, "SkillGroup");
			for (int i = 0; i < SkillButtons; i++)
				BuildSkillButton(skills, "Skill0" + (i + 1), i);
			BuildControlButton(ui, "Left", true);
			BuildControlButton(ui, "Right", false);
			BuildItemPanel(ui);
			BuildPause(ui);
			BuildLife(ui, "PlayerLife", true);
			BuildLife(ui, "EnemyLife", false);
			unitManager.progressBar = BuildProgressBar(ui);
			return core;
		}

		static void StageBG(string name)
		{
			BoxCollider box = new GameObject(name).AddComponent<BoxCollider>();
			// Width 28 and height 10, with the depth fixed at 1.
			box.size = new Vector3(MapWidth, 10f, 1f);
			// Centre x = 28 / 2 = 14 puts the left edge at 0, not at -14.
			box.center = new Vector3(MapWidth / 2f, 0f, 0f);
		}

		/// <summary>The cooldown button: target icon, fill over it and a label.</summary>
		static UIFilledButton FilledButton(GameObject go)
		{
			UIFilledButton filled = go.AddComponent<UIFilledButton>();
			filled.target = Add<UISprite>(go, "Icon");
			filled.fillTarget = Add<UIFilledSprite>(go, "Fill");
			filled.Label = Add<UILabel>(go, "Label");
			return filled;
		}

		static void BuildMPButton(GameObject ui)
		{
			GameObject go = Button(ui, "PopCorn");
			go.AddComponent<TweenScaleWithBounce>();
			MPButton mp = go.AddComponent<MPButton>();
			HostApp.Set(mp, "mpBar", Add<UIFilledSprite>(go, "PopCornBar"));
			HostApp.Set(mp, "blueBar", new UISprite[] { Add<UISprite>(go, "BlueBar") });
			HostApp.Set(mp, "popcornImage", new UISprite[] { Add<UISprite>(go, "PopCornImage") });
			HostApp.Set(mp, "readyImage", Add<UISprite>(go, "Ready"));
			UISprite glow = Add<UISprite>(go, "ReadyGlow");
			glow.gameObject.AddComponent<TweenScale>().enabled = false;
			glow.gameObject.AddComponent<TweenRotation>().enabled = false;
			HostApp.Set(mp, "readyGlow", glow);
			HostApp.Set(mp, "popcornText", Add<UILabel>(go, "PopCornText"));
			HostApp.Set(mp, "popcornLvText", Add<UILabel>(go, "PopCornLv"));
			Transponder(go, go, "OnReleaseMPButton");
		}

		static void BuildSummonButton<T>(GameObject parent, string name, int index) where T : SummonButton
		{
			GameObject go = Button(parent, name);
			FilledButton(go);
			T button = go.AddComponent<T>();
			button.summonIndex = index;
			button.coolDownTimerIndex = index;
			HostApp.Set(button, "mpLabel", Add<UILabel>(go, "MP"));
			HostApp.Set(button, "mpBG", Add<UISprite>(go, "MPBG"));
			HostApp.Set(button, "summonBG", Add<UISprite>(go, "SummonBG"));
			HostApp.Set(button, "debuffIcon", Add<UISprite>(go, "Debuff"));
			HostApp.Set(button, "debuffTweenAlpha", Add<TweenAlpha>(go, "DebuffTween"));
			// Only the auto-summon buttons have the BG, Stick and colour-tween parts.
			if (button is AutoHeroSummonButton)
			{
				HostApp.Set(button, "bg", Add<UISprite>(go, "BG"));
				HostApp.Set(button, "stickImage", new UISprite[] { Add<UISprite>(go, "Stick") });
				go.AddComponent<TweenColor>().enabled = false;
			}
		}

		static void BuildSkillButton(GameObject parent, string name, int index)
		{
			GameObject go = Button(parent, name);
			// The fill button comes first, so its own click handling runs before SkillButton's.
			FilledButton(go);
			SkillButton skill = go.AddComponent<SkillButton>();
			skill.buttonIndex = index;
			HostApp.Set(skill, "bg", Add<UISprite>(go, "BG"));
			HostApp.Set(skill, "debuffIcon", Add<UISprite>(go, "Debuff"));
			HostApp.Set(skill, "debuffTweenAlpha", Add<TweenAlpha>(go, "DebuffTween"));
		}

		static void BuildControlButton(GameObject ui, string name, bool left)
		{
			Button(ui, name).AddComponent<HeroControlButton>().isLeftButton = left;
		}

		static void BuildItemPanel(GameObject ui)
		{
			GameObject go = Button(ui, "ItemControl");
			ItemPanel panel = go.AddComponent<ItemPanel>();
			GameObject slots = Child(go, "ItemSlots");
			TweenPosition tween = slots.AddComponent<TweenPosition>();
			tween.enabled = false;
			// The finish callback goes to ItemControl, where ItemPanel lives, not to the ItemSlots
			// object that runs the tween.
			tween.eventReceiver = go;
			tween.callWhenFinished = "FinishTweenItemPanel";
			HostApp.Set(panel, "panelTweenPosition", tween);
			Transponder(go, go, "OnReleaseItemButton");
			// Buttons are named ItemButton01..ItemButton08. The "0" prefix only fits counts below
			// 10.
			for (int i = 0; i < ItemButtons; i++)
			{
				GameObject button = Button(slots, "ItemButton0" + (i + 1));
				FilledButton(button);
				button.AddComponent<SlotItemButton>().buttonIndex = i;
			}
		}

		static void BuildPause(GameObject ui)
		{
			GameObject go = Button(ui, "Pause");
			PauseButton pause = go.AddComponent<PauseButton>();
			HostApp.Set(pause, "pauseImage", Add<UISprite>(go, "PauseImage"));
		}

		static GameObject BuildLife(GameObject ui, string name, bool player)
		{
			GameObject go = Child(ui, name);
			HeroLife life = go.AddComponent<HeroLife>();
			HostApp.Set(life, "IsPlayer", player);
			HostApp.Set(life, "lifeSprite", Add<UIFilledSprite>(go, "Life"));
			HostApp.Set(life, "name", Add<UILabel>(go, "Name"));
			HostApp.Set(life, "lifeAlertSprite", new UISprite[] { Add<UISprite>(go, "Alert") });
			HostApp.Set(life, "lifeAlertIcon", Add<UISprite>(go, "AlertIcon"));
			UIFilledSprite effect = Add<UIFilledSprite>(go, "LifeEffect");
			effect.gameObject.AddComponent<TweenScale>().enabled = false;
			HostApp.Set(life, "lifeEffect", effect);
			return go;
		}

		static ProgressBar BuildProgressBar(GameObject ui)
		{
			GameObject go = Child(ui, "WaveProgress");
			ProgressBar bar = go.AddComponent<ProgressBar>();
			UIFilledSprite waveBar = Add<UIFilledSprite>(go, "WaveBar");
			// The bar gets a fixed size of 240 by 20.
			waveBar.transform.localScale = new Vector3(240f, 20f, 1f);
			HostApp.Set(bar, "waveBar", waveBar);
			HostApp.Set(bar, "wavePoint", Add<UISprite>(go, "WavePoint"));
			HostApp.Set(bar, "bgWave", Add<UISprite>(go, "BGWave"));
			HostApp.Set(bar, "waveBarBase", Add<UISprite>(go, "WaveBarBase"));
			UILabel killRemain = Add<UILabel>(go, "KillRemain");
			// The kill-remaining label starts hidden.
			killRemain.enabled = false;
			HostApp.Set(bar, "killRemain", killRemain);
			return bar;
		}
	}

	/// <summary>
	/// Plays the game-core FSM's part, which is editor data: once the match may start (LevelManager
	/// no longer pending) it enters the "InGame" state and the HeroControl, SummonControl and
	/// ItemControl actions on GameCore; on the GAME_END event it leaves them. When LevelManager sets
	/// the variable playerDisconnect before that, it enters "Disconnected", which shows
	/// LevelManager's disconnect popup and, on that popup's FINISHED event, goes back to the map.
	/// </summary>
	public class BattleFsm : MonoBehaviour
	{
		/// <summary>
		/// These names are compared with fsm.ActiveStateName. A null state means no state has been
		/// entered yet.
		/// </summary>
		public const string InGame = "InGame";
		public const string GameEnd = "GameEnd";
		public const string Disconnected = "Disconnected";
		public const string Leave = "Leave";

		public HeroControl heroControl = new HeroControl();
		public SummonControl summonControl = new SummonControl();
		public ItemControl itemControl = new ItemControl();

		PlayMakerFSM fsm;
		LevelManager levelManager;

		void Start()
		{
			fsm = GetComponent<PlayMakerFSM>();
			levelManager = GetComponent<LevelManager>();
		}

		void Update()
		{
			// The disconnect check comes first, so a disconnect reported before the match starts
			// wins over entering InGame. After GameEnd a disconnect is ignored.
			int disconnected = fsm.FsmVariables.GetFsmInt("playerDisconnect").Value;
			if (disconnected != 0 && (fsm.ActiveStateName == null || fsm.ActiveStateName == InGame))
			{
				fsm.ActiveStateName = Disconnected;
				// Leaves whatever actions InGame entered before the popup shows. The nonzero
				// playerDisconnect value is passed on to the popup.
				fsm.ExitActions();
				levelManager.ShowDisconnectPopup(disconnected);
			}
			else if (fsm.ActiveStateName == Disconnected && fsm.SentEvents.Contains("FINISHED"))
			{
				// Leave matches no branch, so the scene load is requested only once.
				fsm.ActiveStateName = Leave;
				Manager.SceneManager.LoadSceneWithLoadingScreen(Scene.MapSelection);
			}
			else if (fsm.ActiveStateName == null && !levelManager.PendingStartGame)
			{
				fsm.ActiveStateName = InGame;
				// All three controls are entered on the same frame, with GameCore as their owner.
				heroControl.Enter(gameObject);
				summonControl.Enter(gameObject);
				itemControl.Enter(gameObject);
			}
			else if (fsm.ActiveStateName == InGame && fsm.SentEvents.Contains("GameCore/GAME_END"))
			{
				fsm.ActiveStateName = GameEnd;
				fsm.ExitActions();
			}
		}
	}
}

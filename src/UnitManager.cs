using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// On "GameCore": puts both sides on the field (portals, the player's hero and, in PVP, the enemy
/// hero), spawns units, keeps the live units of each side, reports enemy deaths to the wave
/// resolver, the progress bar and the drops, decides the result and runs the end of the battle.
/// In PVP the host keeps the match: it takes the client's summons and hero moves and sends it the
/// match state each frame, which the client shows mirrored; in a fake match it plays the enemy.
/// </summary>
public class UnitManager : MonoBehaviour
{
	public delegate void WinLoseHandler(object sender);
	public WinLoseHandler winLoseHandler;

	/// <summary>x of the home and enemy portals (EnvManager.ConvertPositionToOtherSide mirrors them).</summary>
	public const float HOME_PORTAL_X = 1.5f;
	public const float ENEMY_PORTAL_X = 26.5f;
	public const float HERO_START_OFFSET = 1.5f;
	public const float SPAWN_OFFSET = 1f;
	public const float UNIT_Y = 0.08f;
	/// <summary>The game setting (Game.xml) whose costGems is the price of a revive.</summary>
	private const string KEY_REVIVE_SETTING = "reviveSetting";

	public ProgressBar progressBar;

	private Hero summonedHero;
	private Hero summonedEnemyHero;
	private Character homePortal;
	private Character enemyPortal;
	private UnitCounter unitCounter = new UnitCounter();
	private List<Character> playerUnits = new List<Character>();
	private List<Character> enemyUnits = new List<Character>();
	private UserProfile profile;
	private WaveResolver waveResolver;
	private DropItemsManager dropItemsManager;
	private ItemManager itemManager;
	private bool timeUp;
	private PlayerWinLose timeUpResult = PlayerWinLose.Normal;
	private int spawnCount;
	private int syncCount;
	private LevelManager levelManager;
	private MPGenerator mpGenerator;
	private EnvManager envManager;
	private GameTimer gameTimer;
	private bool followsHost;
	// The PVP client's own summons the host has not put in its match state yet.
	private HashSet<string> awaitedSummons = new HashSet<string>();
	private float enemySummonCoolDown;

	public Hero SummonedHero { get { return summonedHero; } }
	public Hero SummonedEnemyHero { get { return summonedEnemyHero; } }
	public Character HomePortal { get { return homePortal; } }
	public Character EnemyPortal { get { return enemyPortal; } }
	public UnitCounter UnitCounter { get { return unitCounter; } }

	/// <summary>The PVP client: its units show the host's match state and do not act here.</summary>
	public bool FollowsHost { get { return followsHost; } }

	public List<Character> GetUnits(UnitOwner owner)
	{
		return owner == UnitOwner.Player ? playerUnits : enemyUnits;
	}

	/// <summary>
	/// Both sides stand before any other script starts (HeroLife, MPGenerator and the tutorial read
	/// them in Start).
	/// </summary>
	public void Awake()
	{
		profile = Manager.UserProfileManager.GetSelectedProfile();
		waveResolver = GetComponent<WaveResolver>();
		dropItemsManager = GetComponent<DropItemsManager>();
		itemManager = GetComponent<ItemManager>();
		levelManager = GetComponent<LevelManager>();
		mpGenerator = GetComponent<MPGenerator>();
		envManager = GetComponent<EnvManager>();
		gameTimer = GameObject.Find("Timer").GetComponent<GameTimer>();
		followsHost = profile.GameMode == GamePlayMode.PVP && !Manager.PhotonNetworkManager.IsHost();
		if (profile.GameMode == GamePlayMode.PVP)
			Manager.PhotonNetworkManager.CustomEventHandler += HandleMatchData;

		Definition baseDef = Manager.EnvUnitConfig.BaseDef;
		ObjectLevelDefinition baseLevel;
		profile.AllArmyLevel.TryGetValue(baseDef.Key, out baseLevel);
		homePortal = CreateUnit<Character>("HomePortal", baseDef, baseLevel, new Vector3(HOME_PORTAL_X, UNIT_Y, 0), UnitOwner.Player);
		homePortal.isPortal = true;

		// The enemy portal of a stage is the base at the stage's "enemyBaseLevel" (base attributes without).
		ObjectLevelDefinition enemyBaseLevel = null;
		if (profile.GameMode == GamePlayMode.PVE)
		{
			LevelDefinition level = Manager.LevelConfig.GetLevel(profile.CurrentDungeon, profile.CurrentStage);
			string levelNum;
			if (level != null && level.LevelSetting.TryGetValue("enemyBaseLevel", out levelNum))
				enemyBaseLevel = Manager.EnvUnitConfig.GetSpecificLevel(baseDef.Key, int.Parse(levelNum));
		}
		else
		{
			enemyBaseLevel = baseLevel;
		}
		enemyPortal = CreateUnit<Character>("EnemyPortal", baseDef, enemyBaseLevel, new Vector3(ENEMY_PORTAL_X, UNIT_Y, 0), UnitOwner.Enemy);
		enemyPortal.isPortal = true;

		summonedHero = CreateHero("Hero", UnitOwner.Player, HOME_PORTAL_X + HERO_START_OFFSET);
		if (HasEnemyHero)
			summonedEnemyHero = CreateHero("EnemyHero", UnitOwner.Enemy, ENEMY_PORTAL_X - HERO_START_OFFSET);
	}

	public void Start()
	{
		if (waveResolver != null)
			waveResolver.criticalWaveHandler += CriticalWaveArrived;
		// A PVP battle has no waves (the resolver sets up only PVE stages).
		if (HasEnemyHero)
			StopWaveResolver();
	}

	private Hero CreateHero(string name, UnitOwner owner, float x)
	{
		string heroKey = profile.IngameHeroKey;
		Definition heroDef = Manager.ArmyUnitConfig.GetDefinitionByInternalKey(heroKey);
		ObjectLevelDefinition heroLevel = Manager.ArmyUnitConfig.GetSpecificLevel(heroKey, profile.HeroLevel);
		Hero hero = CreateUnit<Hero>(name, heroDef, heroLevel, new Vector3(x, UNIT_Y, 0), owner);
		hero.HeroKey = heroKey;
		foreach (string spKey in profile.SelectedSP)
		{
			Definition spDef = Manager.SpConfig.GetDefinitionByInternalKey(spKey);
			if (spDef != null)
				hero.SpDef.Add(spDef);
		}
		return hero;
	}

	/// <summary>
	/// The unit's parts sit under one holder, its root object at the origin, so that the unit's local
	/// position is its place on the field; a fallen unit goes with its holder.
	/// </summary>
	private T CreateUnit<T>(string name, Definition def, ObjectLevelDefinition levelDef, Vector3 position, UnitOwner owner) where T : Character
	{
		GameObject go = new GameObject(name);
		go.transform.parent = new GameObject(name).transform;
		go.transform.position = position;
		T unit = go.AddComponent<T>();
		unit.Setup(this, def, levelDef, owner);
		GetUnits(owner).Add(unit);
		return unit;
	}

	/// <summary>
	/// Puts a unit of the army (or environment) data on the field: the player's at the level the
	/// profile holds, an enemy at the wave's "level" (base attributes without).
	/// </summary>
	public GameObject UnitSpawn(string name, Definition unitDef, Vector3 position, UnitOwner owner)
	{
		Configuration config = Manager.ArmyUnitConfig;
		Definition def = config.GetDefinitionByInternalKey(unitDef.Key);
		if (def == null)
		{
			config = Manager.EnvUnitConfig;
			def = config.GetDefinitionByInternalKey(unitDef.Key) ?? unitDef;
		}
		ObjectLevelDefinition levelDef = null;
		if (owner == UnitOwner.Player)
		{
			if (!profile.AllArmyLevel.TryGetValue(def.Key, out levelDef))
				profile.AllAutoHeroLevel.TryGetValue(def.Key, out levelDef);
		}
		else if (unitDef.GetAttributeValue("level") != null)
		{
			levelDef = config.GetSpecificLevel(def.Key, int.Parse(unitDef.GetAttributeValue("level")));
		}
		Character unit = CreateUnit<Character>(name, def, levelDef, position, owner);
		unit.syncKey = def.Key + "#" + (++syncCount);
		if (owner == UnitOwner.Enemy)
		{
			unitCounter.EnemySpawnList.Add(unit.gameObject);
		}
		else if (followsHost)
		{
			// The PVP client's summon: the host puts it on its field (paid there) under the same key.
			awaitedSummons.Add(unit.syncKey);
			Hashtable parameters = new Hashtable();
			parameters[ParamKeyDataSync.Summon] = unit.syncKey;
			Manager.RequestManager.SendDataSync(parameters);
		}
		return unit.gameObject;
	}

	public void Update()
	{
		if (levelManager.PendingStartGame || levelManager.PlayerWinLose != PlayerWinLose.Normal)
			return;
		if (profile.GameMode == GamePlayMode.FakePVP)
			PlayFakeEnemy();
		else if (profile.GameMode == GamePlayMode.PVP && !followsHost)
			SendMatchState();
	}

	/// <summary>
	/// Units come out in front of their side's portal, a little apart in depth so they do not stack.
	/// </summary>
	public Vector3 GetNextSpawnPosition(Definition unitDef, UnitOwner owner)
	{
		spawnCount++;
		float x = owner == UnitOwner.Player ? HOME_PORTAL_X + SPAWN_OFFSET : ENEMY_PORTAL_X - SPAWN_OFFSET;
		return new Vector3(x, UNIT_Y, 0.01f * (spawnCount % 5));
	}

	/// <summary>
	/// The nearest live, active foe of <paramref name="unit"/> ahead of it (or overlapping it) within
	/// <paramref name="range"/>.
	/// </summary>
	public Character FirstFoeInRange(Character unit, float range)
	{
		List<Character> foes = GetUnits(unit.owner == UnitOwner.Player ? UnitOwner.Enemy : UnitOwner.Player);
		Character best = null;
		float bestDistance = float.MaxValue;
		foreach (Character foe in foes)
		{
			if (foe == null || foe.IsDead || !foe.gameObject.active)
				continue;
			float distance = (foe.transform.position.x - unit.transform.position.x) * unit.Forward;
			if (distance >= -0.5f && distance <= range && distance < bestDistance)
			{
				best = foe;
				bestDistance = distance;
			}
		}
		return best;
	}

	/// <summary>The ally of <paramref name="unit"/> (itself too) within range that lost the most life.</summary>
	public Character MostHurtAllyInRange(Character unit, float range)
	{
		Character best = null;
		foreach (Character ally in GetUnits(unit.owner))
		{
			if (ally == null || ally.IsDead || ally.isPortal || ally.Hp >= ally.MaxHp)
				continue;
			if (Mathf.Abs(ally.transform.position.x - unit.transform.position.x) <= range
				&& (best == null || ally.MaxHp - ally.Hp > best.MaxHp - best.Hp))
				best = ally;
		}
		return best;
	}

	/// <summary>Every live, active foe of <paramref name="owner"/> within the x span.</summary>
	public List<Character> FoesBetween(UnitOwner owner, float fromX, float toX)
	{
		List<Character> result = new List<Character>();
		float min = Mathf.Min(fromX, toX);
		float max = Mathf.Max(fromX, toX);
		foreach (Character foe in GetUnits(owner == UnitOwner.Player ? UnitOwner.Enemy : UnitOwner.Player))
		{
			if (foe == null || foe.IsDead || !foe.gameObject.active)
				continue;
			float x = foe.transform.position.x;
			if (x >= min && x <= max)
				result.Add(foe);
		}
		return result;
	}

	/// <summary>
	/// A unit fell: it leaves its side; an enemy soldier counts on the progress bar, may drop coins
	/// and items, and lets the wave resolver go on; a portal or a hero may decide the battle.
	/// </summary>
	public void UnitDead(Character unit)
	{
		GetUnits(unit.owner).Remove(unit);
		bool decisive = unit.isPortal || unit is Hero;
		unitCounter.CountKill(unit.owner, unit.isPortal);
		if (unit.owner == UnitOwner.Enemy && !decisive)
		{
			unitCounter.EnemySpawnList.Remove(unit.gameObject);
			if (dropItemsManager != null)
				dropItemsManager.DropFrom(unit);
			if (progressBar != null)
				progressBar.UnitDead(this);
			if (waveResolver != null)
				waveResolver.UnitDead(this);
		}
		if (decisive && winLoseHandler != null)
			winLoseHandler(this);
	}

	private static bool Fallen(Character unit)
	{
		return unit == null || unit.IsDead;
	}

	/// <summary>
	/// Win when the enemy portal (or enemy hero) has fallen, Lose when the home portal or the hero has,
	/// Draw when both; otherwise the time-up result once ProcessTimeUp ran, else Normal.
	/// </summary>
	public PlayerWinLose CheckWinLose()
	{
		bool enemyDown = Fallen(enemyPortal) || (HasEnemyHero && Fallen(summonedEnemyHero));
		bool playerDown = Fallen(homePortal) || Fallen(summonedHero);
		if (enemyDown && playerDown)
			return PlayerWinLose.Draw;
		if (enemyDown)
			return PlayerWinLose.Win;
		if (playerDown)
			return PlayerWinLose.Lose;
		if (timeUp)
			return timeUpResult;
		return PlayerWinLose.Normal;
	}

	/// <summary>The PVP modes put an enemy hero on the field.</summary>
	private bool HasEnemyHero
	{
		get { return profile.GameMode == GamePlayMode.PVP || profile.GameMode == GamePlayMode.FakePVP; }
	}

	/// <summary>
	/// When time is up, the side whose portal kept the larger share of its life wins; equal shares
	/// are a draw.
	/// </summary>
	public void ProcessTimeUp()
	{
		timeUp = true;
		float home = Fallen(homePortal) ? 0f : homePortal.Hp / homePortal.MaxHp;
		float enemy = Fallen(enemyPortal) ? 0f : enemyPortal.Hp / enemyPortal.MaxHp;
		if (home > enemy)
			timeUpResult = PlayerWinLose.Win;
		else if (home < enemy)
			timeUpResult = PlayerWinLose.Lose;
		else
			timeUpResult = PlayerWinLose.Draw;
	}

	/// <summary>The battle is over for that side: its units stop where they stand.</summary>
	public void BroadcastWinLoseEvent(UnitOwner owner, PlayerWinLose result)
	{
		foreach (Character unit in GetUnits(owner))
		{
			if (unit != null)
				unit.TriggerFreezeUnit(true);
		}
	}

	public void StopWaveResolver()
	{
		if (waveResolver != null)
		{
			waveResolver.IsFinishWave = true;
			waveResolver.enabled = false;
		}
	}

	/// <summary>
	/// A critical wave is coming out: the player is warned.
	/// </summary>
	private void CriticalWaveArrived()
	{
		Manager.Audio.SoundControl.PlayCommonSFX(SoundControl.CommonSFX.Warning);
	}

	/// <summary>
	/// The end of the battle. A PVE win advances the stage progress, adds the coins picked up (and a
	/// bonus stage's award) and saves; a won tutorial is marked passed; then the result is announced,
	/// and its answer goes on to the map, or to the ending scene after the last stage.
	/// </summary>
	public void GameFinish()
	{
		PlayerWinLose result = levelManager.PlayerWinLose;
		if (profile.GameMode == GamePlayMode.PVE && result == PlayerWinLose.Win && !levelManager.tutorialMode)
		{
			if (itemManager != null)
				profile.Coins += itemManager.CollectedCoin;
			if (profile.CurrentDungeon == DungeonConfiguration.BONUS_MAP)
			{
				// A bonus stage won pays the award its intro shows (saved below with the coins) and
				// starts its cooldown on the map.
				LevelDefinition bonus = Manager.LevelConfig.GetLevel(DungeonConfiguration.BONUS_MAP, profile.CurrentStage);
				string award;
				if (bonus.LevelSetting.TryGetValue("award", out award))
					profile.Coins += int.Parse(award);
				if (bonus.LevelSetting.TryGetValue("awardGems", out award))
					profile.Gems += int.Parse(award);
				profile.SaveBounsStageLastPlayedTime();
			}
			profile.Advance();
			profile.SaveLevelProgress();
			profile.SaveCoinsGem();
			profile.SaveInGameQty();
		}
		else if (result == PlayerWinLose.Win && levelManager.tutorialMode)
		{
			// The opening battle won: the hero's tutorial is passed (only that key is saved, as the
			// tutorial lends the profile its demo skill and summon until the scene ends).
			profile.isPassedTutorial = true;
			Manager.UserProfileManager.AddKeyPairConfig(profile.HeroKey + "_PassedTutorial", "1");
		}

		Localization loc = Localization.instance;
		Hashtable attributeMap = new Hashtable();
		attributeMap.Add("Title", loc.Get(result == PlayerWinLose.Win ? "txt_Victory" : result == PlayerWinLose.Lose ? "txt_Defeat" : "txt_Draw"));
		string message = loc.Get(result == PlayerWinLose.Win ? "txt_VictoryMsg" : result == PlayerWinLose.Lose ? "txt_DefeatMsg" : "txt_DrawMsg");
		if (profile.GameMode == GamePlayMode.PVP)
			message += " " + string.Format(loc.Get("txt_PVPAward"), levelManager.PvpAwardPoint);
		else if (itemManager != null)
			message += " " + string.Format(loc.Get("txt_CoinsCollected"), itemManager.CollectedCoin);
		attributeMap.Add("Message", message);
		attributeMap.Add("OKButtonLabel", loc.Get("txt_OK"));
		attributeMap.Add("CloseButtonVisible", "False");
		attributeMap.Add("CancelButtonVisible", "False");
		Definition def = new Definition(((int)PopupType.SinglePopup).ToString());
		def.AttributeMap = attributeMap;
		// In PVP the disconnect popup takes this one's place by its ticket.
		levelManager.RetryPopupTicket = Manager.PopupManager.ShowPopup(new PopupController.PopupHandler(ResultAnswered), def).showTicket;
	}

	/// <summary>
	/// A PVE stage (not the tutorial) lost by the hero's fall, its home portal standing, offers the
	/// revive popup: the coins and the items picked up in this battle, and the gems a revive costs.
	/// Returns whether it is shown.
	/// </summary>
	public bool OfferRevive()
	{
		if (profile.GameMode != GamePlayMode.PVE || levelManager.tutorialMode || levelManager.PlayerWinLose != PlayerWinLose.Lose
			|| !summonedHero.IsDead || Fallen(homePortal))
			return false;
		Localization loc = Localization.instance;
		Hashtable attributeMap = new Hashtable();
		attributeMap.Add("Title", loc.Get("txt_ReviveTitle"));
		attributeMap.Add("Message", loc.Get("txt_ReviveMsg"));
		attributeMap.Add(PopupController.KEY_OK_BTN_LABEL, loc.Get("txt_OK"));
		attributeMap.Add("CancelButtonLabel", loc.Get("txt_Cancel"));
		attributeMap.Add("PickedCoinNum", itemManager.CollectedCoin.ToString());
		attributeMap.Add("revivePotionQty", RevivePrice.ToString());
		List<string> icons = new List<string>();
		foreach (string key in itemManager.PickedItems)
			icons.Add(Manager.ItemConfig.GetDefinitionByInternalKey(key).GetAttributeValue("icon"));
		if (icons.Count > 0)
			attributeMap.Add("PickedItemIcons", string.Join(",", icons.ToArray()));
		Definition def = new Definition(((int)PopupType.Revive).ToString());
		def.AttributeMap = attributeMap;
		Manager.PopupManager.ShowPopup(new PopupController.PopupHandler(ReviveAnswered), def);
		return true;
	}

	private int RevivePrice
	{
		get { return int.Parse(Manager.GameConfig.GetDefinitionByInternalKey(KEY_REVIVE_SETTING).GetAttributeValue("costGems")); }
	}

	/// <summary>
	/// OK with the gems: they are taken, the hero stands again at full life and the battle goes on
	/// (every unit moves again, the waves come on). OK without them: the game's not-enough-gems
	/// warning, then the offer again. Cancel leaves the battle lost.
	/// </summary>
	private void ReviveAnswered(PopupResponse response)
	{
		if (response != PopupResponse.Confirm)
			return;
		if (profile.Gems < RevivePrice)
		{
			Manager.UpgradeManager.ShowWarningPopup(BuyUnit.Gems, delegate(PopupResponse answer) { if (answer == PopupResponse.FinishHide) OfferRevive(); });
			return;
		}
		Manager.UpgradeManager.Purchase(BuyUnit.Gems, RevivePrice);
		summonedHero.Revive();
		levelManager.PlayerWinLose = PlayerWinLose.Normal;
		foreach (Character unit in playerUnits)
			unit.TriggerFreezeUnit(false);
		foreach (Character unit in enemyUnits)
			unit.TriggerFreezeUnit(false);
		waveResolver.IsFinishWave = false;
		waveResolver.enabled = true;
	}

	private void ResultAnswered(PopupResponse response)
	{
		if (response == PopupResponse.FinishHide)
			return;
		if (profile.GameMode == GamePlayMode.PVE && profile.IsGameEnded)
			Manager.SceneManager.LoadSceneWithLoadingScreen(Scene.Ending);
		else
			Manager.SceneManager.LoadSceneWithLoadingScreen(Scene.MapSelection);
	}

	/// <summary>
	/// The enemy side summons a unit of the army in front of its portal (the PVP client's summon
	/// on the host, or the fake match's enemy), paid from the enemy MP this side keeps.
	/// </summary>
	private void EnemySummon(Definition unitDef, string syncKey)
	{
		MPData mp = Manager.UserProfileManager.EnemyProfile.MpData;
		mp.CurrentMP = Mathf.Max(0f, mp.CurrentMP - float.Parse(unitDef.GetAttributeValue("requireMP")));
		Manager.UserProfileManager.EnemyProfile.MpData = mpGenerator.EnemyData = mp;
		GameObject unit = UnitSpawn("Summon_" + unitDef.Key, unitDef, GetNextSpawnPosition(unitDef, UnitOwner.Enemy), UnitOwner.Enemy);
		if (syncKey != null)
			unit.GetComponent<Character>().syncKey = syncKey;
	}

	/// <summary>
	/// The fake match's enemy plays as a PVP opponent would: it upgrades its MP when it can, else
	/// summons a unit of the player's summon list (its hero is the player's too) when it can afford
	/// it and the cooldown of its last summon is out.
	/// </summary>
	private void PlayFakeEnemy()
	{
		enemySummonCoolDown -= Time.deltaTime;
		mpGenerator.EnemyData = Manager.UserProfileManager.EnemyProfile.MpData;
		if (mpGenerator.UpgradeEnemyMp() || enemySummonCoolDown > 0f || profile.SelectedSummonArmy.Count == 0)
			return;
		Definition unitDef = Manager.ArmyUnitConfig.GetDefinitionByInternalKey(profile.SelectedSummonArmy[Random.Range(0, profile.SelectedSummonArmy.Count)]);
		if (unitDef != null && mpGenerator.EnemyData.CurrentMP >= float.Parse(unitDef.GetAttributeValue("requireMP")))
		{
			EnemySummon(unitDef, null);
			enemySummonCoolDown = float.Parse(unitDef.GetAttributeValue("coolDownTime"));
		}
	}

	/// <summary>A unit's key in the PVP match state, alike on both sides: its side's portal, hero, or the key of its summon.</summary>
	private static string SyncKey(Character unit)
	{
		return unit.isPortal ? "Portal" : unit is Hero ? "Hero" : unit.syncKey;
	}

	/// <summary>The army key of a summon's sync key ("&lt;unit&gt;#&lt;n&gt;", as UnitSpawn gives it).</summary>
	private static string UnitKey(string syncKey)
	{
		return syncKey.Substring(0, syncKey.LastIndexOf('#'));
	}

	private static Character.Direction Mirror(Character.Direction direction)
	{
		if (direction == Character.Direction.None)
			return direction;
		return direction == Character.Direction.Left ? Character.Direction.Right : Character.Direction.Left;
	}

	/// <summary>The PVP client's hero move goes to the host, which moves the hero there.</summary>
	public void SendHeroMove(Character.Direction direction)
	{
		if (!followsHost)
			return;
		Hashtable parameters = new Hashtable();
		parameters[ParamKeyDataSync.MoveDirection] = (int)direction;
		Manager.RequestManager.SendHeroMove(parameters);
	}

	/// <summary>
	/// The PVP host's match state for the client: both sides' units, the time passed and the
	/// client's MP (the enemy MP kept here).
	/// </summary>
	private void SendMatchState()
	{
		GameDataDTO data = new GameDataDTO();
		data.PlayerUnitInfo = UnitInfos(UnitOwner.Player);
		data.EnemyUnitInfo = UnitInfos(UnitOwner.Enemy);
		data.TimePassed = gameTimer.EllapsedTime;
		data.MPData = Manager.UserProfileManager.EnemyProfile.MpData;
		Hashtable parameters = new Hashtable();
		parameters[ParamKeyDataSync.GameData] = data;
		Manager.RequestManager.SendDataSync(parameters);
	}

	private Hashtable UnitInfos(UnitOwner owner)
	{
		Hashtable infos = new Hashtable();
		foreach (Character unit in GetUnits(owner))
		{
			UnitInfo info = new UnitInfo();
			info.Life = unit.Hp;
			info.MoveDirection = unit is Hero ? ((Hero)unit).MoveDirection : Character.Direction.None;
			info.PositionX = unit.transform.position.x;
			info.PositionY = unit.transform.position.y;
			info.PositionZ = unit.transform.position.z;
			infos[SyncKey(unit)] = info;
		}
		return infos;
	}

	/// <summary>
	/// PVP: the host takes the client's hero moves and summons; the client follows the host's match
	/// state (the host's enemy side is its own).
	/// </summary>
	private void HandleMatchData(byte eventCode, Hashtable evData)
	{
		if (levelManager.PlayerWinLose != PlayerWinLose.Normal)
			return;
		if (Manager.RequestManager.CheckCustomRequestCode(CustomRequest.HeroMove, evData))
		{
			if (summonedEnemyHero != null)
				summonedEnemyHero.MoveDirection = Mirror((Character.Direction)(int)evData[ParamKeyDataSync.MoveDirection]);
		}
		else if (Manager.RequestManager.CheckCustomRequestCode(CustomRequest.DataSync, evData))
		{
			if (evData.ContainsKey(ParamKeyDataSync.GameData))
			{
				GameDataDTO data = (GameDataDTO)evData[ParamKeyDataSync.GameData];
				Follow(UnitOwner.Player, data.EnemyUnitInfo);
				Follow(UnitOwner.Enemy, data.PlayerUnitInfo);
				gameTimer.EllapsedTime = data.TimePassed;
				mpGenerator.SyncMPInfo(data.MPData);
			}
			else
			{
				string key = (string)evData[ParamKeyDataSync.Summon];
				EnemySummon(Manager.ArmyUnitConfig.GetDefinitionByInternalKey(UnitKey(key)), key);
			}
		}
	}

	/// <summary>
	/// The client's side as the host has it: each unit at the mirrored place with the host's life;
	/// one the host no longer has fell there (a summon of this side once the host has had it); an
	/// enemy unit not seen before comes out.
	/// </summary>
	private void Follow(UnitOwner owner, Hashtable infos)
	{
		if (infos == null)
			return;
		List<Character> units = GetUnits(owner);
		foreach (Character unit in units.ToArray())
		{
			string key = SyncKey(unit);
			if (infos.ContainsKey(key))
				awaitedSummons.Remove(key);
			else if (!awaitedSummons.Contains(key))
				unit.Sync(unit.transform.position, 0f);
		}
		foreach (DictionaryEntry entry in infos)
		{
			string key = (string)entry.Key;
			UnitInfo info = (UnitInfo)entry.Value;
			Character unit = units.Find(u => SyncKey(u) == key);
			if (unit == null && owner == UnitOwner.Enemy)
			{
				string unitKey = UnitKey(key);
				unit = UnitSpawn("Summon_" + unitKey, Manager.ArmyUnitConfig.GetDefinitionByInternalKey(unitKey), Vector3.zero, owner).GetComponent<Character>();
				unit.syncKey = key;
			}
			if (unit == null)
				continue;
			if (unit is Hero)
				((Hero)unit).MoveDirection = Mirror(info.MoveDirection);
			unit.Sync(envManager.ConvertPositionToOtherSide(owner, new Vector3(info.PositionX, info.PositionY, info.PositionZ)), info.Life);
		}
	}
}

using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// On "GameCore": puts both sides on the field (portals, the player's hero and, in PVP, the enemy
/// hero), spawns units, keeps the live units of each side, reports enemy deaths to the wave
/// resolver, the progress bar and the drops, decides the result and runs the end of the battle.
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

	public Hero SummonedHero { get { return summonedHero; } }
	public Hero SummonedEnemyHero { get { return summonedEnemyHero; } }
	public Character HomePortal { get { return homePortal; } }
	public Character EnemyPortal { get { return enemyPortal; } }
	public UnitCounter UnitCounter { get { return unitCounter; } }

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
		if (owner == UnitOwner.Enemy)
			unitCounter.EnemySpawnList.Add(unit.gameObject);
		return unit.gameObject;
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
		LevelManager levelManager = GetComponent<LevelManager>();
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
		Manager.PopupManager.ShowPopup(new PopupController.PopupHandler(ResultAnswered), def);
	}

	/// <summary>
	/// A PVE stage (not the tutorial) lost by the hero's fall, its home portal standing, offers the
	/// revive popup: the coins and the items picked up in this battle, and the gems a revive costs.
	/// Returns whether it is shown.
	/// </summary>
	public bool OfferRevive()
	{
		LevelManager levelManager = GetComponent<LevelManager>();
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
		GetComponent<LevelManager>().PlayerWinLose = PlayerWinLose.Normal;
		foreach (Character unit in playerUnits)
			unit.TriggerFreezeUnit(false);
		foreach (Character unit in enemyUnits)
			unit.TriggerFreezeUnit(false);
		waveResolver.IsFinishWave = false;
		waveResolver.enabled = true;
	}

	private void ResultAnswered(PopupResponse response)
	{
		if (profile.GameMode == GamePlayMode.PVE && profile.IsGameEnded)
			Manager.SceneManager.LoadSceneWithLoadingScreen(Scene.Ending);
		else
			Manager.SceneManager.LoadSceneWithLoadingScreen(Scene.MapSelection);
	}
}

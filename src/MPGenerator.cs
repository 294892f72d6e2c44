/*
 * Tracks mana for the local player and, when this side runs the match logic, for the enemy too.
 * Awake loads generator rate, cost and capacity from the mpGeneratorLevel definition according to
 * game mode and seeds both sides' MPData; Update then grows mana each frame while TriggerTimer is
 * set and caps it at capacity. Upgrades advance an index into the definition's level array, spend
 * mana, reload the rates and raise genMPRateChangeEvent. In PVP, upgrade requests from the other
 * client arrive through a Photon custom event and are answered with the enemy's new data, while
 * SyncMPInfo overwrites local values from received data.
 */
using ExitGames.Client.Photon.LoadBalancing;
using System;
using System.Collections;
using UnityEngine;

// Script for handle ability of generate mana point
public class MPGenerator : MonoBehaviour {
	
	public event GenMPRateChangeHandler genMPRateChangeEvent;
	
	[SerializeField]
	UIFilledSprite mpBar;
	
	[SerializeField]
	protected UISprite debuffIcon;
	
	[SerializeField]
	protected TweenAlpha debuffTweenAlpha;
	
	LevelConfiguration levelConfig;
	GameConfiguration gameConfig;
	UnitManager unitManager;
	
	int currentLevel;
	GamePlayMode currentGameMode;
	double genMPRate;
	double requireMP;
	double capacity;
	
	/// <summary>
	/// Static, so the value is shared by every instance and outlives this component; Awake resets
	/// it in each mode.
	/// </summary>
	static float playerMP;
	public static  float PlayerMP 
	{
		get
		{
			return playerMP;
		}
		set
		{
			playerMP = value;
		}
	}
	
	public double GenMPRate 
	{
		set 
		{
			genMPRate = value;
		} 
		get 
		{
			return genMPRate;
		}
	}
	
	MPData enemyData;
	public MPData EnemyData 
	{
		set 
		{
			 enemyData = value;
		} 
		get 
		{
			return enemyData;
		}
	}
	
	/// <summary>
	/// Index into mpDef.LevelArray, one less than the level's LevelNum.
	/// </summary>
	int currentMPLevel;
	public int CurrentMPLevel 
	{
		set 
		{
			currentMPLevel = value;
		} 
		get 
		{
			return currentMPLevel;
		}
	}
	
	public double RequireMP 
	{
		set 
		{
			requireMP = value;
		} 
		get 
		{
			return requireMP;
		}
	}
	
	public double Capacity 
	{
		set 
		{
			capacity = value;
		} 
		get 
		{
			return capacity;
		}
	}
	
	Definition mpDef;
	/// <summary>
	/// Mana only grows while this is true; the capacity cap in Update runs either way.
	/// </summary>
	bool triggerTimer;
	
	public bool TriggerTimer 
	{
		set 
		{
			triggerTimer = value;
		} 
		get 
		{
			return triggerTimer;
		}
	}
	
	Character hero;
	
	public GameObject levelup;
	
	public void Awake()
	{
		Debug.Log("MPGenerator - Awake");
		UserProfile selectedProfile = Manager.UserProfileManager.GetSelectedProfile();	
		
		currentLevel = Manager.DungeonConfig.GetStageLevel(selectedProfile.CurrentDungeon, selectedProfile.CurrentStage);
		currentGameMode = selectedProfile.GameMode;
		levelConfig = Manager.LevelConfig;
		gameConfig = Manager.GameConfig;
		
		unitManager = GetComponent<UnitManager>();
		
		triggerTimer = false;
		enemyData = new MPData();
		
		// PVE
		if (currentGameMode == GamePlayMode.PVE)
		{
			// PVE starts from the stage's defaultMP and the generator level already bought in the
			// profile.
			LevelDefinition levelDef = levelConfig.GetLevel(	selectedProfile.CurrentDungeon, 
																selectedProfile.CurrentStage
															);
			mpDef = gameConfig.GetDefinitionByInternalKey("mpGeneratorLevel");
			
			playerMP = float.Parse(levelDef.LevelSetting["defaultMP"]);
			
			ObjectLevelDefinition mpGenerator = selectedProfile.AllSupportLevel["mpGeneratorLevel"];
			
			// LevelNum is one-based, so level 1 maps to index 0.
			currentMPLevel = int.Parse(mpGenerator.LevelNum) - 1;
			
			genMPRate = double.Parse(mpGenerator.GetAttributeValue("genRateInSecond"));
			requireMP = double.Parse(mpGenerator.GetAttributeValue("requireMP"));
			capacity = double.Parse(mpGenerator.GetAttributeValue("capacity"));
			
			enemyData.CurrentMP = playerMP;
			enemyData.GenMPRate = genMPRate;
			enemyData.RequireMP = requireMP;
			enemyData.Capacity = capacity;
		}
		else if ( currentGameMode == GamePlayMode.PVP)
		{
			// Subscribed only in PVP, so only PVP answers upgrade requests from the other client.
			Manager.PhotonNetworkManager.CustomEventHandler += HandleRequestUpgradeMP;
			mpDef = gameConfig.GetDefinitionByInternalKey("mpGeneratorLevel");
			
			// Both sides take the first level's rate, cost and capacity and start with 20 mana,
			// replacing what the profiles held.
			ObjectLevelDefinition mpGenerator = (ObjectLevelDefinition) mpDef.LevelArray[0];
			
			playerMP = 20f;
			currentLevel = int.Parse(mpGenerator.LevelNum) - 1;
			
			genMPRate = double.Parse(mpGenerator.GetAttributeValue("genRateInSecond"));
			requireMP = double.Parse(mpGenerator.GetAttributeValue("requireMP"));
			capacity = double.Parse(mpGenerator.GetAttributeValue("capacity"));
			
			MPData mpData = Manager.UserProfileManager.PvpProfile.MpData;
			
			mpData.GenMPRate = genMPRate;
			
			mpData.RequireMP = requireMP;
			
			mpData.Capacity = capacity;
			
			mpData.CurrentMP = playerMP;
			
			mpData.CurrentMPLevel = currentMPLevel;
			
			// The changed data is assigned back to the profile's MpData so later reads see the
			// seeded values.
			Manager.UserProfileManager.PvpProfile.MpData = mpData;
			
			enemyData.CurrentMP = playerMP;
			
			enemyData.CurrentMPLevel = currentLevel;
			
			enemyData.GenMPRate = genMPRate;
			
			enemyData.RequireMP = requireMP;
			
			enemyData.Capacity = capacity;
			
			Manager.UserProfileManager.EnemyProfile.MpData = enemyData;
		}
		else if ( currentGameMode == GamePlayMode.FakePVP)
		{

			mpDef = gameConfig.GetDefinitionByInternalKey("mpGeneratorLevel");
			
			ObjectLevelDefinition mpGenerator = (ObjectLevelDefinition) mpDef.LevelArray[0];
			
			playerMP = 20f;
			currentLevel = int.Parse(mpGenerator.LevelNum) - 1;
			
			genMPRate = double.Parse(mpGenerator.GetAttributeValue("genRateInSecond"));
			requireMP = double.Parse(mpGenerator.GetAttributeValue("requireMP"));
			capacity = double.Parse(mpGenerator.GetAttributeValue("capacity"));
			
			MPData mpData = Manager.UserProfileManager.PvpProfile.MpData;
			
			mpData.GenMPRate = genMPRate;
			
			mpData.RequireMP = requireMP;
			
			mpData.Capacity = capacity;
			
			mpData.CurrentMP = playerMP;
			
			mpData.CurrentMPLevel = currentMPLevel;
			
			Manager.UserProfileManager.PvpProfile.MpData = mpData;
			
			enemyData.CurrentMP = playerMP;
			
			enemyData.CurrentMPLevel = currentLevel;
			
			enemyData.GenMPRate = genMPRate;
			
			enemyData.RequireMP = requireMP;
			
			enemyData.Capacity = capacity;
			
			Manager.UserProfileManager.EnemyProfile.MpData = enemyData;
		}
	}
	
	public void Update()
	{
		if (triggerTimer == true)
		{
			float addResult = genMPRate <= 0 ? 
							  0 : 
						  	  (float) Math.Round(genMPRate, 2);
								  
			// The rate is rounded to two places first: at 1.234 per second and a 0.5 second frame,
			// 1.23 times 0.5 adds 0.615.
			playerMP += Time.deltaTime * addResult;	
		}
		
		playerMP = (float) Math.Min(playerMP, capacity);
		
		// Reads as PVP-and-host, or FakePVP, since && binds tighter than ||; only then does this
		// side publish its own mana and grow the enemy's.
		if ( currentGameMode == GamePlayMode.PVP 
			&& Manager.PhotonNetworkManager.IsHost() 
			|| currentGameMode == GamePlayMode.FakePVP )
		{

			MPData mpData = Manager.UserProfileManager.PvpProfile.MpData;
			mpData.CurrentMP = playerMP;
			Manager.UserProfileManager.PvpProfile.MpData = mpData;
			
			if (triggerTimer == true)
			{
				// Re-read from the profile each frame so changes written there, such as those from
				// UpgradeEnemyMp, carry into the growth step.
				enemyData = Manager.UserProfileManager.EnemyProfile.MpData;
				
				float addResult = enemyData.GenMPRate <= 0 ? 0 : (float) Math.Round(enemyData.GenMPRate, 2);
				enemyData.CurrentMP += Time.deltaTime * addResult;
				
				enemyData.CurrentMP = (float) Math.Min(enemyData.CurrentMP, enemyData.Capacity);
				Manager.UserProfileManager.EnemyProfile.MpData = enemyData;
			}
		}
	}
	
	public bool IsMaxMPLevel()
	{
		// With three levels, indices 0 and 1 can still upgrade and index 2 is the maximum.
		if (currentMPLevel + 1 < mpDef.LevelArray.Count)
		{
			return false;
		}
		
		return true;
	}
	
	public bool UpgradeMPGenerator()
	{
			
		if (currentMPLevel + 1 < mpDef.LevelArray.Count)
		{
			currentMPLevel += 1;
			// The cost is the current level's requireMP, read before the next level's values
			// replace it; mana below the cost floors at 0 instead of going negative.
			playerMP = Mathf.Max(0, (float) (playerMP - requireMP));
			
			ObjectLevelDefinition mpGenerator = (ObjectLevelDefinition) mpDef.LevelArray[currentMPLevel];
			
			genMPRate = double.Parse(mpGenerator.GetAttributeValue("genRateInSecond"));
			requireMP = double.Parse(mpGenerator.GetAttributeValue("requireMP"));
			capacity = double.Parse(mpGenerator.GetAttributeValue("capacity"));

			// Only the PVP modes mirror the player's data into the PVP profile; PVE keeps it
			// local.
			switch(currentGameMode)
			{
				case GamePlayMode.PVP:
				case GamePlayMode.FakePVP:
					MPData mpData = Manager.UserProfileManager.PvpProfile.MpData;
					
					mpData.GenMPRate = genMPRate;
			
					mpData.RequireMP = requireMP;
					
					mpData.Capacity = capacity;
					
					mpData.CurrentMP = playerMP;
					
					mpData.CurrentMPLevel = currentMPLevel;
					
					Manager.UserProfileManager.PvpProfile.MpData = mpData;
				break;
			}
			
			if (genMPRateChangeEvent != null)
			{
				genMPRateChangeEvent(UnitOwner.Player, (float) genMPRate );
			}
			
			PlayUpLevelEffect(UnitOwner.Player);
			return true;
		}
		
		return false;
	}
	
	public bool UpgradeEnemyMp()
	{

		// Unlike the player upgrade, the enemy must also hold enough mana; otherwise nothing
		// changes and false is returned.
		if (enemyData.CurrentMPLevel + 1 < mpDef.LevelArray.Count 
			&& enemyData.CurrentMP >= enemyData.RequireMP )
		{
			enemyData.CurrentMPLevel += 1;
			enemyData.CurrentMP = Mathf.Max(0, (float) (enemyData.CurrentMP - enemyData.RequireMP));
			
			ObjectLevelDefinition mpGenerator = (ObjectLevelDefinition) mpDef.LevelArray[enemyData.CurrentMPLevel];
			
			enemyData.GenMPRate = double.Parse(mpGenerator.GetAttributeValue("genRateInSecond"));
			enemyData.RequireMP = double.Parse(mpGenerator.GetAttributeValue("requireMP"));
			enemyData.Capacity = double.Parse(mpGenerator.GetAttributeValue("capacity"));
			
			// Saved to the profile so Update's next read of the enemy data keeps the upgrade.
			Manager.UserProfileManager.EnemyProfile.MpData = enemyData;
			
			if (genMPRateChangeEvent != null)
			{
				genMPRateChangeEvent(UnitOwner.Enemy, (float) enemyData.GenMPRate );
			}

			PlayUpLevelEffect(UnitOwner.Enemy);
			return true;
		}
		
		return false;
	}
	
	public void ChangeMPBar(Color color)
	{
		mpBar.color = color;
	}
	
	public void PlayDebuffEffect(bool trigger)
	{
		debuffIcon.enabled = trigger;
		
		// Reset restarts the fade so each trigger begins from the tween's start.
		debuffTweenAlpha.Reset();
		debuffTweenAlpha.enabled = trigger;
	}
	
	public void PlayUpLevelEffect(UnitOwner unitOwner)
	{
		if (levelup == null)
		{
			Debug.LogWarning("Missing Levelup prefab");
			return ;
		}
		
		// The effect is parented to the given side's summoned hero so it moves with that hero.
		Hero anchorHero = unitOwner == UnitOwner.Player ? unitManager.SummonedHero : unitManager.SummonedEnemyHero;
		GameObject levelupObj = (GameObject) Instantiate(levelup, anchorHero.transform.position, Quaternion.identity);
		levelupObj.transform.parent = anchorHero.transform;
	}
	
	/// <summary>
	/// Replaces every local generator value, including the current mana, with the given data.
	/// </summary>
	public void SyncMPInfo(MPData mpData)
	{
		playerMP = mpData.CurrentMP;
		currentMPLevel = mpData.CurrentMPLevel;
		genMPRate = mpData.GenMPRate;	
		requireMP = mpData.RequireMP;
		capacity = mpData.Capacity;
	}

	public void HandleRequestUpgradeMP(byte eventCode, Hashtable evData)
	{
		// Events that are not upgrade requests are ignored.
		if (!Manager.RequestManager.CheckCustomRequestCode(CustomRequest.UpgradeMP, evData))
			return;
		
		if (!evData.Contains(ParamKeyUpgradeMP.IsHostUpgrade))
		{
			Debug.Log("Require ParamKeyDataSync not found");
			return;
		}
		
		// True means the sender already upgraded on its side, so only the enemy's effect is shown
		// here; false asks this side to upgrade the enemy and reply with the outcome.
		if ((bool) evData[ParamKeyUpgradeMP.IsHostUpgrade] == true)
		{
			PlayUpLevelEffect(UnitOwner.Enemy);	
		}
		else
		{
			bool result = UpgradeEnemyMp();
			// This is the same table, not a copy: the result replaces the client's flag and the
			// data goes under the key MPButton reads, so the response applies a done upgrade.
			Hashtable content = evData;
			
			content[ParamKeyUpgradeMP.IsHostUpgrade] = result;
			content[ParamKeyUpgradeMP.MPDataSyncData] = enemyData;

			Manager.ResponseManager.SendResponseUpgradeMP(evData);	
		}
	}
}

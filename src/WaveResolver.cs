/*
 * Spawns PVE enemy waves from the stage's level definition, timed by the scene's Timer object.
 * Each frame, once the wave interval has passed since the previous wave ended, it spawns the
 * current wave's units one at a time, more than a second apart, then moves to the next wave. A
 * critical wave holds its start until UnitDead sees at most two enemies left and a two-second
 * delay runs out.
 */
using UnityEngine;
using System.Collections;
using System;

// Wave solution of pve play mode

public class WaveResolver : MonoBehaviour {
	
	public event CriticalWaveEvent criticalWaveHandler;
	
	const float SPAWN_TIME_UNIT = 1f;
	
	UnitManager 		unitManager;		
	LevelConfiguration	levelConfig;
	GameTimer			wavetimer;
	
	int					currentLevel;
	float				lastWaveTime;
	float				lastSpawnTime;
	
	LevelDefinition		levelDefinition;
	WaveDefinition		nextWave;

	// spawn sequence is finished
	bool				isFinishWave;
	/// <summary>
	/// Set when a critical wave becomes next; cleared only by PendingSpwan.
	/// </summary>
	bool				pendingSpawn;
	
	public bool IsFinishWave 
	{
		set 
		{
			isFinishWave = value;
		} 
		get 
		{
			return isFinishWave;
		}
	}
	
	public void Start()
	{
		unitManager = GetComponent<UnitManager>();
		wavetimer = GameObject.Find("Timer").GetComponent<GameTimer>();
		
		levelConfig = Manager.LevelConfig;
		UserProfile selectedProfile = Manager.UserProfileManager.GetSelectedProfile();	
		currentLevel = Manager.DungeonConfig.GetStageLevel(	selectedProfile.CurrentDungeon, 
															selectedProfile.CurrentStage);
		
		// Outside PVE no wave is set up, so nextWave stays null and UnitDead returns early.
		if (selectedProfile.GameMode == GamePlayMode.PVE)
			SetupWaveResolver( selectedProfile.CurrentDungeon, selectedProfile.CurrentStage);
	}
	
	public void Update()
	{	
		CheckWaveSpawn();	
	}
	
	public void UnitDead(object sender)
	{
		if (nextWave == null)
		{
			return ;
		}
		
		if (!isFinishWave 
			&& nextWave.CriticalWave 
			&& unitManager.UnitCounter.EnemySpawnList.Count <= 2)
		{
			criticalWaveHandler();
			// Stopping first keeps a single pending timer, so repeated deaths restart the two
			// seconds instead of stacking.
			StopCoroutine("PendingSpwan");
			StartCoroutine("PendingSpwan");
		}
	}
	
	private void CheckWaveSpawn()
	{
		try
		{
				// With WaveInterval 5 and the last wave ending at 20 s, units start after 25 s,
				// each more than a second after the one before.
				if ( !isFinishWave && (wavetimer.GetTimeBaseOnSecond() - lastWaveTime) > nextWave.WaveInterval && !pendingSpawn)
				{
					//Check all unit of wave is spawned or not.
					if ( nextWave.HasNextArmy() && 
						(wavetimer.GetTimeBaseOnSecond() - lastSpawnTime) > SPAWN_TIME_UNIT
						)
					{
						Definition unitDef = nextWave.MoveToNextArmy();
						string spawnUnitName = GetSpawnEnemyName(levelDefinition.GetCursor(), nextWave.GetCursor(), unitDef.Key);
						unitManager.UnitSpawn(spawnUnitName, 
											unitDef, 
											unitManager.GetNextSpawnPosition(unitDef, UnitOwner.Enemy),
											UnitOwner.Enemy);
											
						lastSpawnTime = wavetimer.GetTimeBaseOnSecond();
					}
					
					// Checked in the same frame as the spawn, so the wave advances as soon as its
					// last unit is out.
					if ( !nextWave.HasNextArmy() )
					{
						lastWaveTime = wavetimer.GetTimeBaseOnSecond();
						
						if ( levelDefinition.HasNextWave() )
						{
							nextWave = levelDefinition.MoveToNextWave();
							pendingSpawn = nextWave.CriticalWave;
							
							Debug.Log("Last Wave Time : " + lastWaveTime);
							Debug.Log("wave : " + levelDefinition.GetCursor() + ", Army count : " + nextWave.ArmyCount());
						}
						else 
						{
							isFinishWave = true;
							Debug.Log("Finish all Wave, Time : " + lastWaveTime);
						}
					}
				}
		}
		catch(Exception e)
		{
			// The exception is logged and that frame's spawning is skipped; the next frame tries
			// again.
			Debug.Log(e.Message);
		}
	}
	
	IEnumerator PendingSpwan()
	{
		yield return new WaitForSeconds(2f);
		pendingSpawn = false;
	}
	
	private void SetupWaveResolver(int dungeon, int stage)
	{	
		lastWaveTime = 0f;
		levelDefinition = levelConfig.GetLevel(dungeon, stage);
		// The iterator is reset before the first MoveToNextWave so waves start from the beginning.
		levelDefinition.ResetIterator();
		
		nextWave = levelDefinition.MoveToNextWave();	

		Debug.Log("Last Wave Time : " + lastWaveTime);
	}
	
	string GetSpawnEnemyName(int waveNo, int count, string unitKey)
	{
		// Wave 3, unit 7 and key Goblin give Wave03_07_Goblin.
		return "Wave" + waveNo.ToString("00") + "_" 
			   + count.ToString("00") + "_" 
			   + unitKey;
	}
	
	public void OnGUI2()
    {
		string debugString = wavetimer.FormatTime + "\n";
		debugString += "Unit Spawn Time : " + lastSpawnTime.ToString(".00");
		debugString += "\nwave : " + levelDefinition.GetCursor() + ", Army count : " + nextWave.ArmyCount();
		
		string debugPanelName = "WaveResolver";
		
		// Replaces the panel's text if present, otherwise adds it.
		if (ScreenDebug.screenMessage.ContainsKey(debugPanelName))
		{
			ScreenDebug.screenMessage[debugPanelName] = debugString;			
		}
		else
		{
			ScreenDebug.screenMessage.Add(debugPanelName, debugString);
		}	
    }
}

/*
 * Stage progress bar for non-PvP games. It counts the enemies the stage expects, then on each
 * UnitDead it moves a marker right by one step, shrinks the fill, and updates an optional
 * remaining-kill label. AddStageEnemies raises the total partway through a stage and recomputes
 * the step, so the marker still ends at the bar's end. In PVP and FakePVP the object deactivates
 * itself instead.
 */
using UnityEngine;

public class ProgressBar : MonoBehaviour {
	
	private LevelConfiguration levelConfig;
	
    [SerializeField] private UIFilledSprite waveBar;
    [SerializeField] private UISprite wavePoint;
	[SerializeField] private UISprite bgWave;
	[SerializeField] private UISprite waveBarBase;
    [SerializeField] private UILabel killRemain;
    private bool killRemainSet;

    private int stageEnemies;
	private int killedCounter;
	private float stepSize;


	public void Start()
	{
		levelConfig = Manager.LevelConfig;
        UserProfile profile = Manager.UserProfileManager.GetSelectedProfile();	
		if(profile.GameMode == GamePlayMode.PVP ||
			profile.GameMode == GamePlayMode.FakePVP)
		{
			gameObject.SetActive(false);
		}
		else
		{
		    LevelDefinition lvlDef = levelConfig.GetLevel(profile.CurrentDungeon, profile.CurrentStage);
            string killCount = null;
            // A preset killCount takes priority and also turns on the remaining-kill label;
            // otherwise the total is the sum of every wave's army count.
            if (lvlDef.PresetSetting.TryGetValue("killCount", out killCount))
            {
                if (killCount != null)
                {
                    killRemain.enabled = true;
                    killRemain.text = killCount;
                    killRemainSet = true;
                }

                stageEnemies = int.Parse(killCount);
            }
            else
            {
                for (int i = 0; i < lvlDef.WaveList.Count; i++)
                {
                    // WaveList items are cast to WaveDefinition, so it must hold only those.
                    WaveDefinition waveDef = (WaveDefinition)lvlDef.WaveList[i];
                    stageEnemies += waveDef.ArmyList.Count;
                }
            }
			// The step is bar width divided by enemy count; for example, 20 enemies on a bar
			// scaled to 400 move the marker 20 per kill.
			stepSize = 1f/stageEnemies*waveBar.transform.localScale.x;
		}
	}	
	
	/// <summary>
	/// Spreads the bar length that is still unused over the enemies still to kill, so the marker does
	/// not jump back and reaches the bar end with the last kill.
	/// </summary>
	public void AddStageEnemies(int count)
	{
		stageEnemies += count;
        // Worked example: 20 enemies and width 400 give a step of 20. After 5 kills, 100 of the
        // width is used; adding 10 makes 30 enemies, 25 still to kill, so the step becomes 300/25
        // = 12.
        stepSize = 1f / (stageEnemies - killedCounter) * (waveBar.transform.localScale.x - killedCounter * stepSize);
	}

	public void UnitDead(object sender)
	{
		killedCounter++;
        // The label is updated only when a preset killCount enabled it, and it is clamped so extra
        // kills never show a negative number.
        if (killRemain != null && killRemainSet)
        {
            killRemain.text = System.Math.Max(0, stageEnemies - killedCounter).ToString();
        }

        if (wavePoint != null)
        {
            Vector3 v = wavePoint.gameObject.transform.localPosition;
            v.x += stepSize;
            wavePoint.gameObject.transform.localPosition = v;
        }

		// Casting before dividing avoids integer division; 5 kills out of 20 leave a fill of 0.75.
		waveBar.fillAmount = (float)(stageEnemies - killedCounter)/stageEnemies;
	}
}

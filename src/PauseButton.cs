using UnityEngine;
using System.Collections;

/// <summary>
/// Pause control for single-player play; in PVP and FakePVP it deactivates itself and ignores
/// clicks.
/// </summary>
public class PauseButton : MonoBehaviour {
	
	public delegate void PauseButtonHandler(bool isPaused);
	public PauseButtonHandler pauseButtonHandler;
	
	[SerializeField] private UISprite pauseImage;
	private LevelManager levelManager; 
	private PlayMakerFSM gameCoreFsm;
	
	// Use this for initialization
	public void Start () {
		if(Manager.UserProfileManager.GetSelectedProfile().GameMode == GamePlayMode.PVP ||
			Manager.UserProfileManager.GetSelectedProfile().GameMode == GamePlayMode.FakePVP)
		{
			gameObject.SetActive(false);
			pauseImage.enabled = false;
		}
        levelManager = GameObject.Find("GameCore").GetComponent<LevelManager>();
        gameCoreFsm = levelManager.GetComponent<PlayMakerFSM>();
	}
    /// <summary>
    /// Escape acts as the pause key, but only while the core FSM is in "InGame" and no popup is
    /// already open, so one press cannot stack pause popups.
    /// </summary>
    void Update()
    {
        // don't pausing if battle stage is not found
        if (gameCoreFsm.ActiveStateName != "InGame")
        {
            return;
        }

        if (!Manager.PopupManager.IsShowing && Input.GetKeyDown(KeyCode.Escape))
        {
            OnClick();
        }
    }
	/// <summary>
	/// Shows the pause popup and pauses the level only if it is not already paused, so handlers
	/// receive true once per pause.
	/// </summary>
	public void OnClick()
	{
		if(Manager.UserProfileManager.GetSelectedProfile().GameMode == GamePlayMode.PVP ||
				Manager.UserProfileManager.GetSelectedProfile().GameMode == GamePlayMode.FakePVP)
		{
			return;
		}
		
        Localization localization = Localization.instance;
		
		Hashtable attrMap = new Hashtable();
		attrMap.Add("Title", localization.Get("txt_CPause"));
		attrMap.Add("ContinueButtonLabel", localization.Get("txt_Continue"));
		attrMap.Add("RestartButtonLabel", localization.Get("txt_Restart"));
		attrMap.Add("ExitButtonLabel", localization.Get("txt_Exit"));
		
		string key = ((int)PopupType.Pause).ToString();
		Definition definition = new Definition(key);
		definition.AttributeMap = attrMap;
        Manager.PopupManager.ShowPopup(PauseResponse, definition);

		// PauseInGame appears to toggle: this branch calls it to pause, and PauseResponse calls it
		// again to resume.
		if(!levelManager.isGamePaused())  // means not pausing
		{	
			levelManager.PauseInGame();

	        if (pauseButtonHandler != null)
	            pauseButtonHandler(true);
		}
	}
	
	/// <summary>
	/// Each of Confirm (Continue), Cancel (Restart) and Close (Exit) resumes via the same toggle;
	/// only Cancel reports false to the handler, the others report true. Restart then plays the
	/// battle again from its start, a stage as the map starts it (its energy checked and taken);
	/// Exit leaves for the world map, as a lost stage does.
	/// </summary>
	private void PauseResponse(PopupResponse response)
	{
		switch(response)
		{
			case PopupResponse.Confirm:
			case PopupResponse.Cancel:
			case PopupResponse.Close:
				if(levelManager.isGamePaused()) //means pausing
				{
					levelManager.PauseInGame();

					if (response == PopupResponse.Cancel && pauseButtonHandler != null)
						pauseButtonHandler(false);
					else if (pauseButtonHandler != null)
						pauseButtonHandler(true);
				}
				if (response == PopupResponse.Cancel)
				{
					if (levelManager.tutorialMode || Manager.EnergyControl.DeductStageEPCost())
						Manager.SceneManager.LoadSceneWithLoadingScreen(Manager.SceneManager.CurrentScene);
					else
						Manager.EnergyControl.ShowEPWarning();
				}
				else if (response == PopupResponse.Close)
				{
					Manager.SceneManager.LoadSceneWithLoadingScreen(Scene.MapSelection);
				}
                
                break;
		}
	}

    /// <summary>
    /// Pauses when the app goes to the background; levelManager may still be null if Start has not
    /// run, so the popup is shown and the pause call is skipped.
    /// </summary>
    private void OnApplicationPause(bool pause)
    {
        if (pause)
        {
			if ((levelManager == null) || (!levelManager.isGamePaused()))
			{
				if(!Manager.PopupManager.IsShowing)
				{
			        Localization localization = Localization.instance;
					Hashtable attrMap = new Hashtable();
					attrMap.Add("Title", localization.Get("txt_CPause"));
					attrMap.Add("ContinueButtonLabel", localization.Get("txt_Continue"));
					attrMap.Add("RestartButtonLabel", localization.Get("txt_Restart"));
					attrMap.Add("ExitButtonLabel", localization.Get("txt_Exit"));
					
					string key = ((int)PopupType.Pause).ToString();
					Definition definition = new Definition(key);
					definition.AttributeMap = attrMap;
			        Manager.PopupManager.ShowPopup(PauseResponse, definition);
					
					if (levelManager != null)
						levelManager.PauseInGame();
				}
			}
		}
    }
}

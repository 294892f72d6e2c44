/*
 * Runs one battle from setup to result. Awake reads the selected profile's game mode and sets up
 * the timer and analytics, and for PVP it also hooks up the Photon handlers; Start subscribes to
 * the unit manager's win/lose callback. A result can come from the unit manager, the time-up check
 * in Update, a game-end request from the host, or a disconnect, and each of these ends in
 * ProcessGameEnd. ProcessGameEnd keeps the first non-Normal result, broadcasts it to both sides
 * and restarts WaitForSecondsGameEnd, which stops units and timer and sends the GAME_END event to
 * the PlayMaker FSM. In PVP the host decides the result and sends the mirrored outcome to the
 * other player.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ExitGames.Client.Photon.LoadBalancing;

/// <summary>
/// The numeric values matter: HandleRequestGameEnd rebuilds this enum from an int in network data,
/// so both peers must use the same numbers.
/// </summary>
public enum PlayerWinLose {
	Normal = 0,
	Win = 1,
	Lose = 3,
	Draw = 2
}

/// <summary>
/// The int value of this enum goes into the FSM variable "playerDisconnect" and is compared in
/// ShowDisconnectPopup, so the order None 0, Player 1, Opponent 2 must stay as it is.
/// </summary>
public enum DisconnectState {
	None,
	Player,
	Opponent
}

public class LevelManager : MonoBehaviour {
	private const string GAME_END_EVENT_NAME = "GameCore/GAME_END";
	private const string EVENT_NAME_FINISHED = "FINISHED";
	/// <summary>
	/// Stays 0 unless the PVE level preset has "timeLimit"; Update ends a PVE battle on time-up
	/// only when this is above 0.
	/// </summary>
	private float presetTimeLimit;
	
	/// <summary>
	/// Normal while the battle runs; ProcessGameEnd sets it only once, and later calls never
	/// overwrite it.
	/// </summary>
	public PlayerWinLose playerWinLose;
	public PlayerWinLose PlayerWinLose {
		get { return playerWinLose; }
		set { playerWinLose = value; }
	}
	
	public UnitManager unitManager;
	private MPGenerator mpGenerator;
	private PlayMakerFSM gameCoreFsm;
	private DropItemsManager dropItemsManager;
	private GameTimer gameTimer;
	
	private string statusMsg = string.Empty;
	/// <summary>
	/// Pause flag flipped by PauseInGame; at game end it is also copied into the MP generator's
	/// TriggerTimer.
	/// </summary>
	private bool trigger;
	
	public bool tutorialMode = false;
	
	/// <summary>
	/// Ticket of the retry popup, which ShowDisconnectPopup hides before it shows its own popup.
	/// </summary>
	private int retryPopupTicket;
	public int RetryPopupTicket {
		set { retryPopupTicket = value; }
		get { return retryPopupTicket; }
	}
	
	private GamePlayMode currentGameMode;
	public static int CurrentLevel{ get; private set; }
	/// <summary>
	/// PVE sets this to false; both PVP modes set it to true in Awake until the ready handshake
	/// (PVP) or the 3-second delay (FakePVP) clears it.
	/// </summary>
	private bool pendingStartGame = false;
	public bool PendingStartGame {
		get { return pendingStartGame; }
	}
	
	private int PVP_TIME_LIMIT = 180;
	
	/// <summary>
	/// Only PVE waits this long before the end sequence; both PVP modes set it to 0, and a PVE loss
	/// sets it to 1.5.
	/// </summary>
	public float endGameWaitTime = 3f;
	private int pvpAwardPoint;
	/// <summary>
	/// Set once the host's game-end request arrives, so the guest's own award calculation in
	/// ProcessGameEnd no longer replaces the host's value.
	/// </summary>
	private bool pvpPointReceived;
	public int PvpAwardPoint {
		get { return pvpAwardPoint; }
		set { pvpAwardPoint = value; }
	}
	
	/// <summary>
	/// Time.timeScale saved when pausing and put back when unpausing.
	/// </summary>
	private float pauseTimeScale = 1f;
	
	void Awake() 
	{
		currentGameMode = Manager.UserProfileManager.GetSelectedProfile().GameMode;
		
		UserProfile profile = Manager.UserProfileManager.GetSelectedProfile();
		
		gameTimer = GameObject.Find("Timer").GetComponent<GameTimer>();
		
		mpGenerator = GetComponent<MPGenerator>();
		gameCoreFsm = GetComponent<PlayMakerFSM>();
		
		dropItemsManager = GetComponent<DropItemsManager>();
		Debug.Log("LevelMange Awake " + profile.CurrentDungeon + ":" + profile.CurrentStage);
		// Level comes from the dungeon config here; both PVP modes then override it with 1.
		CurrentLevel = Manager.DungeonConfig.GetStageLevel(profile.CurrentDungeon, profile.CurrentStage);
		Hashtable dict = new Hashtable();
		
		switch(currentGameMode) 
		{
		case GamePlayMode.PVE:
			LevelDefinition levelScheme = Manager.LevelConfig.GetLevel(profile.CurrentDungeon, profile.CurrentStage);
			// float.Parse throws if the preset value is not a number.
			if(levelScheme.PresetSetting.ContainsKey("timeLimit")) {
				gameTimer.TimeLimit = float.Parse(levelScheme.PresetSetting["timeLimit"]);
				presetTimeLimit = gameTimer.TimeLimit;
			}
			pendingStartGame = false;
		
			dict.Clear();
			dict.Add("ProfileHero", Manager.UserProfileManager.GetSelectedHero());
			dict.Add("InGameHero", profile.IngameHeroKey);
			dict.Add("Level Progress", profile.CurrentDungeon.ToString("00") + "," + profile.CurrentStage.ToString("00"));
			// Only dungeons 0–3 and stages 0–21 get a numbered report name; dungeon 2, stage 5
			// gives "[PVE] Start of stage 02-05".
			if( profile.CurrentDungeon >= 0 && profile.CurrentDungeon <= 3
				&& profile.CurrentStage >= 0 && profile.CurrentStage <= 21){
				M3Wrapper.Report("[PVE] Start of stage "+profile.CurrentDungeon.ToString("00")+"-"+profile.CurrentStage.ToString("00"),dict);
			}
			else{
				M3Wrapper.Report("[PVE] Start of stage ", dict);
			}
			break;
		case GamePlayMode.PVP:
			Manager.M3Wrapper.CompleteAction("1stPVP");
			pendingStartGame = true;
		
			CurrentLevel = 1;
			// Each custom handler checks the request or response code itself, so all four can
			// share one event; OnDisable resets the custom handlers and removes this network
			// handler.
			Manager.PhotonNetworkManager.EventHandler += new PhotonNetworkManager.PhotonEventHandler(HandleNetworkEvent);
			Manager.PhotonNetworkManager.CustomEventHandler += new PhotonNetworkManager.PhotonCustomEventHandler(HandleStartGameReady);
			Manager.PhotonNetworkManager.CustomEventHandler += new PhotonNetworkManager.PhotonCustomEventHandler(HandleResponseGameReady);
			Manager.PhotonNetworkManager.CustomEventHandler += new PhotonNetworkManager.PhotonCustomEventHandler(HandleRequestGameEnd);
			Manager.PhotonNetworkManager.CustomEventHandler += new PhotonNetworkManager.PhotonCustomEventHandler(HandleRetryRequest);
			
			endGameWaitTime = 0;
			gameTimer.TimeLimit = PVP_TIME_LIMIT;
			
			dict.Clear();
			dict.Add("Hero", Manager.UserProfileManager.GetSelectedHero());
			M3Wrapper.Report("[PVP] Start of PVP", dict);
		
			// Stopping by name first makes sure only one start-delay coroutine runs.
			StopCoroutine("WaitForSecondsStartGame");
			StartCoroutine("WaitForSecondsStartGame");
			break;
		// Same setup as PVP but with no network handlers: the delayed coroutine just clears
		// pendingStartGame.
		case GamePlayMode.FakePVP:
			Manager.M3Wrapper.CompleteAction("1stPVP");
			pendingStartGame = true;
		
			CurrentLevel = 1;
			endGameWaitTime = 0;
			gameTimer.TimeLimit = PVP_TIME_LIMIT;
			
			dict.Clear();
			dict.Add("Hero", Manager.UserProfileManager.GetSelectedHero());
			M3Wrapper.Report("[PVP] Start of PVP", dict);
		
			StopCoroutine("WaitForSecondsStartGame");
			StartCoroutine("WaitForSecondsStartGame");
			break;
		}
	}
	
	IEnumerator WaitForSecondsStartGame()
	{
		// WaitForSeconds uses scaled time, so a pause (timeScale 0) holds this delay.
		yield return new WaitForSeconds(3f);
		
		switch(currentGameMode) {
			case GamePlayMode.PVP:
				// The opponent left before the battle (in the selection menu), or the connection did:
				// no one would answer.
				if (Manager.PhotonNetworkManager.GetOpponentName() == null) {
					HandleNetworkEvent(PhotonNetworkEvent.PlayerDisconnected, 0);
					break;
				}
				// The peer's HandleStartGameReady clears its own flag and replies, and
				// HandleResponseGameReady then clears this side's flag.
				Manager.RequestManager.SendStartGameReady(new Hashtable());
				break;
			case GamePlayMode.FakePVP:
				pendingStartGame = false;
				break;
		}
	}
	
	public void OnDisable()
	{
		if(Manager.PhotonNetworkManager != null ) {
			Manager.PhotonNetworkManager.ResetCustomEventHandler();
			Manager.PhotonNetworkManager.EventHandler -= new PhotonNetworkManager.PhotonEventHandler(HandleNetworkEvent);
		}
	}
	
	// Use this for initialization
	void Start () 
	{
		if(unitManager == null) 
		{
			unitManager = GetComponent<UnitManager>();
		}
		// Start runs after Awake, so unitManager may come from the inspector or from this
		// GameObject.
		unitManager.winLoseHandler += CheckWinLose;
	}
	
	/// <summary>
	/// A sender that is not a UnitManager yields Normal, which is ignored. The battle ends only on
	/// a new non-Normal result. A PVP host also saves the record and tells the guest the mirrored
	/// result.
	/// </summary>
	public void CheckWinLose(object sender) 
	{
		PlayerWinLose winLoseState = PlayerWinLose.Normal;
		if(sender is UnitManager) {
			UnitManager unitManager = (UnitManager)sender;
			winLoseState = unitManager.CheckWinLose();
		}
		if(playerWinLose != winLoseState && winLoseState != PlayerWinLose.Normal)
		{
			ProcessGameEnd(winLoseState);
			
			if(currentGameMode == GamePlayMode.PVP && Manager.PhotonNetworkManager.IsHost()) {
				Manager.UserProfileManager.SavePVPRecord(winLoseState);
				SendGameEndRequest();
			}
		}

	}
	
	/// <summary>
	/// Can be called more than once: only the first call stores the state and plays the sound, but
	/// every call broadcasts the passed result and restarts the end coroutine. A draw sets elapsed
	/// time to the full limit.
	/// </summary>
	public void ProcessGameEnd(PlayerWinLose playerWinLose) 
	{
		Manager.Audio.StopBackgroundMusic();
		if(this.playerWinLose == PlayerWinLose.Normal) {
			this.playerWinLose = playerWinLose;
			if(this.playerWinLose == PlayerWinLose.Draw) {
				gameTimer.EllapsedTime = gameTimer.TimeLimit;
			} else if(this.playerWinLose == PlayerWinLose.Win) {
				Manager.Audio.SoundControl.PlaySFX((int)SoundControl.InGameSFX.Victory,false);
			} else {
				endGameWaitTime = 1.5f;
				Manager.Audio.SoundControl.PlaySFX((int)SoundControl.InGameSFX.Fail,false);
			}
		}
		
		if(currentGameMode == GamePlayMode.PVE) {
			unitManager.BroadcastWinLoseEvent(UnitOwner.Player, playerWinLose);
			// The enemy gets Lose only when the player wins; a player draw or loss gives the enemy
			// Win.
			unitManager.BroadcastWinLoseEvent(UnitOwner.Enemy, playerWinLose == PlayerWinLose.Win ? PlayerWinLose.Lose : PlayerWinLose.Win);
			unitManager.StopWaveResolver();
		} else {
			unitManager.BroadcastWinLoseEvent(UnitOwner.Player, playerWinLose);
			if(playerWinLose == PlayerWinLose.Win) {
				unitManager.BroadcastWinLoseEvent(UnitOwner.Enemy, PlayerWinLose.Lose);
			} else if(playerWinLose == PlayerWinLose.Lose) {
				unitManager.BroadcastWinLoseEvent(UnitOwner.Enemy, PlayerWinLose.Win);
			} else {
				unitManager.BroadcastWinLoseEvent(UnitOwner.Enemy, PlayerWinLose.Win);
			}
			// Mode is read again from the profile, so FakePVP calculates no award. The host always
			// keeps its own result; the guest keeps the host's value once it has been received.
			if(Manager.UserProfileManager.GetSelectedProfile().GameMode == GamePlayMode.PVP) {
				int result = unitManager.UnitCounter.CalculatePVPAward(UnitOwner.Player);
				if(Manager.PhotonNetworkManager.IsHost()) {
					pvpAwardPoint = result;	
				} else {
					if(!pvpPointReceived) {
						pvpAwardPoint = result;
					}
				}
			}
			Debug.Log("local cal "+pvpAwardPoint);
		}
		
		StopCoroutine("WaitForSecondsGameEnd");
		StartCoroutine("WaitForSecondsGameEnd");
	}
	
	IEnumerator WaitForSecondsGameEnd()
	{
		// The PVP modes skip the wait because endGameWaitTime is 0 there.
		if(currentGameMode == GamePlayMode.PVE) {
			yield return new WaitForSeconds(endGameWaitTime);
		}
		
		// A fallen hero is offered a revive first: the battle ends only if it is turned down.
		if(unitManager.OfferRevive()) {
			while(Manager.PopupManager.IsShowing) {
				yield return null;
			}
			if(playerWinLose == PlayerWinLose.Normal) {
				yield break;
			}
		}
		
		unitManager.GameFinish();
		
		// Gives the MP generator the current pause flag.
		mpGenerator.TriggerTimer = trigger;
		
		gameTimer.StopTimer();
		
		if(gameCoreFsm != null) 
		{
			gameCoreFsm.SendEvent(GAME_END_EVENT_NAME);
		}
	}
	
	/// <summary>
	/// Called by the host. It sends the mirrored result (Win↔Lose, anything else Draw) and the
	/// enemy's award from the host's unit counter, so the guest receives its own points as seen by
	/// the host.
	/// </summary>
	public void SendGameEndRequest()
	{
		Hashtable parameters = new Hashtable();
		
		if(playerWinLose == PlayerWinLose.Win) {
			parameters.Add(ParamKeyGameEnd.PlayerWinLose, PlayerWinLose.Lose);
		} else if(playerWinLose == PlayerWinLose.Lose) {
			parameters.Add(ParamKeyGameEnd.PlayerWinLose, PlayerWinLose.Win);
		} else {
			parameters.Add(ParamKeyGameEnd.PlayerWinLose, PlayerWinLose.Draw);
		}
		parameters.Add(ParamKeyGameEnd.PVPAwardPoint, unitManager.UnitCounter.CalculatePVPAward(UnitOwner.Enemy));
		Manager.RequestManager.SendRequestGameEnd(parameters);
	}

	// Update is called once per frame
	void Update () 
	{
		// The playerWinLose check stops these from firing every frame after the end. Only a PVP
		// host checks time-up, and the guest waits for the host's request; FakePVP checks on this
		// side.
		switch(currentGameMode) 
		{
		case GamePlayMode.PVE:
			if(presetTimeLimit > 0 && gameTimer.IsTimeUp() && playerWinLose == PlayerWinLose.Normal)
			{
				ProcessGameEnd(PlayerWinLose.Lose);
			}
			break;
		case GamePlayMode.PVP:
			if(gameTimer.IsTimeUp() && Manager.PhotonNetworkManager.IsHost() && playerWinLose == PlayerWinLose.Normal) {
				unitManager.ProcessTimeUp();
				CheckWinLose(unitManager);
			}
			break;
		case GamePlayMode.FakePVP:
			if(gameTimer.IsTimeUp() && playerWinLose == PlayerWinLose.Normal) {
				unitManager.ProcessTimeUp();
				CheckWinLose(unitManager);
			}
			break;
		}
	}
	
	public void OnDestroy()
	{
		Debug.Log("levelManager destroy");
	}
	
	public void OnGUI2() 
	{
		if(currentGameMode == GamePlayMode.PVE && GUI.Button(new Rect(Screen.width-100, 80, 100, 40), "Win"))
		{
			ProcessGameEnd(PlayerWinLose.Win);
		}
		
	}
	
	public bool isGamePaused()
	{
		return trigger;
	}
	
	/// <summary>
	/// Each call flips the pause flag: at timeScale 1, pausing saves 1 and sets 0, and unpausing
	/// puts back 1.
	/// </summary>
	public void PauseInGame( )
	{
		trigger = !trigger;
		if(trigger) {
			pauseTimeScale = Time.timeScale;
			Time.timeScale = 0;
		} else {
			Time.timeScale = pauseTimeScale;
		}
	}
	
	/// <summary>
	/// Only Confirm moves the FSM on with FINISHED; Cancel and Close do nothing.
	/// </summary>
	public void PressQuitMessage(PopupResponse response)
	{	
		switch(response) {
		case PopupResponse.Confirm:
			gameCoreFsm.SendEvent (EVENT_NAME_FINISHED);
			break;
		case PopupResponse.Cancel:
			break;
		case PopupResponse.Close:
			break;
		}
	}
	
	/// <summary>
	/// The peer asked to start: clear the local flag and reply so the peer clears its flag too.
	/// </summary>
	public void HandleStartGameReady(byte eventCode, Hashtable evData)
	{
		if(Manager.RequestManager.CheckCustomRequestCode(CustomRequest.StartGameReady, evData) == false) return;
				
		Debug.Log("receive Start game");
		pendingStartGame = false;
		Manager.ResponseManager.SendResponseGameReady(new Hashtable());
		
	}
	
	public void HandleResponseGameReady(byte eventCode, Hashtable evData)
	{
		if(Manager.ResponseManager.CheckCustomResponseCode(CustomResponse.StartGameReady, evData) == false) return;
		Debug.Log("receive repsonse Start game");
		pendingStartGame = false;
	}
	
	/// <summary>
	/// Guest side of the host's result. Both keys are required. The award and pvpPointReceived are
	/// stored before ProcessGameEnd, so its local calculation does not replace the host's value.
	/// </summary>
	public void HandleRequestGameEnd(byte eventCode, Hashtable evData)
	{
		if(Manager.RequestManager.CheckCustomRequestCode(CustomRequest.GameEnd, evData)
			 == false) return;
		
		if(evData.Contains(ParamKeyGameEnd.PlayerWinLose) == false 
			|| evData.Contains(ParamKeyGameEnd.PVPAwardPoint) == false) {
			Debug.Log("Require key not found");
			return;
		}
		PlayerWinLose winlose = (PlayerWinLose)((int)evData[ParamKeyGameEnd.PlayerWinLose]);
		pvpAwardPoint = (int)evData[ParamKeyGameEnd.PVPAwardPoint];
		pvpPointReceived = true;
		Debug.Log("recevice "+pvpAwardPoint);
		ProcessGameEnd(winlose);
		Manager.UserProfileManager.SavePVPRecord(winlose);
	}
	
	public void HandleRetryRequest(byte eventCode, Hashtable evData)
	{
		if(Manager.RequestManager.CheckCustomRequestCode(CustomRequest.Retry , evData) == false) return;
		
		if(evData.ContainsKey(ParamKeyRetry.Retry) == false) {
			Debug.Log("ParamKeyRetry.Retry not found");
			return;
		}
		// Copies the opponent's retry choice into the FSM, which acts on it.
		bool opponentClick = (bool)evData[ParamKeyRetry.Retry];
		gameCoreFsm.FsmVariables.GetFsmBool("receiveRetryRequest").Value = opponentClick;
	}
	
	public void HandleNetworkEvent(PhotonNetworkEvent e, object data)
	{
		Debug.Log("****** " + name + " : " + e + " " + Manager.PhotonNetworkManager.State);
		
		
		// A Disconnected client state counts as a local disconnect, whatever the event. data is
		// cast to int; WaitForSecondsStartGame passes 0.
		if(Manager.PhotonNetworkManager.State == ClientState.Disconnected) {
			Debug.Log("player disconnect "+(int)data);
			PlayerDisconnected(DisconnectState.Player);
		} else {
			
			Debug.Log("player disconnect "+(int)data);
			switch(e) {
			case PhotonNetworkEvent.Disconnected:
				PlayerDisconnected(DisconnectState.Player);
				break;
			case PhotonNetworkEvent.PlayerDisconnected:
				PlayerDisconnected(DisconnectState.Opponent);
				break;
			}
		}
	}
	
	/// <summary>
	/// Ends an ongoing battle as a draw and tells the FSM who left. It then unsubscribes so that
	/// later network events do not repeat this.
	/// </summary>
	void PlayerDisconnected(DisconnectState disconnectPlayer)
	{
		if(playerWinLose == PlayerWinLose.Normal) {
			ProcessGameEnd(PlayerWinLose.Draw);
		}
		
		gameCoreFsm.FsmVariables.GetFsmInt("playerDisconnect").Value = (int)disconnectPlayer;
		Manager.PhotonNetworkManager.EventHandler -= new PhotonNetworkManager.PhotonEventHandler(HandleNetworkEvent);
	}
	
	/// <summary>
	/// The OK button goes through PressQuitMessage, which sends FINISHED to the FSM.
	/// </summary>
	public void ShowDisconnectPopup(int disconnectedPlayer) {
		Localization loc = Localization.instance;
		Manager.PopupManager.HidePopup(retryPopupTicket);
		
		Hashtable attributeMap = new Hashtable();
		attributeMap.Add("Title", " ");
		if(disconnectedPlayer == (int)DisconnectState.Player) {
			attributeMap.Add("Message", loc.Get("txt_PlayerDisconnectInGame"));
		} else {
			attributeMap.Add("Message", loc.Get("txt_OpponentDisconnectInGame"));
		}
		attributeMap.Add("OKButtonLabel", loc.Get("txt_OK"));
		attributeMap.Add("CloseButtonVisible", "False");
		attributeMap.Add("CancelButtonVisible" , "False");
		attributeMap.Add("PopupIcon", "caution_title");
	
		int popupId = (int)PopupType.SinglePopup;
		Definition def = new Definition(popupId.ToString());
		def.AttributeMap = attributeMap;
		Manager.PopupManager.ShowPopup( new PopupController.PopupHandler( PressQuitMessage ), def);
		
		M3Wrapper.Report("[PVP] Disconnect in Game");
		}
}

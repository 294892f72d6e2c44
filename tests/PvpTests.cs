using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// PVP over Photon and the fake PVP match. The game is one side; the other player is a
// second client of the game's PhotonNetworkManager in the same process ("peer"), whose messages
// are the ones the other side's game code sends (its code, as a number, under key 0xec).
public class PvpTests : GameTest
{
	const byte CodeKey = RequestManager.KEY_CODE;

	readonly PhotonNetworkManager peer = new PhotonNetworkManager();
	readonly List<Hashtable> received = new List<Hashtable>();
	bool gameStarted;

	static PlayMakerFSM Fsm { get { return Core.GetComponent<PlayMakerFSM>(); } }

	public PvpTests()
	{
		peer.CustomEventHandler += (code, data) => received.Add(data);
	}

	public override void Dispose()
	{
		base.Dispose();                         // the battle is gone, and its handlers with it
		Manager.PhotonNetworkManager.Disconnect();
		peer.Disconnect();
	}

	/// <summary>A PVP battle against the peer; the room's first player is the host.</summary>
	void EnterBattle(bool host)
	{
		if (!gameStarted) StartGame();
		gameStarted = true;
		P.GameMode = GamePlayMode.PVP;
		if (!host && peer.CurrentRoom == null) Assert.True(peer.JoinRoom("peer"));
		Assert.True(Manager.NetworkEventManager.JoinPVPRoom());
		if (host && peer.CurrentRoom == null) Assert.True(peer.JoinRoom("peer"));
		Assert.Equal(host, Manager.PhotonNetworkManager.IsHost());
		Load(Scene.GamePlay, 2);
	}

	/// <summary>Both sides ready: after its 3 s the game asks, the peer answers; the match runs.</summary>
	void StartMatch()
	{
		Seconds(3.1f);
		Assert.NotNull(Got(CustomRequest.StartGameReady));
		peer.SendCustomEvent(0, Message(CustomResponse.StartGameReady));
		Step(2);
		Assert.False(Level.PendingStartGame);
	}

	/// <summary>A request or response as the other side's RequestManager / ResponseManager sends it.</summary>
	static Hashtable Message(Enum code)
	{
		Hashtable data = new Hashtable();
		data[CodeKey] = Convert.ToInt32(code).ToString();
		return data;
	}

	/// <summary>The last request of that code that reached the peer (the game's own check), or null.</summary>
	Hashtable Got(CustomRequest code)
	{
		peer.Service();
		return received.LastOrDefault(m => Manager.RequestManager.CheckCustomRequestCode(code, m));
	}

	Hashtable Got(CustomResponse code)
	{
		peer.Service();
		return received.LastOrDefault(m => Manager.ResponseManager.CheckCustomResponseCode(code, m));
	}

	/// <summary>That label of every popup up, joined.</summary>
	static string PopupTexts(string label = "Message")
	{
		return string.Join("|", UnityEngine.Object.FindObjectsOfType(typeof(MessagePopup))
			.Select(p => ((MessagePopup)p).transform.Find(label).GetComponent<UILabel>().text));
	}

	[Fact]
	public void LobbyJoinsWaitsForSecondPlayerThenSelectionCountdownStartsTheBattle()
	{
		StartGame();
		P.GameMode = GamePlayMode.PVP;                         // LobbyButton's confirm
		Manager.SceneManager.LoadSceneWithLoadingScreen(Scene.Lobby);
		Seconds(1f);
		Assert.Equal(Scene.Lobby, Manager.SceneManager.CurrentScene);
		Assert.Equal(1, Manager.PhotonNetworkManager.CurrentRoom.PlayerCount);
		Seconds(1f);
		Assert.Equal(Scene.Lobby, Manager.SceneManager.CurrentScene);    // alone: it waits

		Assert.True(peer.JoinRoom("peer"));
		Seconds(1f);
		Assert.Equal(Scene.SelectionMenu, Manager.SceneManager.CurrentScene);
		Assert.Equal(GamePlayMode.PVP, P.GameMode);
		Assert.Equal(StartGameState.WaitingSetup, Manager.NetworkEventManager.StartGameState);

		Seconds(11f);                                           // the 10 s countdown
		Assert.Equal(Scene.GamePlay, Manager.SceneManager.CurrentScene);
		Assert.Equal(StartGameState.WaitingStartGame, Manager.NetworkEventManager.StartGameState);
		Assert.True(Level.PendingStartGame);
		AssertNoScriptErrors();
	}

	[Fact]
	public void AloneInTheLobbyForTheWaitLeavesTheRoomForTheFakeMatch()
	{
		StartGame();
		P.GameMode = GamePlayMode.PVP;
		Manager.SceneManager.LoadSceneWithLoadingScreen(Scene.Lobby);
		Seconds(19f);                                           // pvpSetting's waitOpponent: 20 s
		Assert.Equal(Scene.Lobby, Manager.SceneManager.CurrentScene);
		Assert.NotNull(Manager.PhotonNetworkManager.CurrentRoom);
		Seconds(2f);
		Assert.Null(Manager.PhotonNetworkManager.CurrentRoom);
		Assert.Equal(GamePlayMode.FakePVP, P.GameMode);
		Assert.Equal(Scene.SelectionMenu, Manager.SceneManager.CurrentScene);
		AssertNoScriptErrors();
	}

	[Fact]
	public void StartHandshakeBothSidesAskAnswerAndLeavePendingTheBattleTakesItsEnergyOnce()
	{
		EnterBattle(host: true);
		float energy = Manager.EnergyControl.GetEPProfile(P.HeroKey).Energy;
		Assert.Equal("peer", Find("EnemyLife").transform.Find("Name").GetComponent<UILabel>().text);
		Assert.Equal(Manager.NetworkEventManager.PlayerName, Find("PlayerLife").transform.Find("Name").GetComponent<UILabel>().text);
		Assert.True(Level.PendingStartGame);
		Seconds(2f);
		Assert.Null(Got(CustomRequest.StartGameReady));         // 3 s first
		Seconds(1.1f);
		Assert.NotNull(Got(CustomRequest.StartGameReady));
		Assert.True(Level.PendingStartGame);                    // not answered yet

		// The peer's own ask: the game answers it and may start.
		peer.SendCustomEvent(0, Message(CustomRequest.StartGameReady));
		Step(2);
		Assert.NotNull(Got(CustomResponse.StartGameReady));
		Assert.False(Level.PendingStartGame);
		Assert.Equal("InGame", Fsm.ActiveStateName);
		float time = GameObject.Find("Timer").GetComponent<GameTimer>().EllapsedTime;
		Step(5);
		Assert.True(GameObject.Find("Timer").GetComponent<GameTimer>().EllapsedTime > time);   // the clock runs
		Assert.Equal(energy - 1, PlayerPrefs.GetInt(P.HeroKey + "_Energy"));   // pvpSetting's costEP
		AssertNoScriptErrors();
	}

	[Fact]
	public void MPUpgradeByHostAndByClientIsAppliedOnBothSides()
	{
		EnterBattle(host: true);
		StartMatch();
		Assert.True(MPGenerator.PlayerMP >= MP.RequireMP);
		Click("PopCorn");
		Assert.Equal(1, MP.CurrentMPLevel);
		Assert.Equal(45.0, MP.Capacity);
		Hashtable told = Got(CustomRequest.UpgradeMP);
		Assert.True((bool)told[ParamKeyUpgradeMP.IsHostUpgrade]);

		// The client asks: the host upgrades the client's side (its enemy) and answers with the data.
		Seconds(1f);
		Hashtable ask = Message(CustomRequest.UpgradeMP);
		ask.Add(ParamKeyUpgradeMP.IsHostUpgrade, false);
		peer.SendCustomEvent(0, ask);
		Step(2);
		Assert.Equal(1, Manager.UserProfileManager.EnemyProfile.MpData.CurrentMPLevel);
		Hashtable answer = Got(CustomResponse.UpgradeMP);
		Assert.True((bool)answer[ParamKeyUpgradeMP.IsHostUpgrade]);
		MPData data = (MPData)answer[ParamKeyUpgradeMP.MPDataSyncData];
		Assert.Equal(1, data.CurrentMPLevel);
		Assert.Equal(45.0, data.Capacity);

		// The game as the client of a new match: its ask waits for the host, whose answer (the one
		// the host side above made) applies here, and the host's own upgrade shows on the enemy hero.
		received.Clear();
		EnterBattle(host: false);
		StartMatch();
		Click("PopCorn");
		Assert.False((bool)Got(CustomRequest.UpgradeMP)[ParamKeyUpgradeMP.IsHostUpgrade]);
		Assert.Equal(0, MP.CurrentMPLevel);               // only the host upgrades
		peer.SendCustomEvent(0, answer);
		Step(2);
		Assert.Equal(1, MP.CurrentMPLevel);
		Assert.Equal(45.0, MP.Capacity);
		Assert.Equal("2", Find("PopCorn").transform.Find("PopCornLv").GetComponent<UILabel>().text);
		peer.SendCustomEvent(0, told);
		Step(2);
		Assert.NotNull(Units.SummonedEnemyHero.transform.Find("LevelUpEffect(Clone)"));
		AssertNoScriptErrors();
	}

	[Fact]
	public void MatchStateHostTakesTheClientsSummonAndMoveAndSendsItClientShowsItMirrored()
	{
		EnterBattle(host: true);
		StartMatch();
		Assert.True(Click("Summon01"));                          // the host's own unit
		Character ours = Units.GetUnits(UnitOwner.Player).Single(u => u.name.StartsWith("Summon_"));
		string key = ours.unitDef.Key;
		float enemyMP = Manager.UserProfileManager.EnemyProfile.MpData.CurrentMP;
		Hashtable summon = Message(CustomRequest.DataSync);     // the client's summon of the same unit
		summon[ParamKeyDataSync.Summon] = key + "#1";
		peer.SendCustomEvent(0, summon);
		Hashtable move = Message(CustomRequest.HeroMove);
		move[ParamKeyDataSync.MoveDirection] = (int)Character.Direction.Right;
		peer.SendCustomEvent(0, move);
		Step(2);
		Character theirs = Units.GetUnits(UnitOwner.Enemy).Single(u => u.name.StartsWith("Summon_"));
		Assert.Equal(UnitManager.ENEMY_PORTAL_X - UnitManager.SPAWN_OFFSET, theirs.transform.position.x, 1);
		float requireMP = float.Parse(theirs.unitDef.GetAttributeValue("requireMP"));
		Assert.InRange(Manager.UserProfileManager.EnemyProfile.MpData.CurrentMP, enemyMP - requireMP, enemyMP - requireMP + 0.5f);
		Assert.Equal(Character.Direction.Left, Units.SummonedEnemyHero.MoveDirection);   // their right is our left

		GameDataDTO state = (GameDataDTO)Got(CustomRequest.DataSync)[ParamKeyDataSync.GameData];
		Assert.InRange(((UnitInfo)state.EnemyUnitInfo[key + "#1"]).PositionX, theirs.transform.position.x, theirs.transform.position.x + 0.1f);
		Assert.Equal(Units.SummonedHero.Hp, ((UnitInfo)state.PlayerUnitInfo["Hero"]).Life);
		Assert.Equal(3, state.PlayerUnitInfo.Count);             // portal, hero and the summon
		float clientMP = Manager.UserProfileManager.EnemyProfile.MpData.CurrentMP;
		Assert.InRange(state.MPData.CurrentMP, clientMP - 0.1f, clientMP);

		// The game as the client of a new match: its summon goes to the host, and the host's state
		// above (where that summon stands) shows here mirrored, the host's units as the enemy's.
		EnterBattle(host: false);
		StartMatch();
		received.Clear();
		Assert.True(Click("Summon01"));
		Assert.Equal(key + "#1", Got(CustomRequest.DataSync)[ParamKeyDataSync.Summon]);
		Find("Right").SendMessage("OnPress", true);             // held
		Assert.Equal((int)Character.Direction.Right, Got(CustomRequest.HeroMove)[ParamKeyDataSync.MoveDirection]);
		Hashtable sync = Message(CustomRequest.DataSync);
		sync[ParamKeyDataSync.GameData] = state;
		peer.SendCustomEvent(0, sync);
		Step(2);
		Character mine = Units.GetUnits(UnitOwner.Player).Single(u => u.name.StartsWith("Summon_"));
		Assert.Equal(28f - ((UnitInfo)state.EnemyUnitInfo[key + "#1"]).PositionX, mine.transform.position.x, 3);
		Character enemy = Units.GetUnits(UnitOwner.Enemy).Single(u => u.name.StartsWith("Summon_"));
		Assert.Equal(28f - ((UnitInfo)state.PlayerUnitInfo[key + "#1"]).PositionX, enemy.transform.position.x, 3);
		Assert.Equal(28f - ((UnitInfo)state.EnemyUnitInfo["Hero"]).PositionX, Units.SummonedHero.transform.position.x, 3);
		Assert.InRange(MPGenerator.PlayerMP, state.MPData.CurrentMP, state.MPData.CurrentMP + 0.2f);

		state.EnemyUnitInfo.Remove(key + "#1");                  // the host's next state: it fell there
		peer.SendCustomEvent(0, sync);
		Step(2);
		Assert.Empty(Units.GetUnits(UnitOwner.Player).Where(u => u.name.StartsWith("Summon_")));
		Assert.Single(Units.GetUnits(UnitOwner.Enemy).Where(u => u.name.StartsWith("Summon_")));
		AssertNoScriptErrors();
	}

	[Fact]
	public void EndHostDecidesSavesAndSendsTheOppositeWithPointsClientSavesAndShowsThem()
	{
		EnterBattle(host: true);
		StartMatch();
		Definition soldier = Manager.ArmyUnitConfig.GetDefinitionByInternalKey("S01_Soldier");
		Units.UnitSpawn("Soldier", soldier, Vector3.zero, UnitOwner.Player).GetComponent<Character>().TakeDamage(1e6f);
		Units.EnemyPortal.TakeDamage(1e6f);
		Step(2);
		Assert.Equal(PlayerWinLose.Win, Level.PlayerWinLose);
		Assert.Equal(20, Level.PvpAwardPoint);                   // the enemy portal
		Assert.Contains("PVP points: 20", PopupTexts());
		Assert.Equal("1", Manager.UserProfileManager.GetKeyPairConfig(UserProfileManager.KEY_PVP_WIN));
		Hashtable end = Got(CustomRequest.GameEnd);
		Assert.Equal(PlayerWinLose.Lose, end[ParamKeyGameEnd.PlayerWinLose]);
		Assert.Equal(1, end[ParamKeyGameEnd.PVPAwardPoint]);    // the peer's one kill
		PlayMakerFSM ended = Fsm;

		// The same message reaching the game as the client of a new match.
		EnterBattle(host: false);
		StartMatch();
		received.Clear();
		peer.SendCustomEvent(0, end);
		Step(2);
		Assert.Equal(PlayerWinLose.Lose, Level.PlayerWinLose);
		Assert.Equal(1, Level.PvpAwardPoint);
		Assert.Contains("PVP points: 1", PopupTexts());
		Assert.Equal("1", Manager.UserProfileManager.GetKeyPairConfig(UserProfileManager.KEY_PVP_LOSE));
		Assert.Null(Got(CustomRequest.GameEnd));                 // only the host sends the end
		peer.Disconnect();
		Step(2);
		Assert.Equal((int)DisconnectState.Opponent, Fsm.FsmVariables.GetFsmInt("playerDisconnect").Value);
		Assert.Equal(0, ended.FsmVariables.GetFsmInt("playerDisconnect").Value);   // the gone level hears nothing
		AssertNoScriptErrors();
	}

	[Fact]
	public void OpponentLeavingEndsInDrawWithDisconnectPopupWhoseOKLeavesForTheMap()
	{
		EnterBattle(host: false);
		Assert.Equal(-1f, Find("StageBGPVP").transform.localScale.x);   // the client sees the map mirrored
		StartMatch();                                            // the host's answer to the game's ask ends pending
		peer.Disconnect();
		Step(10);
		Assert.Equal(PlayerWinLose.Draw, Level.PlayerWinLose);
		Assert.Equal((int)DisconnectState.Opponent, Fsm.FsmVariables.GetFsmInt("playerDisconnect").Value);
		Assert.Equal("Your opponent left. The battle ends in a draw.", PopupTexts());   // in the result's place
		Assert.True(Click("OKButton"));
		StepUntilScene(Scene.MapSelection);
		AssertNoScriptErrors();
	}

	[Fact]
	public void OwnDisconnectEndsInDrawWithItsPopup()
	{
		EnterBattle(host: true);
		StartMatch();
		Manager.PhotonNetworkManager.Disconnect();
		Step(10);
		Assert.Equal(PlayerWinLose.Draw, Level.PlayerWinLose);
		Assert.Equal("You lost the connection. The battle ends in a draw.", PopupTexts());
		AssertNoScriptErrors();
	}

	[Fact]
	public void OpponentGoneBeforeTheBattleEndsItInsteadOfWaiting()
	{
		StartGame();
		P.GameMode = GamePlayMode.PVP;
		Assert.True(Manager.NetworkEventManager.JoinPVPRoom());
		Assert.True(peer.JoinRoom("peer"));
		peer.Disconnect();                                       // left while this side chose its units
		Step();
		Load(Scene.GamePlay, 2);
		Seconds(3.1f);
		Assert.Null(Got(CustomRequest.StartGameReady));
		Assert.Equal("Your opponent left. The battle ends in a draw.", PopupTexts());
		Assert.Equal(PlayerWinLose.Draw, Level.PlayerWinLose);
		AssertNoScriptErrors();
	}

	[Fact]
	public void RetryRequestReachesTheFsmVariable()
	{
		EnterBattle(host: false);
		StartMatch();
		Assert.False(Fsm.FsmVariables.GetFsmBool("receiveRetryRequest").Value);
		Hashtable retry = Message(CustomRequest.Retry);
		retry[ParamKeyRetry.Retry] = true;
		peer.SendCustomEvent(0, retry);
		Step(2);
		Assert.True(Fsm.FsmVariables.GetFsmBool("receiveRetryRequest").Value);
		AssertNoScriptErrors();
	}

	[Fact]
	public void FakePvpWithoutNetworkStartsAfterThreeSecondsEnemySpendsItsMPAndTimeUpDecides()
	{
		StartGame();
		P.GameMode = GamePlayMode.PVP;
		Application.internetReachability = NetworkReachability.NotReachable;
		Manager.SceneManager.LoadSceneWithLoadingScreen(Scene.Lobby);
		Seconds(1f);
		Assert.Equal(GamePlayMode.FakePVP, P.GameMode);
		Assert.Equal(Scene.SelectionMenu, Manager.SceneManager.CurrentScene);
		Assert.Null(Manager.PhotonNetworkManager.CurrentRoom);

		Click("NextButton");                                    // allies, skills, PVP items: on to the battle
		Click("NextButton");
		Click("NextButton");
		Assert.Equal(StartGameState.WaitingStartGame, Manager.NetworkEventManager.ClientStartState);
		Step(5);
		Assert.Equal(Scene.GamePlay, Manager.SceneManager.CurrentScene);
		Seconds(2.5f);
		Assert.True(Level.PendingStartGame);
		Seconds(1f);
		Assert.False(Level.PendingStartGame);
		// The enemy, played here, spends its MP: an upgrade as soon as it has the 20, then summons.
		Assert.Equal(1, Manager.UserProfileManager.EnemyProfile.MpData.CurrentMPLevel);
		Assert.Empty(Units.GetUnits(UnitOwner.Enemy).Where(u => u.name.StartsWith("Summon_")));
		Seconds(6f);
		Assert.NotEmpty(Units.GetUnits(UnitOwner.Enemy).Where(u => u.name.StartsWith("Summon_")));

		Units.EnemyPortal.TakeDamage(Units.EnemyPortal.Defense + 10f);
		GameTimer timer = GameObject.Find("Timer").GetComponent<GameTimer>();
		Assert.Equal(180f, timer.TimeLimit);
		timer.EllapsedTime = timer.TimeLimit - 0.5f;
		Seconds(1f);
		Assert.Equal(PlayerWinLose.Win, Level.PlayerWinLose);   // the home portal kept more life
		Assert.Contains("Victory", PopupTexts("Title"));
		AssertNoScriptErrors();
	}
}

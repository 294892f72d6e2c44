using UnityEngine;

/// <summary>
/// Network state of the game on the Manager prefab: whether the device is online, whether the
/// online battle is open (passedAcceptanceTest), the PVP start handshake states, and the player's
/// name in PVP (the friend code). Drives PhotonNetworkManager's message delivery each frame.
/// </summary>
public class NetworkEventManager : MonoBehaviour
{
	// Set on the prefab: false keeps the online battle closed while the build is in acceptance
	// testing.
	[SerializeField]
	private bool passedAcceptanceTest = true;

	private StartGameState startGameState = StartGameState.WaitingSetup;
	private StartGameState clientStartState = StartGameState.WaitingSetup;

	public bool IsConnectedToInternet()
	{
		return Application.internetReachability != NetworkReachability.NotReachable;
	}

	public bool PassAcceptanceTest()
	{
		return passedAcceptanceTest;
	}

	public StartGameState StartGameState
	{
		get { return startGameState; }
		set { startGameState = value; }
	}

	public StartGameState ClientStartState
	{
		get { return clientStartState; }
		set { clientStartState = value; }
	}

	public string PlayerName
	{
		get { return Manager.UserProfileManager.SocialProfile.FriendCode; }
	}

	/// <summary>
	/// Enters a PVP room under the player's name; both start states go back to waiting for the
	/// setup.
	/// </summary>
	public bool JoinPVPRoom()
	{
		startGameState = StartGameState.WaitingSetup;
		clientStartState = StartGameState.WaitingSetup;
		return Manager.PhotonNetworkManager.JoinRoom(PlayerName);
	}

	private void Update()
	{
		Manager.PhotonNetworkManager.Service();
	}
}

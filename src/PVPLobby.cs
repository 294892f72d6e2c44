using UnityEngine;
using ExitGames.Client.Photon.LoadBalancing;

/// <summary>
/// The PVP lobby that LobbyButton's confirm leads to: enters a PVP room and, once the second player
/// is in it, goes on to the selection menu, where both players get SelectionController's countdown.
/// Without a network, or when the server refuses the room, the battle is a fake PVP one: the enemy
/// side is played on this machine.
/// </summary>
public class PVPLobby : MonoBehaviour {
	private bool waitingOpponent;

	void Start() {
		waitingOpponent = Manager.NetworkEventManager.IsConnectedToInternet() && Manager.NetworkEventManager.JoinPVPRoom();
		if (!waitingOpponent) {
			Manager.UserProfileManager.GetSelectedProfile().GameMode = GamePlayMode.FakePVP;
			Manager.SceneManager.OnClickContinue();
		}
	}

	void Update() {
		Room room = Manager.PhotonNetworkManager.CurrentRoom;
		if (waitingOpponent && room != null && room.PlayerCount == PhotonNetworkManager.MAX_PLAYERS) {
			waitingOpponent = false;
			Manager.SceneManager.OnClickContinue();
		}
	}
}

using UnityEngine;
using ExitGames.Client.Photon.LoadBalancing;

/// <summary>
/// The PVP lobby that LobbyButton's confirm leads to: enters a PVP room and, once the second player
/// is in it, goes on to the selection menu, where both players get SelectionController's countdown.
/// Without a network, when the server refuses the room, or when no one comes within the wait that
/// the game data's pvpSetting gives (waitOpponent, seconds; the room is left then), the battle is a
/// fake PVP one: the enemy side is played on this machine.
/// </summary>
public class PVPLobby : MonoBehaviour {
	private bool waitingOpponent;
	private float waitLeft;

	void Start() {
		waitLeft = float.Parse(Manager.GameConfig.GetDefinitionByInternalKey(UserProfileManager.KEY_PVP_SETTING).GetAttributeValue("waitOpponent"));
		waitingOpponent = Manager.NetworkEventManager.IsConnectedToInternet() && Manager.NetworkEventManager.JoinPVPRoom();
		if (!waitingOpponent) {
			PlayFakePVP();
		}
	}

	void Update() {
		Room room = Manager.PhotonNetworkManager.CurrentRoom;
		if (waitingOpponent && room != null && room.PlayerCount == PhotonNetworkManager.MAX_PLAYERS) {
			waitingOpponent = false;
			Manager.SceneManager.OnClickContinue();
		} else if (waitingOpponent && (waitLeft -= Time.deltaTime) <= 0f) {
			waitingOpponent = false;
			Manager.PhotonNetworkManager.Disconnect();
			PlayFakePVP();
		}
	}

	private void PlayFakePVP() {
		Manager.UserProfileManager.GetSelectedProfile().GameMode = GamePlayMode.FakePVP;
		Manager.SceneManager.OnClickContinue();
	}
}

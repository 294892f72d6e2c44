using UnityEngine;

/// <summary>
/// The popup answer of LobbyButton.OnClick: Confirm accepts the energy cost and goes to the PVP
/// lobby; Cancel and Close leave everything as it is.
/// </summary>
public partial class LobbyButton {

	void ConfirmBattleResponse(PopupResponse response) {
		if (response == PopupResponse.Confirm) {
			Manager.UserProfileManager.GetSelectedProfile().GameMode = GamePlayMode.PVP;
			Manager.SceneManager.LoadSceneWithLoadingScreen(Scene.Lobby);
		}
	}
}

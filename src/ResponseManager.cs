using System.Collections;

/// <summary>
/// Sends the PVP responses to the other player: the CustomResponse code (as its number) under key
/// 0xec, where NetworkManager.CheckCustomResponseCode reads it.
/// </summary>
public class ResponseManager : NetworkManager
{
	public void SendResponseUpgradeMP(Hashtable parameters)
	{
		Send(CustomResponse.UpgradeMP, parameters);
	}

	public void SendResponseGameReady(Hashtable parameters)
	{
		Send(CustomResponse.StartGameReady, parameters);
	}

	private void Send(CustomResponse code, Hashtable parameters)
	{
		parameters[RequestManager.KEY_CODE] = ((int)code).ToString();
		Manager.PhotonNetworkManager.SendCustomEvent((byte)code, parameters);
	}
}

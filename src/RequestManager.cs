using System.Collections;

/// <summary>
/// Sends the PVP requests to the other player. Each puts its CustomRequest code (as its number)
/// under key 0xec, where NetworkManager.CheckCustomRequestCode reads it; request and response codes
/// have different numbers, so a response never passes a request check.
/// </summary>
public class RequestManager : NetworkManager
{
	public const byte KEY_CODE = 0xec;

	public void SendRequestUpgradeMP(Hashtable parameters)
	{
		Send(CustomRequest.UpgradeMP, parameters);
	}

	public void SendStartGameReady(Hashtable parameters)
	{
		Send(CustomRequest.StartGameReady, parameters);
	}

	public void SendRequestGameEnd(Hashtable parameters)
	{
		Send(CustomRequest.GameEnd, parameters);
	}

	public void SendDataSync(Hashtable parameters)
	{
		Send(CustomRequest.DataSync, parameters);
	}

	public void SendHeroMove(Hashtable parameters)
	{
		Send(CustomRequest.HeroMove, parameters);
	}

	private void Send(CustomRequest code, Hashtable parameters)
	{
		parameters[KEY_CODE] = ((int)code).ToString();
		Manager.PhotonNetworkManager.SendCustomEvent((byte)code, parameters);
	}
}

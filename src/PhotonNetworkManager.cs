using System.Collections;
using ExitGames.Client.Photon.LoadBalancing;

/// <summary>
/// The game's Photon client for PVP: joins a two-player room, sends custom events to the other
/// player, and passes on what comes in: every custom event (code and data) to CustomEventHandler,
/// and disconnects (this client's or the other player's, with the actor number) to EventHandler.
/// Incoming messages are delivered when Service() runs, once a frame (NetworkEventManager.Update).
/// </summary>
public class PhotonNetworkManager
{
	public delegate void PhotonEventHandler(PhotonNetworkEvent e, object data);
	public delegate void PhotonCustomEventHandler(byte eventCode, Hashtable evData);

	public const string ROOM_NAME_PREFIX = "PVP";
	public const int MAX_PLAYERS = 2;

	public event PhotonEventHandler EventHandler;
	public event PhotonCustomEventHandler CustomEventHandler;

	private LoadBalancingClient client;
	private int localActorId;

	public PhotonNetworkManager()
	{
		client = new LoadBalancingClient();
		client.OnStateChanged += HandleStateChanged;
		client.OnEvent += HandleEvent;
		client.OnPlayerLeft += HandlePlayerLeft;
	}

	public ClientState State
	{
		get { return client.State; }
	}

	public Room CurrentRoom
	{
		get { return client.CurrentRoom; }
	}

	/// <summary>True for the room's first player, who decides the match.</summary>
	public bool IsHost()
	{
		return client.IsMasterClient;
	}

	/// <summary>
	/// Connects as <paramref name="playerName"/> and joins the first PVP room with a free place,
	/// making one when all are full; a room of an earlier match is left first. False when the
	/// server refuses.
	/// </summary>
	public bool JoinRoom(string playerName)
	{
		if (client.CurrentRoom != null)
			client.OpLeaveRoom();
		client.PlayerName = playerName;
		if (!client.Connect())
			return false;
		for (int i = 1; ; i++)
		{
			if (client.OpJoinOrCreateRoom(ROOM_NAME_PREFIX + i, MAX_PLAYERS))
			{
				localActorId = client.LocalPlayer.ID;
				return true;
			}
			if (client.State != ClientState.ConnectedToMaster)
				return false;
		}
	}

	/// <summary>The other player's name in the room, or null when alone or not in a room.</summary>
	public string GetOpponentName()
	{
		if (client.CurrentRoom == null)
			return null;
		foreach (Player player in client.CurrentRoom.Players.Values)
		{
			if (player.ID != client.LocalPlayer.ID)
				return player.Name;
		}
		return null;
	}

	/// <summary>Sends the event to the other player of the room; false when not in a room.</summary>
	public bool SendCustomEvent(byte eventCode, Hashtable evData)
	{
		return client.OpRaiseEvent(eventCode, evData, true);
	}

	public void Disconnect()
	{
		client.Disconnect();
	}

	/// <summary>Delivers the messages that came in since the last call.</summary>
	public void Service()
	{
		client.Service();
	}

	public void ResetCustomEventHandler()
	{
		CustomEventHandler = null;
	}

	private void HandleStateChanged(ClientState state)
	{
		if (state == ClientState.Disconnected && EventHandler != null)
			EventHandler(PhotonNetworkEvent.Disconnected, localActorId);
	}

	private void HandleEvent(byte eventCode, Hashtable evData, int senderId)
	{
		if (CustomEventHandler != null)
			CustomEventHandler(eventCode, evData);
	}

	private void HandlePlayerLeft(Player player)
	{
		if (EventHandler != null)
			EventHandler(PhotonNetworkEvent.PlayerDisconnected, player.ID);
	}
}

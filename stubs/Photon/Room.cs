// Stand-in for Photon LoadBalancing's Room, Player and ClientState (ExitGames.Client.Photon.LoadBalancing).
// Rooms live on the in-process server of LoadBalancingClient.cs; every client in a room sees the same Room.
using System.Collections.Generic;
using System.Linq;

namespace ExitGames.Client.Photon.LoadBalancing
{
	public enum ClientState
	{
		Uninitialized,
		ConnectedToMaster,
		Joined,
		Disconnected
	}

	public class Player
	{
		public Player(int id, string name)
		{
			ID = id;
			Name = name;
		}

		public int ID { get; private set; }        // actor number in the room, from 1
		public string Name { get; private set; }
	}

	public class Room
	{
		internal int lastActorId;
		internal readonly List<LoadBalancingClient> clients = new List<LoadBalancingClient>();

		public Room(string name, int maxPlayers)
		{
			Name = name;
			MaxPlayers = maxPlayers;
			Players = new Dictionary<int, Player>();
		}

		public string Name { get; private set; }
		public int MaxPlayers { get; private set; }             // 0: no limit
		public Dictionary<int, Player> Players { get; private set; }
		public int PlayerCount { get { return Players.Count; } }
		// The master client is the player who has been in the room longest (lowest actor number).
		public int MasterClientId { get { return Players.Count == 0 ? 0 : Players.Keys.Min(); } }
	}
}

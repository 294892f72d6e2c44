// Stand-in for Photon LoadBalancing's LoadBalancingClient (ExitGames.Client.Photon.LoadBalancing).
// The server is in-process: clients of this process meet in rooms by name. Operations apply at once
// and return false where the server would refuse them; the client's own state changes are reported at
// once through OnStateChanged. What other clients cause (their events, leaves) is queued for
// this client and delivered when it calls Service(), as Photon dispatches incoming messages.
//   client.Connect(); client.OpJoinOrCreateRoom("room", 2);
//   client.OpRaiseEvent(code, hashtable, true);  // reaches the others' OnEvent(code, copy, senderId);
//                                                // values: numbers, strings, structs, tables, arrays
//                                                // and [Serializable] classes (GameDataDTO)
//   client.Service();                            // each frame: delivers what came in
//   client.Disconnect();                         // others get OnPlayerLeft; own state Disconnected
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace ExitGames.Client.Photon.LoadBalancing
{
	public class LoadBalancingClient
	{
		private static readonly Dictionary<string, Room> rooms = new Dictionary<string, Room>();
		private readonly Queue<Action> incoming = new Queue<Action>();

		public ClientState State { get; private set; }
		public Room CurrentRoom { get; private set; }
		public Player LocalPlayer { get; private set; }
		public string PlayerName { get; set; }

		public event Action<ClientState> OnStateChanged;
		public event Action<byte, Hashtable, int> OnEvent;      // event code, data, sender's actor number
		public event Action<Player> OnPlayerLeft;

		public bool IsMasterClient
		{
			get { return CurrentRoom != null && LocalPlayer != null && CurrentRoom.MasterClientId == LocalPlayer.ID; }
		}

		public bool Connect()
		{
			if (State == ClientState.Uninitialized || State == ClientState.Disconnected)
				SetState(ClientState.ConnectedToMaster);
			return true;
		}

		public bool OpCreateRoom(string roomName, int maxPlayers)
		{
			if (State != ClientState.ConnectedToMaster || rooms.ContainsKey(roomName))
				return false;
			rooms[roomName] = new Room(roomName, maxPlayers);
			return Join(rooms[roomName]);
		}

		public bool OpJoinRoom(string roomName)
		{
			Room room;
			if (State != ClientState.ConnectedToMaster || !rooms.TryGetValue(roomName, out room))
				return false;
			return Join(room);
		}

		public bool OpJoinOrCreateRoom(string roomName, int maxPlayers)
		{
			return rooms.ContainsKey(roomName) ? OpJoinRoom(roomName) : OpCreateRoom(roomName, maxPlayers);
		}

		public bool OpLeaveRoom()
		{
			if (CurrentRoom == null)
				return false;
			Leave();
			SetState(ClientState.ConnectedToMaster);
			return true;
		}

		// Sends to the other players in the room; each gets its own copy of the data.
		public bool OpRaiseEvent(byte eventCode, Hashtable evData, bool sendReliable)
		{
			if (CurrentRoom == null)
				return false;
			int sender = LocalPlayer.ID;
			foreach (LoadBalancingClient other in CurrentRoom.clients)
			{
				if (other == this)
					continue;
				Hashtable copy = Copy(evData);
				other.Post(() => { if (other.OnEvent != null) other.OnEvent(eventCode, copy, sender); });
			}
			return true;
		}

		public void Disconnect()
		{
			if (CurrentRoom != null)
				Leave();
			incoming.Clear();
			SetState(ClientState.Disconnected);
		}

		public void Service()
		{
			while (incoming.Count > 0)
				incoming.Dequeue()();
		}

		private bool Join(Room room)
		{
			if (room.MaxPlayers > 0 && room.PlayerCount >= room.MaxPlayers)
				return false;
			LocalPlayer = new Player(++room.lastActorId, PlayerName);
			room.Players[LocalPlayer.ID] = LocalPlayer;
			room.clients.Add(this);
			CurrentRoom = room;
			SetState(ClientState.Joined);
			return true;
		}

		private void Leave()
		{
			Room room = CurrentRoom;
			Player left = LocalPlayer;
			room.clients.Remove(this);
			room.Players.Remove(left.ID);
			if (room.clients.Count == 0)
				rooms.Remove(room.Name);
			foreach (LoadBalancingClient other in room.clients)
				other.Post(() => { if (other.OnPlayerLeft != null) other.OnPlayerLeft(left); });
			CurrentRoom = null;
			LocalPlayer = null;
		}

		private void Post(Action message)
		{
			incoming.Enqueue(message);
		}

		private void SetState(ClientState state)
		{
			State = state;
			if (OnStateChanged != null)
				OnStateChanged(state);
		}

		// What goes over the wire arrives as a copy (nested tables and arrays too, and the game's
		// [Serializable] classes field by field, as the serializers registered for them would).
		private static Hashtable Copy(Hashtable data)
		{
			if (data == null)
				return null;
			Hashtable copy = new Hashtable();
			foreach (DictionaryEntry e in data)
				copy[e.Key] = Copy(e.Value);
			return copy;
		}

		private static object Copy(object value)
		{
			if (value is Hashtable)
				return Copy((Hashtable)value);
			if (value is Array)
				return ((Array)value).Clone();
			if (value == null || value is string || value.GetType().IsValueType || !value.GetType().IsDefined(typeof(SerializableAttribute), false))
				return value;
			object copy = Activator.CreateInstance(value.GetType());
			foreach (FieldInfo field in value.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				field.SetValue(copy, Copy(field.GetValue(value)));
			return copy;
		}
	}
}

using UnityEngine;

namespace Host.Scenes
{
	/// <summary>
	/// Lobby: the PVP lobby (PVPLobby on "Lobby"); its art is left out.
	/// </summary>
	public static class LobbyScene
	{
		public static void Register()
		{
			Runtime.RegisterScene(Scene.Lobby.ToString(), Build);
		}

		static void Build()
		{
			new GameObject("Lobby").AddComponent<PVPLobby>();
		}
	}
}

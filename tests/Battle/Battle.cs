using System;
using Assets.Scripts.PlayFab;
using Tests.Network;
using UnityEngine;

namespace Tests.Battle
{
	// The way into a battle the tests take: the matchmaking's answer kept for the mode (as PlayFabMatchmaking keeps it), then the
	// client joins the server program as the bootstrap does.
	public static class Battle
	{
		public static void Join(Server server, string mode = "Multiplayer")
		{
			PlayerPrefs.SetString("previous-server-connection",
				new ServerConnectionData("localhost", server.Port, null, mode, DateTime.Now.Subtract(DateTime.MinValue).TotalSeconds) { forceUseIP = true }.EncodeToString());
			server.Join();
		}
	}
}

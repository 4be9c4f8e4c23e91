using System;
using System.Linq;
using Assets.Scripts.Battles.Players.PlayerInput;
using Assets.Scripts.PlayFab;
using Assets.Scripts.UI.Hotbar;
using RalneVia.SingletonSystem;
using Tests.Network;
using UnityEngine;

namespace Tests.Battle
{
	// The way into a battle the tests take, and the player's hand on the battle's HUD.
	public static class Battle
	{
		static Singletons Singletons { get { return Singletons.ExternalMainInstance; } }

		/// <summary>The matchmaking's answer kept for the mode (as PlayFabMatchmaking keeps it), then the client joins the server program.</summary>
		public static void Join(Server server, string mode = "Multiplayer")
		{
			PlayerPrefs.SetString("previous-server-connection",
				new ServerConnectionData("localhost", server.Port, null, mode, DateTime.Now.Subtract(DateTime.MinValue).TotalSeconds) { forceUseIP = true }.EncodeToString());
			server.Join();
		}

		/// <summary>The card of the hand that shows this entity, once it is dealt.</summary>
		public static HotbarEntry Card(string entity)
		{
			HotbarEntry card = null;
			Server.RunUntil(() => Singletons.IsRegistered<HotbarManager>()
				&& (card = Singletons.Get<HotbarManager>().EntryMap.FirstOrDefault(e => e.Key.name == entity).Value) != null);
			return card;
		}

		/// <summary>The player's drag of a card from the hotbar to a point of the battlefield: the mouse pressed on the card, moved there and released.</summary>
		public static void Drag(HotbarEntry card, Vector2 world)
		{
			Input.mousePosition = card.GetComponentInChildren<HotbarEntryHitbox>().transform.position;
			Input.SetMouseButton(0, true);
			Frames(2);
			Input.mousePosition = Camera.main.WorldToScreenPoint(world);
			Frames(3);
			Input.SetMouseButton(0, false);
			Frames(2);
		}

		static void Frames(int count)
		{
			for (int i = 0; i < count; i++) { Engine.Frame(); System.Threading.Thread.Sleep(16); }
		}
	}
}

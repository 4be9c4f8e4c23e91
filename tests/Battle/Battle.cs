using System;
using System.Linq;
using Assets.Scripts.Battles;
using Assets.Scripts.Battles.Players;
using Assets.Scripts.Battles.Players.PlayerInput;
using Assets.Scripts.Developer;
using Assets.Scripts.UI.Hotbar;
using Newtonsoft.Json.Linq;
using RalneVia.SingletonSystem;
using Tests.Network;
using Tests.Start;
using UnityEngine;
using UnityEngine.UI;

namespace Tests.Battle
{
	// The player's way into a match on a battle server of this machine, the player's hand on the battle's HUD, and the keys of a
	// development build's cheats.
	public static class Battle
	{
		static Singletons Singletons { get { return Singletons.ExternalMainInstance; } }

		public const string Hud = "ClientServerStartup/ClientRoot/BattleCanvas/";

		public static GameLifeCycle Game { get { return Singletons.Get<GameLifeCycle>(); } }

		/// <summary>A new player's battle button (the tutorials not done), which plays the training against the server's AI; returns
		/// once the players may place their ships.</summary>
		public static void Train(Server server, params string[] args)
		{
			Train(server, null, args);
		}

		/// <summary>The training, for a new player whose account is changed as given first.</summary>
		public static void Train(Server server, Action<JObject> account, params string[] args)
		{
			Client.StartIntoMetagame(args);
			if (account != null)
			{
				Client.RestartWith(account, args);
			}
			server.Matchmaker();
			Client.Tap(GameObject.Find("MetagameCanvas/MenuParent/HomeMenu(Clone)/Battle").GetComponent<Button>());
			Entered(server);
		}

		/// <summary>A player done with the tutorials (their account changed as given), whose battle button looks for an opponent and
		/// asks for an AI one (the developer's AI deck); returns once the players may place their ships.</summary>
		public static void AgainstAi(Server server, Action<JObject> account, params string[] args)
		{
			AgainstAi(server, 1, account, args);
		}

		/// <summary>The same, against the AI deck given (0: turret, machine gun and miner; 1: with the laser and the shield).</summary>
		public static void AgainstAi(Server server, int aiDeck, Action<JObject> account, params string[] args)
		{
			Client.StartIntoMetagame(args);
			Client.RestartWith(a =>
			{
				// Campaign level 2 puts the player past both tutorial levels, so the battle button
				// looks for an opponent. The caller's change runs after it and may override it.
				a["ReadOnlyData"]["CampaignLevel"]["Value"] = "{\"value\":2}";
				account(a);
			}, args);
			server.Matchmaker();
			// SelectedAiDeck is static. The finally puts it back to -1 even when the entrance
			// times out, so no later test plays against this deck.
			AiSelect.SelectedAiDeck = aiDeck;
			try
			{
				Client.Tap(GameObject.Find("MetagameCanvas/MenuParent/HomeMenu(Clone)/Battle").GetComponent<Button>());
				Entered(server);
			}
			finally { AiSelect.SelectedAiDeck = -1; }
		}

		/// <summary>Waits for the match's entrance to let the players place their ships.</summary>
		public static void Entered(Server server)
		{
			bool allowed = false;
			GameLifeCycle game = null;
			if (!Server.RunUntil(() =>
			{
				// RunUntil calls this every frame. The null test subscribes only once, as soon as
				// GameLifeCycle is registered.
				if (game == null && Singletons.IsRegistered<GameLifeCycle>())
				{
					game = Game;
					game.OnAllowPlacingShips += () => allowed = true;
				}
				return allowed;
			}, 20))
			{
				throw new Exception("the match's entrance never let the ships be placed:\n" + server.Log);
			}
		}

		/// <summary>The player's ship dragged onto the player's side, then the match started (both ships placed, the countdown over).</summary>
		public static void Start(Server server)
		{
			Drag(Card("ship-building"), Ship);
			if (!Server.RunUntil(() => Game.OnMatchStart.Fired, 20))
			{
				throw new Exception("the match never started:\n" + server.Log);
			}
		}

		/// <summary>Where the tests place the ship of the player (team two, on the map's right).</summary>
		public static readonly Vector2 Ship = new Vector2(15, 3);

		/// <summary>The card of the hand that shows this entity, once it is dealt.</summary>
		public static HotbarEntry Card(string entity)
		{
			HotbarEntry card = null;
			// The wait's result is not checked, so a card that is never dealt gives null.
			Server.RunUntil(() => Singletons.IsRegistered<HotbarManager>()
				&& (card = Singletons.Get<HotbarManager>().EntryMap.FirstOrDefault(e => e.Key.name == entity).Value) != null);
			return card;
		}

		/// <summary>The player's drag of a card from the hotbar to a point of the battlefield: the mouse pressed on the card, moved there and released.</summary>
		public static void Drag(HotbarEntry card, Vector2 world)
		{
			Hold(card, world);
			Release();
		}

		/// <summary>The mouse pressed on a card of the hotbar and moved, still pressed, to a point of the battlefield.</summary>
		public static void Hold(HotbarEntry card, Vector2 world)
		{
			Input.mousePosition = card.GetComponentInChildren<HotbarEntryHitbox>().transform.position;
			Input.SetMouseButton(0, true);
			// The press is held on the card for two frames, and the mouse for three at the target.
			// Each step is then seen in at least one frame before the next.
			Frames(2);
			Input.mousePosition = Camera.main.WorldToScreenPoint(world);
			Frames(3);
		}

		/// <summary>The mouse released.</summary>
		public static void Release()
		{
			Input.SetMouseButton(0, false);
			Frames(2);
		}

		/// <summary>A key of the keyboard pressed for a few frames (a development build's cheat).</summary>
		public static void Press(KeyCode key)
		{
			Input.SetKey(key, true);
			Frames(3);
			// The key stays down for three frames, and the one frame after it lets the release be
			// seen.
			Input.SetKey(key, false);
			Frames(1);
		}

		/// <summary>The player's gold on this client.</summary>
		public static float Gold { get { return Singletons.Get<PlayerCurrency>().Currency; } }

		public static void Frames(int count)
		{
			for (int i = 0; i < count; i++) { Server.Frame(); }
		}
	}
}

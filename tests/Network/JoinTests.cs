/*
 * Drives a client program through the metagame's battle button against a battle server started on
 * this machine, following matchmaking, joining, spawning, cancelling, disconnecting and
 * reconnecting. Each test starts from a new device. It runs frames through Client.RunUntil or
 * Server.RunUntil until a condition holds, then reads scene objects, singletons and the server's
 * log. The matchmaker environment variable and the chosen AI deck are set inside try blocks and
 * reset in finally. Dispose shuts the engine down after each test.
 */
using System;
using System.Linq;
using System.Net;
using Assets.Scripts.Battles;
using Assets.Scripts.Battles.Entities;
using Assets.Scripts.Battles.Entities.Data;
using Assets.Scripts.Battles.Players;
using Assets.Scripts.Battles.Teams;
using Assets.Scripts.Developer;
using Assets.Scripts.Metagame.Authentication;
using Assets.Scripts.NetworkComms;
using Assets.Scripts.PlayFab;
using Assets.Scripts.UI;
using Newtonsoft.Json.Linq;
using PlayFab.Backend;
using RalneVia.SingletonSystem;
using Tests.Start;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Tests.Network
{
	// The player's way into a battle on a battle server of this machine, from the metagame's battle button.
	public class JoinTests : IDisposable
	{
		// The test's client program ends with the test, as its server does.
		public void Dispose() { UnityEngine.Engine.Shutdown(); }

		/// <summary>
		/// The singleton registry here is the client's main instance, and the tests look up login,
		/// matchmaking, spawner and entity data through it.
		/// </summary>
		static Singletons Singletons { get { return Singletons.ExternalMainInstance; } }

		/// <summary>
		/// The home menu is an instantiated clone, hence "(Clone)" in the path. If the menu is not
		/// shown, Find returns null and GetComponent throws.
		/// </summary>
		static Button HomeButton(string name) { return GameObject.Find("MetagameCanvas/MenuParent/HomeMenu(Clone)/" + name).GetComponent<Button>(); }

		static string Loading { get { return Client.Find<TextMeshProUGUI>("Canvas/LoadingScreen/Description").text; } }

		/// <summary>
		/// Single throws unless exactly one information modal exists, so the tests read this only
		/// after ModalShown holds.
		/// </summary>
		static string Modal { get { return GameObject.FindObjectsOfType<InformationModalUI>().Single().transform.Find("Title").GetComponent<TextMeshProUGUI>().text; } }

		/// <summary>
		/// Returns true only once the Metagame scene is active and the battle button can be tapped
		/// again, which is how a test knows the player is fully back.
		/// </summary>
		internal static bool BackInMetagame()
		{
			GameObject battle = GameObject.Find("MetagameCanvas/MenuParent/HomeMenu(Clone)/Battle");
			return SceneManager.GetActiveScene().name == "Metagame" && battle != null && battle.GetComponent<Button>().interactable;
		}

		/// <summary>
		/// Splitting on the part counts its non-overlapping occurrences. For example, text with two
		/// matches splits into three pieces, which gives 2.
		/// </summary>
		static int Occurrences(string text, string part) { return text.Split(part).Length - 1; }

		/// <summary>
		/// Any active modal counts, but a hidden one left in the scene does not.
		/// </summary>
		static bool ModalShown { get { return GameObject.FindObjectsOfType<InformationModalUI>().Any(m => m.gameObject.activeSelf); } }

		/// <summary>
		/// Local player entries can be null or invalid, so only a valid entry counts as the user
		/// spawned by the server.
		/// </summary>
		static bool LocalUser { get { return ClientScene.localPlayers.Any(p => p != null && p.IsValid); } }

		/// <summary>A player who is done with the tutorials, whose battle button looks for an opponent.</summary>
		internal static void StartDoneWithTutorials()
		{
			Client.StartIntoMetagame();
			// CampaignLevel is stored as a JSON string inside the account's read-only data, so the
			// replacement value is itself JSON text.
			Client.RestartWith(account => account["ReadOnlyData"]["CampaignLevel"]["Value"] = "{\"value\":2}");
		}

		[Fact]
		public void U14_N3_N4_the_battle_button_matches_on_this_machines_server_connects_and_joins_its_battle()
		{
			Client.NewDevice();
			using (var server = new Server())
			{
				StartDoneWithTutorials();
				// Set up after the client reaches the metagame and before the battle button is
				// tapped.
				server.Matchmaker();
				Button battle = HomeButton("Battle");
				Client.Tap(battle);
				// The button is disabled as soon as it is tapped, before the server has answered.
				Assert.False(battle.interactable);
				Assert.Equal("Looking for an opponent", Loading);

				Assert.True(Server.RunUntil(() => LocalUser), "the server never spawned the player's user:\n" + server.Log);
				// The stored previous-server record is what the client connected with, so its
				// host, port, game mode and the ticket's secure hash must all match.
				ServerConnectionData matched = PlayFabMatchmaking.GetPreviousServer();
				Assert.Equal("localhost", matched.ServerHost);
				Assert.Equal(server.Port, matched.Port);
				Assert.Equal("Multiplayer", matched.GameMode);
				Assert.Equal(Singletons.Get<MatchmakingLogin>().Ticket.SecurePacketHash, matched.Secret.SecurePacketHash);
				Assert.True(server.Logs("Player " + Singletons.Get<PlayerLogin>().PlayfabID + " validated"), server.Log);
				Assert.True(SceneManager.GetSceneByName("BattleLoading").isLoaded);
				Assert.True(SceneManager.GetSceneByName("Battle").isLoaded);
				// The joining player is put on the second team.
				Assert.Equal(TeamID.TeamTwo, ClientScene.localPlayers.First(p => p != null && p.IsValid).gameObject.GetComponent<Team>().TeamIdentifier);
				// The opponent is not there yet: the loading screen waits with its cancel button.
				Assert.False(Singletons.Get<PlayerSpawner>().OnAllPlayersSpawned.Fired);
				Assert.Equal("Looking for an opponent", Loading);
				// While it waits, the loading screen carries a cloned cancel button.
				Assert.NotNull(Client.Find<CancelConnectButton>("Canvas/LoadingScreen/CancelConnectButton(Clone)"));
			}
		}

		[Fact]
		public void U14_N3_N4_a_refused_match_and_a_server_that_never_answers_take_the_player_back_to_the_metagame()
		{
			// No server is started in this test, so both failures come from the matchmaker's
			// answer.
			Client.NewDevice();
			StartDoneWithTutorials();
			try
			{
				// The matchmaker knows no server.
				Environment.SetEnvironmentVariable(PlayFabBackend.MatchmakerVariable, "nowhere");
				Client.Tap(HomeButton("Battle"));
				Assert.True(Client.RunUntil(() => ModalShown), "no modal");
				Assert.Equal("No battle found", Modal);
				Client.Tap(GameObject.FindObjectsOfType<InformationModalUI>().Single().transform.Find("Close").GetComponent<Button>());
				Assert.True(Client.RunUntil(() => !ModalShown), "the modal never closed");
				Assert.True(Client.RunUntil(BackInMetagame), "never back in the metagame");
				// The failed attempt must also leave no battle network manager behind.
				Assert.True(NetworkingManager.Instance == null, "the battle's network manager is still there");

				// The server it names is gone: the client tries again until its time-out.
				Environment.SetEnvironmentVariable(PlayFabBackend.MatchmakerVariable, "localhost:" + Server.FreePort());
				Client.Tap(HomeButton("Battle"));
				Assert.True(Client.RunUntil(() => NetworkingManager.Instance != null), "no battle loading");
				// Time.time is the engine's game time in seconds. Measured from when battle
				// loading begins, the time-out should come after about 15 seconds.
				float start = Time.time;
				Assert.True(Client.RunUntil(() => ModalShown), "no modal");
				Assert.Equal("Can't reach the battle", Modal);
				Assert.InRange(Time.time - start, 14f, 16f);
				Assert.True(Client.RunUntil(BackInMetagame), "never back in the metagame");
			}
			finally { Environment.SetEnvironmentVariable(PlayFabBackend.MatchmakerVariable, null); }
		}

		[Fact]
		public void N5_the_server_admits_the_player_and_an_ai_opponent_with_their_decks_and_both_programs_spawn_them()
		{
			Client.NewDevice();
			// A server started with "Training" admits the player and an AI opponent.
			using (var server = new Server("Training"))
			{
				Client.StartIntoMetagame();
				server.Matchmaker();
				// The developer's AI deck for the next battle goes with the join payload.
				AiSelect.SelectedAiDeck = 1;
				try
				{
					Client.Tap(HomeButton("Battle"));
					// Training shows its own loading text instead of the opponent search.
					Assert.Equal("Preparing your training", Loading);

					Assert.True(Server.RunUntil(() => Singletons.IsRegistered<PlayerSpawner>() && Singletons.Get<PlayerSpawner>().OnAllPlayersSpawned.Fired),
						"the players were never all spawned:\n" + server.Log);
					Assert.True(server.Logs("Loaded player " + Singletons.Get<PlayerLogin>().PlayfabID), server.Log);
					// The server logs the entities of the AI's deck in order.
					Assert.True(server.Logs("AI opponent with laser-turret-building, shield-building, basic-turret-building, miner-building"), server.Log);
					Assert.True(Server.RunUntil(() => Loading == "Done!"), "the loading never completed");

					// The player spawned first, on the second team, then the AI on the first; the user plays the player's object.
					Assert.True(server.Logs("done spawning player " + Singletons.Get<PlayerLogin>().PlayfabID), server.Log);
					Assert.True(server.Logs("done spawning player " + BattleDataLoader.AiPlayFabId), server.Log);
					// The player's "done spawning" line comes before the AI's "starting spawn"
					// line, so the two spawns did not overlap.
					Assert.True(server.Log.IndexOf("done spawning player " + Singletons.Get<PlayerLogin>().PlayfabID) < server.Log.IndexOf("starting spawn player " + BattleDataLoader.AiPlayFabId));
					GameObject user = ClientScene.localPlayers.First(p => p != null && p.IsValid).gameObject;
					// The reference to the player object is set after spawning, so the test waits
					// for it before reading its team.
					Assert.True(Server.RunUntil(() => user.GetComponent<PlayerReference>().Player != null));
					Assert.Equal(TeamID.TeamTwo, user.GetComponent<PlayerReference>().Player.GetComponent<Team>().TeamIdentifier);
					// The entities of both decks, which the server loaded, are loaded on the client.
					Assert.Equal(new[] { "basic-turret-building", "laser-turret-building", "machine-gun-turret-building", "miner-building", "shield-building", "ship-building" },
						Singletons.Get<EntityDB>().EntitiesInUse.OrderBy(e => e).ToArray());
				}
				finally { AiSelect.SelectedAiDeck = -1; }
			}
		}

		[Fact]
		public void N6_a_cancel_from_the_opponent_prompt_or_the_loading_screen_takes_the_player_back_and_the_server_is_ready_for_the_next()
		{
			Client.NewDevice();
			// Receives the server's log events as datagrams on port 22244, and each event is
			// parsed as a JSON object.
			using (var logstash = new Server.Datagrams(22244))
			using (var server = new Server())
			{
				StartDoneWithTutorials();
				server.Matchmaker();
				Client.Tap(HomeButton("Battle"));
				Assert.True(Server.RunUntil(() => LocalUser), "never joined:\n" + server.Log);

				// No opponent comes: the prompt asks, again after a retry; its cancel leaves the battle.
				Assert.True(Client.RunUntil(() => ModalShown), "no prompt");
				Assert.Equal("No opponent yet", Modal);
				// Button1 retries the wait for an opponent, so the prompt closes and comes back
				// while no opponent has come.
				Client.Tap(GameObject.FindObjectsOfType<InformationModalUI>().Single().transform.Find("Button1").GetComponent<Button>());
				Assert.True(Client.RunUntil(() => !ModalShown), "the prompt stayed");
				Assert.True(Client.RunUntil(() => ModalShown, 2000), "no prompt after the retry");
				// Close cancels the battle, and the server logs the cancellation.
				Client.Tap(GameObject.FindObjectsOfType<InformationModalUI>().Single().transform.Find("Close").GetComponent<Button>());
				Assert.True(Server.RunUntil(BackInMetagame), "never back in the metagame");
				Assert.True(server.Logs("Player " + Singletons.Get<PlayerLogin>().PlayfabID + " cancelled"), server.Log);
				// The server empty, it is recycled for the next match, which the player joins; the loading screen's button cancels it.
				Assert.True(Server.RunUntil(() => Occurrences(server.Log, "Started HTTP server") == 2), server.Log);
				Client.Tap(HomeButton("Battle"));
				Assert.True(Server.RunUntil(() => LocalUser), "never joined again:\n" + server.Log);
				Assert.Equal(TeamID.TeamTwo, ClientScene.localPlayers.First(p => p != null && p.IsValid).gameObject.GetComponent<Team>().TeamIdentifier);
				// After the recycle, the server's log events carry a Recycles count of 1, which
				// the test looks for on the validation of the rejoined player.
				Assert.True(Server.RunUntil(() => logstash.Received.Select(JObject.Parse).Any(e => (int)e["Recycles"] == 1 && ((string)e["Message"]).EndsWith("validated"))),
					"the server's logs never counted the recycle");
				// This time the loading screen's cancel button leaves the battle. The button is
				// gone afterwards, and the server recycles a second time.
				Client.Tap(Client.Find<CancelConnectButton>("Canvas/LoadingScreen/CancelConnectButton(Clone)"));
				Assert.True(Server.RunUntil(BackInMetagame), "never back in the metagame");
				Assert.Null(Client.Find<CancelConnectButton>("Canvas/LoadingScreen/CancelConnectButton(Clone)"));
				Assert.True(Server.RunUntil(() => Occurrences(server.Log, "Started HTTP server") == 3), server.Log);
			}
		}

		[Fact]
		public void N4_a_battle_server_lost_during_the_battle_shows_the_sudden_disconnect_modal_and_takes_the_player_back()
		{
			Client.NewDevice();
			// The server is not in a using block because the test disposes it midway, and finally
			// disposes it as well if an assertion fails first.
			var server = new Server("Training");
			try
			{
				Client.StartIntoMetagame();
				server.Matchmaker();
				Client.Tap(HomeButton("Battle"));
				Assert.True(Server.RunUntil(() => Singletons.IsRegistered<PlayerSpawner>() && Singletons.Get<PlayerSpawner>().OnAllPlayersSpawned.Fired),
					"the players were never all spawned:\n" + server.Log);
				Assert.Equal(ApplicationState.Battle, Singletons.Get<ApplicationLifeCycle>().CurrentState);
				// The client has its entities (and has told the server so) when the server goes.
				var db = Singletons.Get<EntityDB>();
				// Waits until every entity in use has its prefab loaded.
				Assert.True(Server.RunUntil(() => db.EntitiesInUse.Count > 0 && db.EntitiesInUse.All(id => db.All[id].Prefab != null)), "the entities never loaded");
				// A condition that never holds just runs frames for the 0.2 given, which leaves
				// time for the client's message to reach the server.
				Server.RunUntil(() => false, 0.2f);

				// Stopping the server mid-battle is the loss the client must detect.
				server.Dispose();
				Assert.True(Server.RunUntil(() => ModalShown), "no modal");
				Assert.Equal("Disconnected", Modal);
				Assert.True(Server.RunUntil(BackInMetagame), "never back in the metagame");
			}
			finally { server.Dispose(); }
		}

		[Fact]
		public void N7_a_player_whose_link_dropped_rejoins_the_battle_within_the_limit_and_is_refused_past_it()
		{
			Client.NewDevice();
			using (var server = new Server())
			{
				StartDoneWithTutorials();
				// The matchmaker found no opponent: the player plays its AI.
				Assert.Equal(HttpStatusCode.OK, OperationsTests.Post(server, "add-ai", "{\"Token\":\"test-token\"}").Item1);
				server.Matchmaker();
				Client.Tap(HomeButton("Battle"));
				Assert.True(Server.RunUntil(() => Singletons.IsRegistered<PlayerSpawner>() && Singletons.Get<PlayerSpawner>().OnAllPlayersSpawned.Fired),
					"the players were never all spawned:\n" + server.Log);
				// The client keeps this flag to offer a reconnection to the battle.
				Assert.True(PlayFabMatchmaking.DoReconnect);

				// The game ends on the device; at its next start it offers the battle, whose server still keeps the player.
				Client.Start();
				Assert.True(Server.RunUntil(() => ModalShown), "no reconnection offered:\n" + server.Log);
				Assert.Equal("Battle in progress", Modal);
				// Button1 accepts the offer and rejoins the battle.
				Client.Tap(GameObject.FindObjectsOfType<InformationModalUI>().Single().transform.Find("Button1").GetComponent<Button>());
				Assert.True(Server.RunUntil(() => LocalUser && Singletons.IsRegistered<PlayerSpawner>() && Singletons.Get<PlayerSpawner>().OnAllPlayersSpawned.Fired),
					"never back in the battle:\n" + server.Log);
				Assert.True(server.Logs("Player " + Singletons.Get<PlayerLogin>().PlayfabID + " reconnected"), server.Log);
				Assert.Equal(TeamID.TeamTwo, ClientScene.localPlayers.First(p => p != null && p.IsValid).gameObject.GetComponent<Team>().TeamIdentifier);
				Assert.True(Server.RunUntil(() => Loading == "Done!"), "the loading never completed");

				// Past its limit (the server's game long over), the battle is not offered again.
				ServerConnectionData previous = PlayFabMatchmaking.GetPreviousServer();
				// Moving the creation time back by 2000 puts the record past the reconnect limit
				// without waiting.
				previous.TimeCreated -= 2000;
				// Writes the aged record back to the player preferences under this key before the
				// client restarts.
				PlayerPrefs.SetString("previous-server-connection", previous.EncodeToString());
				Client.StartIntoMetagame();
				Assert.False(ModalShown);
				Assert.False(PlayFabMatchmaking.DoReconnect);
			}
		}
	}
}

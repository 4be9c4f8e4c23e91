/*
 * Runs the client in this process against a dedicated battle server that Server starts as a child
 * process, and checks what crosses the network between them. The tests cover the client joining
 * the battle scene and noticing the server's loss, the ping Rpc/Command exchange with the health
 * gauges sent to a local statsd listener, the JSON log datagrams sent to a local logstash
 * listener, and the BI identity of a start in server mode. Most tests make a fresh device, start
 * the client into the metagame, then call server.Join so that matchmaking leads to that server.
 * Server.RunUntil then steps client frames at 60 a second until a condition holds.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Assets.Scripts.Battles;
using Assets.Scripts.Battles.Entities;
using Assets.Scripts.Battles.Teams;
using Assets.Scripts.Developer.Info;
using Assets.Scripts.PlayFab;
using Assets.Scripts.Metagame.Authentication;
using Assets.Scripts.NetworkComms;
using Assets.Scripts.Utilities;
using Assets.Scripts.Utilities.Telemetry;
using RalneVia.SingletonSystem;
using Tests.Start;
using UnityEngine.Networking;
using GameAnalyticsSDK;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests.Network
{
	/// <summary>
	/// xUnit builds a new instance for each test and disposes it afterwards, so every test's engine
	/// is shut down whatever its outcome.
	/// </summary>
	public class NetworkTests : IDisposable
	{
		// The test's client program ends with the test, as its server does.
		public void Dispose() { UnityEngine.Engine.Shutdown(); }

		/// <summary>
		/// Resolved on each use, so it always gives the registry of the client that is currently
		/// running.
		/// </summary>
		static Singletons Singletons { get { return Singletons.ExternalMainInstance; } }

		[Fact]
		public void N1_the_server_program_listens_on_its_port_and_a_client_joins_its_battle_scene()
		{
			// The device must exist before new Server(), which uses its directory as the server's
			// working directory and accounts file.
			Client.NewDevice();
			using (var server = new Server())
			{
				// The client must be up first: Join waits for the server to be ready, then starts
				// matchmaking through the client's PlayFabMatchmaking singleton.
				Client.StartIntoMetagame();
				server.Join();
				// A netId of 0 is the unassigned network id, so a non-zero value shows that the
				// server spawned the scene's PlayerSpawner on this client.
				Assert.True(Server.RunUntil(() => NetworkingManager.Instance != null && NetworkingManager.Instance.OnClientConnectedEvent.Fired && Singletons.IsRegistered<PlayerSpawner>()
					&& Singletons.Get<PlayerSpawner>().netId.Value != 0 && Singletons.Get<PlayerSpawner>().isClient), "the client never got the battle's network objects:\n" + server.Log);
				var spawner = Singletons.Get<PlayerSpawner>();
				// The spawner is only a client-side copy: this process never acts as a server, and
				// at this point it has no local player, only the scene's objects.
				Assert.False(spawner.isServer);
				Assert.False(NetworkServer.active);
				Assert.True(ClientScene.ready);
				// The server spawns the player's own object later, so no valid local player
				// controller is expected yet.
				Assert.DoesNotContain(ClientScene.localPlayers, p => p != null && p.IsValid);

				// The server program gone: the client learns it lost the server.
				bool lost = false;
				// The handler is subscribed before the server is killed so that the disconnect
				// event cannot be missed.
				NetworkingManager.Instance.OnClientErrorDisconnectEvent += () => lost = true;
				// This call kills the process tree and waits for it to end; the using block's
				// second Dispose then returns at once because of the disposed flag.
				server.Dispose();
				Assert.True(Server.RunUntil(() => lost));
				Assert.False(NetworkingManager.Instance.IsClientConnected());
			}
		}
	
		/// <summary>
		/// Returns the latest value received for a metric, or -1 if none has arrived. Each datagram
		/// reads name:value|type, so "helium.server.tps:60|g" loses its "helium.server.tps:"
		/// prefix, is split at '|' and parses to 60. The invariant culture makes the decimal point
		/// parse the same in any locale.
		/// </summary>
		static float Gauge(Server.Datagrams statsd, string metric)
		{
			string line = statsd.Received.LastOrDefault(d => d.StartsWith(metric + ":"));
			return line == null ? -1f : float.Parse(line.Substring(metric.Length + 1).Split('|')[0], CultureInfo.InvariantCulture);
		}

		[Fact]
		public void N8_the_server_pings_its_player_with_a_Rpc_answered_by_a_Command_and_reports_its_health_to_statsd()
		{
			Client.NewDevice();
			// Collects the client's logs, with stack traces for exceptions, so they can be shown
			// on failure and searched for networking errors at the end.
			var logs = new List<string>();
			UnityEngine.Application.LogCallback keep = (message, trace, type) => { lock (logs) { logs.Add(type + " " + message + (type == UnityEngine.LogType.Exception ? trace : "")); } };
			UnityEngine.Application.logMessageReceived += keep;
			// The statsd port is bound before the server starts, so the server's first gauges find
			// a listener.
			using (var statsd = new Server.Datagrams(8125))
			using (var server = new Server())
			{
				try
				{
					Client.StartIntoMetagame();
					server.Join();
					float averagePing = -1f;
					Assert.True(Server.RunUntil(() => NetworkingManager.Instance != null), "the battle never started loading");
					// The Pinger sits on the NetworkingManager, so this subscription has to wait
					// for the manager to exist.
					NetworkingManager.Instance.GetComponent<Pinger>().OnAveragePing += ping => averagePing = ping;
					Assert.True(Server.RunUntil(() => ClientScene.localPlayers.Any(p => p != null && p.IsValid)), "the server never spawned the player's user:\n" + server.Log);
					var user = ClientScene.localPlayers.First(p => p != null && p.IsValid).gameObject;
					// isLocalPlayer shows that this client owns the user object, which is what
					// lets its Commands reach the server.
					Assert.True(user.GetComponent<ReportClientPing>().isLocalPlayer);
					Assert.Equal(TeamID.TeamTwo, user.GetComponent<Team>().TeamIdentifier);
					// The player object the user plays, a SyncVar set on the server after both were spawned: the client's own copy.
					Assert.True(Server.RunUntil(() => user.GetComponent<PlayerReference>().Player != null));
					var player = user.GetComponent<PlayerReference>().Player;
					// Looking up the SyncVar's netId returns the same instance, so the reference
					// resolved to the object that is registered on the client.
					Assert.Equal(player, ClientScene.FindLocalObject(player.GetComponent<NetworkIdentity>().netId));
					Assert.Equal(TeamID.TeamTwo, player.GetComponent<Team>().TeamIdentifier);

					// The server's Rpc ran on the client, whose Command ran on the server: a ping measured there, reported to statsd.
					Assert.True(Server.RunUntil(() => Gauge(statsd, "helium.server.TeamTwo.ping") > 0f), "no ping reported:\n" + string.Join("\n", statsd.Received) + "\n" + string.Join("\n", logs) + server.Log);
					Assert.InRange(Gauge(statsd, "helium.server.TeamTwo.ping"), 1f, 1000f);
					// The server's frames: 60 a second, the rolling average of the last seconds reported.
					Assert.True(Server.RunUntil(() => Gauge(statsd, "helium.server.tps") >= 55f, 15f), "ticks per second: " + Gauge(statsd, "helium.server.tps"));
					Assert.InRange(Gauge(statsd, "helium.server.tps"), 55f, 62f);

					// The client's pings (message 49) answered by the server, averaged; the last answer's time kept.
					Assert.True(Server.RunUntil(() => averagePing > 0f), "no ping averaged on the client");
					// The client's average is checked between 0.001 and 1, a different scale from
					// the server gauge's range of 1 to 1000.
					Assert.InRange(averagePing, 0.001f, 1f);
					// The last answer came after the first tenth of a second and no later than the
					// client's current time.
					Assert.InRange(Pinger.LastReceivedTime, 0.1f, UnityEngine.Time.time);
				}
				finally { UnityEngine.Application.logMessageReceived -= keep; }
				// Neither side logged that a networked call ran on the wrong side.
				Assert.DoesNotContain("called on server", server.Log);
				Assert.DoesNotContain(logs, l => l.Contains("Unknown ping ID") || l.Contains("called on client"));
			}
		}
	
		[Fact]
		public void N9_the_server_ships_each_log_event_to_logstash_as_a_json_datagram()
		{
			Client.NewDevice();
			using (var logstash = new Server.Datagrams(22244))
			using (var server = new Server())
			{
				Client.StartIntoMetagame();
				server.Join();
				// The logged-in PlayFab id is the one the spawn event must list in its Players
				// field.
				string player = Singletons.Get<PlayerLogin>().PlayfabID;
				// Parses every datagram again on each call, so each query also sees what arrived
				// since the previous one.
				System.Func<JObject[]> events = () => logstash.Received.Select(JObject.Parse).ToArray();
				// The waits key on the spawn message, which the server logs after its start
				// message, so both events are present when the checks below run.
				Assert.True(Server.RunUntil(() => events().Any(e => ((string)e["Message"]).Contains("spawn player"))), "no datagram:\n" + server.Log);

				JObject started = events().First(e => ((string)e["Message"]).StartsWith("Started HTTP server"));
				Assert.Equal("GameServer", (string)started["Application"]);
				// The -game_id argument appears as both LobbyID and ID, and the port is compared
				// as a string.
				Assert.Equal("test-lobby", (string)started["LobbyID"]);
				Assert.Equal("test-lobby", (string)started["ID"]);
				Assert.Equal("Multiplayer", (string)started["GameMode"]);
				Assert.Equal(server.Port.ToString(), (string)started["Port"]);
				Assert.Equal("INFO", (string)started["Level"]);
				Assert.Equal("Operations", (string)started["SourceContext"]);
				// Before anyone joins, Players may be missing or empty; a missing field is treated
				// as an empty array.
				Assert.Empty(started["Players"] ?? new JArray());
				JObject spawning = events().First(e => ((string)e["Message"]).Contains("starting spawn player " + player));
				Assert.Equal(new[] { player }, spawning["Players"].Select(p => (string)p));
			}
		}
	
		[Fact]
		public void N10_the_server_reports_its_BI_as_the_battle_server_of_its_lobby()
		{
			Client.NewDevice();
			// The server alone, in this process: its settings are read from this start's command line.
			typeof(PlayFabServerSettings).GetField("instance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
			UnityEngine.Analytics.Analytics.customEvents.Clear();
			try
			{
				// Uses the same arguments Server gives its child process, without the API
				// endpoint, and picks a port whose operations port is free as well.
				Client.Start("-batchmode", "-game_id", "test-lobby", "-game_mode", "Multiplayer", "-server_host_port", Server.FreePort().ToString(), "-mms_auth", "test-token", "-logs_endpoint", "localhost");
				Assert.True(Client.RunUntil(() => UnityEngine.Analytics.Analytics.userId == "Playfab-test-lobby", 60), "no BI id");
				Assert.Equal("helium-server", GameAnalytics.CustomId);
				// This time the process itself is the server, the reverse of the client-only check
				// in N1.
				Assert.True(NetworkServer.active);
				Assert.True(Singletons.IsRegistered<InfoStats>());
			}
			finally { UnityEngine.Engine.Shutdown(); }
		}
	}
}

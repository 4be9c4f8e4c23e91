using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Assets.Scripts.BootstrapGame;
using Assets.Scripts.Battles.MatchManagement.GameModes;
using Assets.Scripts.NetworkComms;
using Assets.Scripts.PlayFab;
using RalneVia.SingletonSystem;
using PlayFab.Backend;
using Tests.Start;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Tests.Network
{
	// The dedicated battle server started as the README says, as a child process of the test run on a free port of this machine,
	// sharing the client's PlayFab accounts file; its console output is kept. Disposing it ends the process.
	public sealed class Server : IDisposable
	{
		readonly Process process;
		readonly StringBuilder output = new StringBuilder();
		bool disposed;

		public int Port { get; }
		public string GameMode { get; }
		/// <summary>
		/// Locked because the process's output is appended from its reader threads.
		/// </summary>
		public string Log { get { lock (output) { return output.ToString(); } } }

		public Server(string gameMode = "Multiplayer", params string[] args)
		{
			Port = FreePort();
			GameMode = gameMode;
			string bin = AppContext.BaseDirectory;
			// For tests/bin/Debug/net10.0/ this is "Debug", so the host is taken from the same
			// build configuration, four folders up.
			string configuration = new DirectoryInfo(bin).Parent.Name;
			string host = Path.GetFullPath(Path.Combine(bin, "..", "..", "..", "..", "host", "bin", configuration, "net10.0", "Helium.dll"));
			// Standard input is redirected for Press. Redirecting and setting Environment both
			// need UseShellExecute off.
			var start = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false, WorkingDirectory = Client.Device };
			foreach (string a in new[] { host, "-batchmode", "-game_id", "test-lobby", "-game_mode", gameMode, "-server_host_port", Port.ToString(),
				"-mms_auth", "test-token", "-logs_endpoint", "localhost", "-playfab_api_endpoint", "https://HELIUM.playfabapi.com" }) { start.ArgumentList.Add(a); }
			foreach (string a in args) { start.ArgumentList.Add(a); }
			// Both programs then see the same PlayFab accounts.
			start.Environment[PlayFabBackend.AccountsPathVariable] = Path.Combine(Client.Device, "accounts.json");
			start.Environment["HELIUM_DATA"] = Path.Combine(Client.Device, "server");
			process = Process.Start(start);
			// The handlers are attached before reading begins. The null line at end of stream
			// appends an empty line.
			process.OutputDataReceived += (s, e) => { lock (output) { output.AppendLine(e.Data); } };
			process.ErrorDataReceived += (s, e) => { lock (output) { output.AppendLine(e.Data); } };
			process.BeginOutputReadLine();
			process.BeginErrorReadLine();
			// Ready's 30 seconds count from here, so the time the test spends starting its client
			// counts against them.
			started = Stopwatch.StartNew();
		}

		readonly Stopwatch started;
		bool ready;

		/// <summary>Waits for the server started to listen and to hold its asset bundles (while the test starts its client meanwhile).</summary>
		public void Ready()
		{
			// Set before the waits, so a second call returns at once, even after a first call that
			// threw.
			if (ready) { return; }
			ready = true;
			// The server logs its operations port, then listens on its game port in the same step.
			while (!Log.Contains("Started HTTP server on port " + (Port + 2000)))
			{
				// Both waits share the same 30 seconds since start.
				if (process.HasExited || started.Elapsed > TimeSpan.FromSeconds(30)) { throw new Exception("the server never listened on port " + Port + ":\n" + Log); }
				Thread.Sleep(50);
			}
			// A battle server has its asset bundles (the entities' prefabs) long before its first player comes.
			while (!Log.Contains("READY!!!"))
			{
				if (process.HasExited || started.Elapsed > TimeSpan.FromSeconds(30)) { throw new Exception("the server never loaded its asset bundles:\n" + Log); }
				Thread.Sleep(50);
			}
		}

		/// <summary>A key pressed on the server's keyboard (its console).</summary>
		public void Press(string key) { process.StandardInput.WriteLine(key); }

		/// <summary>Whether the server logs the text within the time given.</summary>
		public bool Logs(string text, float seconds = 5f)
		{
			var clock = Stopwatch.StartNew();
			while (!Log.Contains(text) && clock.Elapsed.TotalSeconds < seconds) { Thread.Sleep(20); }
			// Checked once more, so text that arrives right at the deadline still counts.
			return Log.Contains(text);
		}

		/// <summary>A free port whose operations port (2000 above it) is free too.</summary>
		public static int FreePort()
		{
			// The OS picks a free port, and a new one is tried until the port 2000 above it binds
			// too. Both listeners are stopped before returning, so the server can bind them.
			while (true)
			{
				var probe = new TcpListener(IPAddress.Any, 0);
				probe.Start();
				int port = ((IPEndPoint)probe.LocalEndpoint).Port;
				var operations = new TcpListener(IPAddress.Any, port + 2000);
				try { operations.Start(); operations.Stop(); return port; }
				catch (SocketException) { }
				finally { probe.Stop(); }
			}
		}

		/// <summary>The client's way into this server's battle, as the battle button takes it: matchmaking in the server's mode, where
		/// the PlayFab stand-in's matchmaker names this server.</summary>
		public void Join()
		{
			Matchmaker();
			var mode = Resources.Load<GameMode>("Data/GameModes/" + GameMode);
			// Matchmaker must run first, so the matchmaking answer names this server.
			Singletons.ExternalMainInstance.Get<PlayFabMatchmaking>().StartMatchmaking(mode, mode.LoadingMessageId, true, null, false);
		}

		/// <summary>The PlayFab stand-in's matchmaker answers with this server.</summary>
		public void Matchmaker()
		{
			Ready();
			// A process-wide variable, seen by everything in this test process from now on.
			Environment.SetEnvironmentVariable(PlayFabBackend.MatchmakerVariable, "localhost:" + Port);
		}

		static readonly Stopwatch pace = Stopwatch.StartNew();
		static double due;

		/// <summary>One frame of the client at a device's pace, as the server's frames run: 1/60 s of real time each (a late frame is
		/// caught up by the next ones, up to a tenth of a second), so that both programs' clocks keep together.</summary>
		public static void Frame()
		{
			Engine.Frame();
			// The due time moves 16.7 ms per frame but never lags real time by more than 100 ms.
			// At 1200 ms elapsed with due 950, due becomes max(966.7, 1100) = 1100, so at most
			// about six frames run unslept. The fields are static, so this pace carries over
			// between tests.
			due = Math.Max(due + 1000.0 / 60, pace.Elapsed.TotalMilliseconds - 100);
			int ahead = (int)(due - pace.Elapsed.TotalMilliseconds);
			if (ahead > 0) { Thread.Sleep(ahead); }
		}

		/// <summary>Runs the client's frames at the player's pace, as the server runs its own, until the condition holds.</summary>
		public static bool RunUntil(Func<bool> condition, float seconds = 10f)
		{
			var clock = Stopwatch.StartNew();
			while (clock.Elapsed.TotalSeconds < seconds)
			{
				// The condition is tested before any frame and once more at the timeout.
				if (condition()) { return true; }
				Frame();
			}
			return condition();
		}

		/// <summary>A listener on a UDP port of this machine, keeping each datagram it receives as text.</summary>
		public sealed class Datagrams : IDisposable
		{
			readonly UdpClient socket;
			readonly System.Collections.Generic.List<string> received = new System.Collections.Generic.List<string>();

			public Datagrams(int port)
			{
				// Bound on loopback only. A port already in use makes this throw.
				socket = new UdpClient(new IPEndPoint(IPAddress.Loopback, port));
				new Thread(() =>
				{
					try
					{
						var from = new IPEndPoint(IPAddress.Any, 0);
						// Closing the socket makes Receive throw, which ends this loop quietly.
						while (true) { string text = Encoding.UTF8.GetString(socket.Receive(ref from)); lock (received) { received.Add(text); } }
					}
					catch (Exception e) when (e is SocketException || e is ObjectDisposedException) { }
				}) { IsBackground = true }.Start();
			}

			public string[] Received { get { lock (received) { return received.ToArray(); } } }

			public void Dispose() { socket.Close(); }
		}

		public void Dispose()
		{
			if (disposed) { return; }
			disposed = true;
			// Kills the whole process tree. Waiting afterwards lets the output handlers finish, so
			// Log is complete.
			if (!process.HasExited) { process.Kill(true); }
			process.WaitForExit();
			process.Dispose();
		}
	}
}

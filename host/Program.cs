// The Unity player's part, and nothing more: hands the command line to the game's bootstrap, then runs the engine's frame loop
// until the game quits or for the number of frames given with --frames N. A release player unless --development is given.
// -batchmode goes through with the game's arguments: it runs the player as Unity's dedicated-server player runs (Application.isBatchMode).
// Logs go to the console, which is also the player's keyboard: a line naming a key (T, F5, Tab...) presses it for a frame.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Assets.Scripts.BootstrapGame;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		int frames = -1;
		bool development = false;
		var game = new List<string>();
		for (int i = 0; i < args.Length; i++)
		{
			if (args[i] == "--frames" && i + 1 < args.Length) { frames = int.Parse(args[++i]); }
			else if (args[i] == "--development") { development = true; }
			else { game.Add(args[i]); }
		}
		Application.commandLine = game.ToArray();
		if (CultureInfo.CurrentCulture.Name == "") { CultureInfo.CurrentCulture = CultureInfo.DefaultThreadCurrentCulture = new CultureInfo("en-US"); }
		Debug.isDebugBuild = development;
		Application.persistentDataPath = Environment.GetEnvironmentVariable("HELIUM_DATA") ?? Path.Combine(Environment.CurrentDirectory, "PersistentData");
		Resources.Folders.Add(Path.Combine(AppContext.BaseDirectory, "Resources"));
		Engine.Attach();
		Engine.RunInitializers(RuntimeInitializeLoadType.BeforeSceneLoad);
		Bootstrap.Start(Application.commandLine);
		Engine.RunInitializers(RuntimeInitializeLoadType.AfterSceneLoad);
		var typed = new System.Collections.Concurrent.ConcurrentQueue<KeyCode>();
		new System.Threading.Thread(() =>
		{
			for (string line; (line = Console.ReadLine()) != null;)
			{
				if (Enum.TryParse(line.Trim(), true, out KeyCode key)) { typed.Enqueue(key); }
			}
		}) { IsBackground = true }.Start();
		// Frames at the player's pace: each one lasts its 1/60 s of real time, as on a device.
		var clock = System.Diagnostics.Stopwatch.StartNew();
		for (int frame = 0; (frames < 0 || frame < frames) && !Engine.QuitRequested; frame++)
		{
			bool pressed = typed.TryDequeue(out KeyCode press);
			if (pressed) { Input.SetKey(press, true); }
			Engine.Frame();
			if (pressed) { Input.SetKey(press, false); }
			int ahead = (int)((frame + 1) * 1000L / 60 - clock.ElapsedMilliseconds);
			if (ahead > 0) { System.Threading.Thread.Sleep(ahead); }
		}
		Engine.Shutdown();
		return 0;
	}
}

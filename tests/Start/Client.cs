using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Assets.Scripts.BootstrapGame;
using Newtonsoft.Json.Linq;
using PlayFab.Backend;
using RalneVia.SingletonSystem;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Tests.Start
{
	// Starts the client as the host program does, on a device of its own (a persistent data folder) and the stand-in's accounts file.
	public static class Client
	{
		/// <summary>
		/// Shared by every test; a test that needs a fresh account calls NewDevice first.
		/// </summary>
		public static string Device;

		public static void NewDevice()
		{
			// A new GUID gives every call an empty folder of its own.
			Device = Path.Combine(Path.GetTempPath(), "helium-test-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Device);
		}

		public static void Start(params string[] args)
		{
			if (Device == null) { NewDevice(); }
			// The last run is shut down before its singletons and backend state are cleared, and a
			// start then begins from nothing registered.
			Engine.Shutdown();
			Singletons.ExternalMainInstance.Clear();
			PlayFabBackend.Reset();
			// A start is a new player process: the entity ids that EntityDB keeps statically are loaded again with the other assets.
			typeof(Assets.Scripts.Battles.Entities.Data.EntityDB).GetProperty("IDs").SetValue(null, null);
			// Nor is the new process closing, as the last one was when it quit.
			typeof(Assets.Scripts.Battles.App).GetProperty("Closing").SetValue(null, false);
			// Nor does it keep what a battle server run in this process left behind: its entity database's subscription to the
			// player's loading and its Logstash appender.
			Assets.Scripts.Metagame.ClientPlayerLoader.OnPlayerLoaded = new RalneVia.Utils.OneTimeEvent<HeliumMetagame.DataModels.Player>();
			var root = ((log4net.Repository.Hierarchy.Hierarchy)log4net.LogManager.GetRepository(typeof(PL.Prolog).Assembly)).Root;
			// Copied to an array first, since removing appenders while enumerating them would
			// change the collection.
			foreach (var appender in root.Appenders.OfType<PL.LogstashAppender>().ToArray()) { root.RemoveAppender(appender); }
			// Both files sit in the device folder, so the same device logs into the same account
			// and a new one creates another.
			PlayFabBackend.AccountsPath = Path.Combine(Device, "accounts.json");
			Application.persistentDataPath = Device;
			// As the host: a development build with --development, the game's arguments after.
			Debug.isDebugBuild = Array.IndexOf(args, "--development") >= 0;
			// Removed so the game itself never sees the flag.
			args = Array.FindAll(args, a => a != "--development");
			Application.commandLine = args;
			// Fixed so the text and numbers the tests compare come out the same on every machine.
			CultureInfo.CurrentCulture = new CultureInfo("en-US");
			string resources = Path.Combine(AppContext.BaseDirectory, "Resources");
			// Added only once, since every start runs this again in the same process.
			if (!Resources.Folders.Contains(resources)) { Resources.Folders.Add(resources); }
			Engine.Attach();
			// The engine's order: initializers before the scene loads, the bootstrap, then
			// initializers after it.
			Engine.RunInitializers(RuntimeInitializeLoadType.BeforeSceneLoad);
			Bootstrap.Start(args);
			Engine.RunInitializers(RuntimeInitializeLoadType.AfterSceneLoad);
		}

		/// <summary>Starts the client and runs it into the metagame.</summary>
		public static void StartIntoMetagame(params string[] args)
		{
			Start(args);
			Xunit.Assert.True(RunUntil(() => Singletons.ExternalMainInstance.IsRegistered<Assets.Scripts.Metagame.MetagameSystem>()
				&& UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Metagame"), "the client never reached the metagame");
			Engine.Frame();
		}

		/// <summary>The stored player, as the PlayFab stand-in keeps it.</summary>
		public static JObject StoredAccount(int index = 0)
		{
			// Read from disk each time, so the latest saved state is seen; index 0 is the first
			// account.
			return (JObject)JObject.Parse(File.ReadAllText(PlayFabBackend.AccountsPath))["Accounts"][index];
		}

		/// <summary>Changes the stored player, as the backend's tools would, then starts the client again on it.</summary>
		public static void RestartWith(Action<JObject> change, params string[] args)
		{
			var accounts = JObject.Parse(File.ReadAllText(PlayFabBackend.AccountsPath));
			change((JObject)accounts["Accounts"][0]);
			// Written before the start, so the new run loads the changed player.
			File.WriteAllText(PlayFabBackend.AccountsPath, accounts.ToString());
			StartIntoMetagame(args);
		}

		/// <summary>Runs frames until the condition holds; false if it never did.</summary>
		public static bool RunUntil(Func<bool> condition, int frames = 3000)
		{
			// The condition is checked before each frame and once after the last, so a frame count
			// of 0 still checks once.
			for (int i = 0; i < frames; i++)
			{
				if (condition()) { return true; }
				Engine.Frame();
			}
			return condition();
		}

		/// <summary>The player's tap on a control: pointer down, up and click on the object's own handlers, as the event system sends them.</summary>
		public static void Tap(Component target)
		{
			var data = new PointerEventData(EventSystem.current) { position = target.transform.position };
			// Only handlers on the object itself get the events, in the order down, up, click, and
			// one frame then runs.
			foreach (var h in target.GetComponents<IPointerDownHandler>()) { h.OnPointerDown(data); }
			foreach (var h in target.GetComponents<IPointerUpHandler>()) { h.OnPointerUp(data); }
			foreach (var h in target.GetComponents<IPointerClickHandler>()) { h.OnPointerClick(data); }
			Engine.Frame();
		}

		/// <summary>A press and release of the mouse button, a frame each, where the pointer is: what scripts reading Input see as a tap.</summary>
		public static void Click()
		{
			// A frame for each state, so a script polling Input sees the press and the release
			// apart.
			Input.SetMouseButton(0, true);
			Engine.Frame();
			Input.SetMouseButton(0, false);
			Engine.Frame();
		}

		public static T Find<T>(string name) where T : Component
		{
			GameObject go = GameObject.Find(name);
			// Null when no object has that name.
			return go == null ? null : go.GetComponent<T>();
		}
	}
}

using System.Linq;
using Assets.Scripts.Battles;
using Assets.Scripts.Battles.StarSystem;
using Assets.Scripts.Battles.Teams;
using Assets.Scripts.Battles.Towers;
using Assets.Scripts.Developer.Cheats;
using Assets.Scripts.Developer.DebugDisplay;
using Assets.Scripts.Tutorial;
using RalneVia.SingletonSystem;
using Tests.Network;
using Tests.Start;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.Battle
{
	// A development build's tools in the battle: the cheats by key and from the cheat menu, sent to the server and applied there, and
	// the debug read-outs; a release build's battle holds none of them (see TutorialTests).
	public class DevBattleTests
	{
		static Singletons Singletons { get { return Singletons.ExternalMainInstance; } }

		static string Text(string path) { return GameObject.Find(Battle.Hud + path).GetComponent<TMP_Text>().text; }

		[Fact]
		public void D1_D4_a_development_builds_cheats_reach_the_server_and_its_debug_readouts_show_on_a_four_finger_touch()
		{
			Client.NewDevice();
			using (var server = new Server("Training", "--development"))
			{
				Battle.Train(server, "--development");
				int step = 0;
				// The tutorial's step is recorded as it changes, so that the star awarded below
				// can be shown to leave it where it was.
				Singletons.Get<TutorialManager>().OnStateChanged += (id, s) => step = s;

				// The countdown skipped before the ships are placed: the match starts as soon as both are.
				Battle.Press(KeyCode.F5);
				Battle.Drag(Battle.Card("ship-building"), Battle.Ship);
				Assert.True(Server.RunUntil(() => Battle.Game.OnShipsPlaced.Fired, 15), server.Log);
				Assert.True(Server.RunUntil(() => Battle.Game.OnMatchStart.Fired, 1));

				// Gold added (up to the maximum), then one consumed; a star for the player's team; the time stopped.
				Battle.Press(KeyCode.F3);
				Assert.True(Server.RunUntil(() => Battle.Gold >= 10, 2), Battle.Gold.ToString());
				Battle.Press(KeyCode.F4);
				// The threshold sits above 9, not at it: income keeps adding to the gold while the
				// cheat's result comes back from the server.
				Assert.True(Server.RunUntil(() => Battle.Gold < 9.9f, 2));
				// The training's tutorial waits for the player's move at its step, which a star does not end.
				int before = step;
				Battle.Press(KeyCode.F10);
				Assert.True(Server.RunUntil(() => Singletons.Get<StarManager>().TeamTwoCount == 1, 2));
				// The frames give the tutorial time to react to the star before its step is
				// compared.
				Battle.Frames(10);
				Assert.Equal(before, step);
				Battle.Press(KeyCode.F6);
				// The stop reaches the timer first; the read-out taken after it must then stay the
				// same for the next 90 frames.
				Battle.Frames(30);
				string time = Text("TopBar/Timer");
				Battle.Frames(90);
				Assert.Equal(time, Text("TopBar/Timer"));
				// The server's own T key takes ten seconds off the round.
				server.Press("T");
				// The timer reads as minutes and seconds: "1:25" must become "1:15".
				Assert.True(Server.RunUntil(() => System.TimeSpan.ParseExact(Text("TopBar/Timer"), @"m\:ss", null) == System.TimeSpan.ParseExact(time, @"m\:ss", null) - System.TimeSpan.FromSeconds(10), 2), Text("TopBar/Timer"));
				// Brought on to its last step, the tutorial ends on the player's team's star.
				TutorialComponent training = Object.FindObjectOfType<TutorialComponent>();
				bool finished = false;
				Singletons.Get<TutorialManager>().OnFinished += id => finished = true;
				// Each advance moves the training on by one step until the step whose star handler
				// is enabled.
				while (!training.transform.Find("Star").GetComponent<OnStarGained>().enabled)
				{
					Singletons.Get<TutorialManager>().AdvanceTutorial(training);
				}
				Battle.Press(KeyCode.F10);
				Assert.True(Server.RunUntil(() => finished, 4));

				// The cheat menu (Tab): each cheat with its shortcut under its category; a stat cheat switched on from its entry.
				GameObject menu = GameObject.Find(Battle.Hud + "CheatMenu/Menu");
				Assert.False(menu.activeSelf);
				Battle.Press(KeyCode.Tab);
				Assert.True(menu.activeSelf);
				string[] lines = menu.GetComponentsInChildren<TextMeshProUGUI>().Select(t => t.text).ToArray();
				Assert.Equal(new[] { "General", "[F10] Award star", "Time", "[F11] Deplete time", "[F5] Skip countdown", "[F6] Infinite time",
					"Currency", "[F3] Add gold", "[F4] Consume gold", "Stats", "[F7] Fast building", "[F8] Fast cooldown", "[F9] Long arc" }.OrderBy(l => l), lines.OrderBy(l => l));
				CheatMenuEntry fast = menu.GetComponentsInChildren<CheatMenuEntry>().Single(e => e.GetComponentInChildren<TextMeshProUGUI>().text.EndsWith("Fast building"));
				Image toggle = fast.transform.Find("Toggle").GetComponent<Image>();
				Assert.Equal("ToggleOff", toggle.sprite.name);
				Client.Tap(fast.GetComponent<Button>());
				Assert.True(Server.RunUntil(() => toggle.sprite.name == "ToggleOn", 2));
				Battle.Press(KeyCode.Tab);
				Assert.False(menu.activeSelf);
				// Fast building on: a building goes up in a tenth of its build time (three seconds), the builder robot's walk aside.
				Battle.Drag(Battle.Card("basic-turret-building"), new Vector2(9, 2));
				float placed = Time.time;
				Assert.True(Server.RunUntil(() => Object.FindObjectsOfType<BuildTimer>().Any(b => b.GetComponent<Team>().Mine && b.GetComponent<Aimer>() != null && b.OnBuiltClient.Fired), 5), server.Log);
				// Placed and built within a second and a half.
				Assert.InRange(Time.time - placed, 0f, 1.5f);

				// The debug read-outs, shown and hidden by a four-finger touch: income, map, server address and build hash.
				GameObject income = GameObject.Find(Battle.Hud + "Debug/Income");
				Assert.False(income.activeSelf);
				// The touch is held for two frames and released for two, so that each change is
				// seen; a second touch hides the read-outs again.
				Input.SetTouchCount(4);
				Battle.Frames(2);
				Input.SetTouchCount(0);
				Battle.Frames(2);
				Assert.True(income.activeSelf);
				Assert.Equal("Income 0.5", Text("Debug/Income"));
				Assert.Equal("Map Map1(Clone)", Text("Debug/Map"));
				Assert.Equal("Server localhost", Text("Debug/Address"));
				Assert.Matches("^Build [0-9a-f]{32}$", Text("Debug/BuildHash"));
				Assert.True(Singletons.Get<DebugManager>().CheckOnActiveDebugObjects());
				Input.SetTouchCount(4);
				Battle.Frames(2);
				Input.SetTouchCount(0);
				Battle.Frames(2);
				Assert.False(income.activeSelf);

				// The error count; the click tracer's log of what a click hits.
				TMP_Text errors = GameObject.Find(Battle.Hud + "Errors").GetComponent<TMP_Text>();
				// The count is hidden until the first error is logged, so a hidden count stands
				// for zero.
				int counted = errors.enabled ? int.Parse(errors.text) : 0;
				Debug.LogError("a test's error");
				Assert.True(errors.enabled);
				Assert.Equal((counted + 1).ToString(), errors.text);
				var log = new System.Collections.Generic.List<string>();
				Application.LogCallback keep = (message, stack, type) => log.Add(message);
				Application.logMessageReceived += keep;
				// The handler is removed even if the click throws, or later logs would keep going
				// into this list.
				try { Client.Click(); }
				finally { Application.logMessageReceived -= keep; }
				Assert.Contains("Hits:", log);
			}
		}
	}
}

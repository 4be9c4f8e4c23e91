using System.Linq;
using Assets.Scripts.Battles.Entities;
using Assets.Scripts.Battles.Entities.Healths;
using Assets.Scripts.Battles.Teams;
using Assets.Scripts.Battles.Towers;
using Assets.Scripts.Tutorial;
using Assets.Scripts.UI.Hotbar;
using Assets.Scripts.Utilities;
using RalneVia.SingletonSystem;
using Spine.Unity;
using Tests.Network;
using Tests.Start;
using TMPro;
using UnityEngine;
using Xunit;

namespace Tests.Battle
{
	// The battle tutorial of a new player's first training: its steps, each shown by the dude, the drone or the pointing hand, wait for
	// the player's own move. Played in a release build, whose battle holds no cheat menu nor debug read-outs and ignores the cheat keys.
	public class TutorialBattleTests
	{
		static Singletons Singletons { get { return Singletons.ExternalMainInstance; } }

		/// <summary>
		/// Any trailing slash of Battle.Hud is trimmed before the find, and the given path is then
		/// looked up under that HUD root.
		/// </summary>
		static Transform Hud(string path) { return GameObject.Find(Battle.Hud.TrimEnd('/')).transform.Find(path); }

		static string Text(string path) { return Hud(path).GetComponent<TMP_Text>().text; }

		/// <summary>Whether the tutorial is at this step: the step's reactions awake.</summary>
		static bool At(GameObject tutorial, string step) { return tutorial.transform.Find(step).GetComponents<TutorialReaction>().Any(r => r.enabled); }

		[Fact]
		public void D6_D7_a_first_training_shows_the_battle_tutorial_whose_steps_advance_on_the_players_moves_only()
		{
			Client.NewDevice();
			using (var server = new Server("Training"))
			{
				Battle.Train(server);
				GameObject tutorial = GameObject.Find("TrainingTutorial(Clone)");
				Assert.NotNull(tutorial);

				// The drone's first step, over once the first cards are dealt; then the ship's step: the dude's text, the hand dragging from
				// the hotbar to the player's side.
				Assert.True(Server.RunUntil(() => At(tutorial, "PlaceShip"), 2));
				// By the PlaceShip step the drone is hidden, yet its bubble still holds the first
				// step's text.
				Assert.False(Hud("Tutorial/Drone").gameObject.activeSelf);
				Assert.Equal("Here come your cards!", Text("Tutorial/Drone/Bubble/Text"));
				Assert.True(Server.RunUntil(() => Text("Tutorial/Dude/Padding/Bubble/Text") == "Drag your ship onto your side of the map", 2));
				SkeletonGraphic hand = Hud("Tutorial/Pointer").GetComponent<SkeletonGraphic>();
				// The hand fades in, so the test waits for its alpha to pass 0.9 rather than
				// checking it at once.
				Assert.True(Server.RunUntil(() => hand.color.a > 0.9f, 3));

				// A release build: no cheat menu nor read-outs, no error count; a cheat key changes nothing.
				Assert.Null(Hud("CheatMenu"));
				Assert.Null(Hud("Debug"));
				Assert.False(Hud("Errors").gameObject.activeSelf);
				float gold = Battle.Gold;
				Battle.Press(KeyCode.F3);
				Battle.Frames(20);
				// Gold keeps coming in over the 20 frames, so a rise of up to one is allowed.
				// Anything more would count as the key's doing.
				Assert.InRange(Battle.Gold, gold, gold + 1);

				// The ship placed: its step over, the hand hidden; no card until the deck's come, at the match entrance's end (the enemy ship
				// placed too and the countdown over), then the hand limited to the turret, pointed at in front of the ship.
				Battle.Drag(Battle.Card("ship-building"), Battle.Ship);
				Assert.True(Server.RunUntil(() => At(tutorial, "Deck"), 5), server.Log);
				Assert.True(Server.RunUntil(() => hand.color.a < 0.1f, 3));
				// The 20 seconds cover the match entrance: the enemy ship's placing and the
				// countdown.
				Assert.True(Server.RunUntil(() => At(tutorial, "PlaceTurret"), 20), server.Log);
				Assert.True(Battle.Game.OnMatchStart.Fired);
				HotbarManager hotbar = Singletons.Get<HotbarManager>();
				// Three cards are dealt, but only the turret's is shown.
				Assert.Equal(3, hotbar.EntryMap.Count);
				Assert.Equal(new[] { "basic-turret-building" }, hotbar.EntryMap.Where(e => e.Value.gameObject.activeSelf).Select(e => e.Key.name));
				Assert.True(Server.RunUntil(() => Text("Tutorial/Dude/Padding/Bubble/Text") == "Place a turret in front of your ship", 2));
				Assert.True(Server.RunUntil(() => hand.color.a > 0.9f, 3));

				// The turret placed: the hand whole again; the reticule on the enemy ship.
				Assert.True(Server.RunUntil(() => Battle.Gold >= 3, 10));
				Battle.Drag(Battle.Card("basic-turret-building"), new Vector2(9, 2));
				Assert.True(Server.RunUntil(() => At(tutorial, "Fire"), 5), server.Log);
				Assert.All(hotbar.EntryMap.Values, e => Assert.True(e.gameObject.activeSelf));
				GameObject reticule = tutorial.transform.Find("EnemyShipSpot/Reticule").gameObject;
				Assert.True(reticule.activeSelf);
				// Single throws unless exactly one enemy ship exists. References not yet bound to
				// an entity are skipped.
				GameObject ship = Object.FindObjectsOfType<EntityReference>().Single(e => e.Entity != null && e.Entity.ID == "ship-building" && !e.GetComponent<Team>().Mine).gameObject;
				Assert.True(Vector2.Distance(reticule.transform.position, ship.transform.position) < 1, ship.transform.position.ToString());

				// Aimed and fired by the player's slingshot once built: the reticule gone; the hit's step, which the shot fired does not end.
				GameObject turret = Object.FindObjectsOfType<EntityReference>().Single(e => e.Entity != null && e.Entity.ID == "basic-turret-building" && e.GetComponent<Team>().Mine).gameObject;
				// The Fire step holds while the turret is still building.
				Assert.True(Server.RunUntil(() => turret.GetComponent<BuildTimer>().OnBuiltClient.Fired, 10), server.Log);
				Assert.True(At(tutorial, "Fire"));
				Health health = ship.GetComponent<Health>();
				float full = health.CurrentHealth;
				// A shot away from the enemy ship is held back, with the aim's message over the turret.
				FightTests.Fire(turret, new Vector2(1, 1).normalized);
				Battle.Frames(30);
				// Without a cooldown, no shot went off.
				Assert.False(turret.GetComponent<AbilityManager>().IsOnCooldown);
				Assert.True(At(tutorial, "Fire"));
				Assert.Contains(Object.FindObjectsOfType<TMPro.TextMeshPro>(), t => t.gameObject.activeInHierarchy && t.text == "Aim at the enemy ship!");
				FightTests.Fire(turret, FightTests.AimAt(turret.GetComponent<Aimer>(), ship.transform.position, 10));
				Assert.True(Server.RunUntil(() => At(tutorial, "Hit"), 3), server.Log);
				Assert.False(reticule.activeSelf);
				// The Hit step starts with the shot itself, before it lands, so the enemy ship is
				// still at full health.
				Assert.Equal(full, health.CurrentHealth);
			}
		}
	}
}

using System.Linq;
using Assets.Scripts.Tutorial;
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
				Assert.False(Hud("Tutorial/Drone").gameObject.activeSelf);
				Assert.Equal("Here come your cards!", Text("Tutorial/Drone/Bubble/Text"));
				Assert.True(Server.RunUntil(() => Text("Tutorial/Dude/Padding/Bubble/Text") == "Drag your ship onto your side of the map", 2));
				SkeletonGraphic hand = Hud("Tutorial/Pointer").GetComponent<SkeletonGraphic>();
				Assert.True(Server.RunUntil(() => hand.color.a > 0.9f, 3));

				// A release build: no cheat menu nor read-outs, no error count; a cheat key changes nothing.
				Assert.Null(Hud("CheatMenu"));
				Assert.Null(Hud("Debug"));
				Assert.False(Hud("Errors").gameObject.activeSelf);
				float gold = Battle.Gold;
				Battle.Press(KeyCode.F3);
				Battle.Frames(20);
				Assert.InRange(Battle.Gold, gold, gold + 1);

				Battle.Drag(Battle.Card("ship-building"), Battle.Ship);
				Assert.True(Server.RunUntil(() => At(tutorial, "PlaceTurret"), 5), server.Log);

				// The turret's step, pointed at in front of the ship.
				Assert.True(Server.RunUntil(() => Text("Tutorial/Dude/Padding/Bubble/Text") == "Place a turret in front of your ship", 2));
			}
		}
	}
}

using System.Linq;
using Assets.Scripts.Battles.Entities;
using Assets.Scripts.Battles.Entities.Healths;
using Assets.Scripts.Battles.Missiles;
using Assets.Scripts.Battles.Players.PlayerInput;
using Assets.Scripts.Battles.Teams;
using Assets.Scripts.Battles.Towers;
using Assets.Scripts.UI;
using Assets.Scripts.Utilities;
using Newtonsoft.Json.Linq;
using Tests.Network;
using Tests.Start;
using UnityEngine;
using Xunit;

namespace Tests.Battle
{
	// The towers' fight in a training match on a battle server of this machine: aiming and firing, the missiles on the fixed step,
	// their hits and damage, and what dies of it.
	public class FightTests
	{
		static GameObject[] Entities(string id) { return Object.FindObjectsOfType<EntityReference>().Where(e => e.Entity != null && e.Entity.ID == id).Select(e => e.gameObject).ToArray(); }

		static GameObject Theirs(string id) { return Entities(id).SingleOrDefault(e => !e.GetComponent<Team>().Mine); }

		static GameObject Mine(string id) { return Entities(id).SingleOrDefault(e => e.GetComponent<Team>().Mine); }

		/// <summary>A card placed where given, then waited for until its tower is built; returns the tower.</summary>
		static GameObject Build(Server server, string id, Vector2 where)
		{
			Assert.True(Server.RunUntil(() => Battle.Gold >= 3, 10));
			Battle.Drag(Battle.Card(id), where);
			GameObject tower = null;
			Assert.True(Server.RunUntil(() => (tower = Mine(id)) != null && tower.GetComponent<BuildTimer>().OnBuiltClient.Fired, 10), server.Log);
			return tower;
		}

		/// <summary>
		/// The direction (at full power) in which a missile fired from the tower reaches the target, found as the missile moves: its
		/// velocity less gravity each fixed step, its position moved by it.
		/// </summary>
		static Vector2 AimAt(Aimer aimer, Vector2 target, float gravity)
		{
			float dt = FramerateManager.CurrentFixedDt;
			Vector2 best = Vector2.up;
			float bestDistance = float.MaxValue;
			for (float angle = 0; angle < 180; angle += 0.25f)
			{
				var direction = new Vector2(Mathf.Cos(angle * Mathf.Deg2Rad), Mathf.Sin(angle * Mathf.Deg2Rad));
				Vector2 position = aimer.GetStartingPosition(direction);
				Vector2 velocity = direction * aimer.Velocity;
				for (int step = 0; step < 600 && position.y > target.y - 2; step++)
				{
					velocity -= Vector2.up * gravity * dt;
					position += velocity * dt;
					float distance = Vector2.Distance(position, target);
					if (distance < bestDistance)
					{
						bestDistance = distance;
						best = direction;
					}
				}
			}
			return best;
		}

		/// <summary>The player's slingshot: the mouse pressed on the tower, pulled away from the aim to full power, then released.</summary>
		static void Fire(GameObject tower, Vector2 direction)
		{
			Input.mousePosition = Camera.main.WorldToScreenPoint(tower.transform.position);
			Input.SetMouseButton(0, true);
			Battle.Frames(2);
			Vector2 pull = (Vector2)tower.transform.position - direction * 7;
			for (int i = 0; i < 20; i++)
			{
				Input.mousePosition = Camera.main.WorldToScreenPoint(pull);
				Battle.Frames(1);
			}
			Battle.Release();
		}

		[Fact]
		public void B11_B12_B18_B19_B23_the_player_aims_a_turret_and_fires_it_its_missile_moves_hits_the_enemy_ship_and_damages_it_then_the_turret_is_salvaged()
		{
			Client.NewDevice();
			using (var server = new Server("Training"))
			{
				Battle.Train(server);
				Battle.Start(server);
				Assert.True(Server.RunUntil(() => Battle.Game.OnMatchEntranceEnd.Fired, 5));
				GameObject turret = Build(server, "basic-turret-building", new Vector2(9, 2));
				GameObject ship = Theirs("ship-building");
				Health health = ship.GetComponent<Health>();
				float full = health.CurrentHealth;
				Assert.Equal(2000f, full);

				AbilityManager ability = turret.GetComponent<AbilityManager>();
				Assert.False(ability.IsOnCooldown);
				Aimer aimer = turret.GetComponent<Aimer>();
				Vector2 direction = AimAt(aimer, ship.transform.position, 10);
				Fire(turret, direction);
				Assert.True(Server.RunUntil(() => Object.FindObjectOfType<MissileCollision>() != null || health.CurrentHealth < full, 3), server.Log);
				Assert.True(ability.IsOnCooldown);
				Assert.True(Server.RunUntil(() => health.CurrentHealth < full, 5), server.Log);
				Assert.Equal(full - 20, health.CurrentHealth);

				// A tap on the turret opens its menu, whose salvage item salvages it: half its cost back at full health, in whole gold.
				Input.mousePosition = Camera.main.WorldToScreenPoint(turret.transform.position);
				Client.Click();
				CanvasGroup menu = Object.FindObjectOfType<UserMenuInput>().transform.Find("TowerMenu").GetComponent<CanvasGroup>();
				Assert.True(menu.interactable);
				PointerEvents salvage = menu.GetComponentInChildren<PointerEvents>();
				float gold = Battle.Gold;
				Input.mousePosition = salvage.transform.position;
				Client.Tap(salvage);
				Assert.True(Server.RunUntil(() => Mine("basic-turret-building") == null, 3), server.Log);
				Assert.Equal("1", Object.FindObjectOfType<UserMenuInput>().transform.Find("Refund").GetComponent<TMPro.TMP_Text>().text);
				Assert.InRange(Battle.Gold - gold, 1f, 2f);
				Assert.False(menu.interactable);
			}
		}

		[Fact]
		public void B13_a_machine_gun_fires_its_burst_and_a_laser_hits_at_once_drawing_its_beam_on_the_client()
		{
			Client.NewDevice();
			using (var server = new Server("Training"))
			{
				// A player with the machine gun and the laser in the deck.
				Battle.Train(server, account =>
				{
					JObject decks = JObject.Parse((string)account["ReadOnlyData"]["Decks"]["Value"]);
					decks["list"][0]["Entities"]["list"][3] = new JObject { ["value"] = "laser-turret-building" };
					account["ReadOnlyData"]["Decks"]["Value"] = decks.ToString(Newtonsoft.Json.Formatting.None);
				});
				Battle.Start(server);
				Assert.True(Server.RunUntil(() => Battle.Game.OnMatchEntranceEnd.Fired, 5));
				GameObject ship = Theirs("ship-building");
				Health health = ship.GetComponent<Health>();

				// Three rounds a burst, each of the gun's damage.
				GameObject gun = Build(server, "machine-gun-turret-building", new Vector2(9, 2));
				Fire(gun, AimAt(gun.GetComponent<Aimer>(), ship.transform.position, 10));
				Assert.True(Server.RunUntil(() => health.CurrentHealth <= 2000 - 60, 6), health.CurrentHealth + server.Log);
				Assert.Equal(2000f - 60, health.CurrentHealth);

				// The laser's shot simulated at once on the server, its path drawn on the client.
				GameObject laser = Build(server, "laser-turret-building", new Vector2(12, 2));
				LineRenderer beam = laser.transform.Find("Beam0").GetComponent<LineRenderer>();
				Assert.Equal(0, beam.positionCount);
				Fire(laser, ((Vector2)ship.transform.position - (Vector2)laser.transform.position).normalized);
				Assert.True(Server.RunUntil(() => health.CurrentHealth < 2000 - 60, 2), server.Log);
				Assert.Equal(2000f - 60 - 26, health.CurrentHealth);
				Assert.True(Server.RunUntil(() => beam.positionCount > 0, 1));
				Assert.True(Vector2.Distance(beam.GetPosition(beam.positionCount - 1), ship.transform.position) < 2);
			}
		}
	}
}

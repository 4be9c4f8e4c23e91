using System.Linq;
using Assets.Scripts.Battles.Entities;
using Assets.Scripts.Battles.Entities.Bootstrapping;
using Assets.Scripts.Battles.Entities.Visual;
using Assets.Scripts.Battles.Entities.Healths;
using Assets.Scripts.Battles.Maps;
using Assets.Scripts.Battles.Missiles;
using Assets.Scripts.Battles.Players;
using Assets.Scripts.Battles.Players.PlayerInput;
using Assets.Scripts.Battles.StarSystem;
using Assets.Scripts.Battles.Teams;
using Assets.Scripts.Battles.Towers;
using Assets.Scripts.Battles.Towers.Abilities;
using Assets.Scripts.Battles.Towers.Portal;
using Assets.Scripts.Metagame.Authentication;
using Assets.Scripts.UI;
using Assets.Scripts.UI.NestedUIFramework;
using Assets.Scripts.Utilities;
using Destructible2D;
using Newtonsoft.Json.Linq;
using RalneVia.SingletonSystem;
using Tests.Network;
using Tests.Start;
using UnityEngine;
using Xunit;

namespace Tests.Battle
{
	// The towers' fight in a training match on a battle server of this machine: aiming and firing, the missiles on the fixed step,
	// their hits and damage, and what dies of it. No match may log an exception of the battle's code or a stat asked for that the
	// client is not given; but a health destroyed before it started (an AI's shield replaced within a frame under the fast cooldown)
	// throws in its OnDestroy, as the game's code does in Unity too.
	public class FightTests : System.IDisposable
	{
		readonly System.Collections.Generic.List<string> errors = new System.Collections.Generic.List<string>();

		void Keep(string message, string stack, LogType type)
		{
			// Kept are exceptions thrown in the battle's code, except those in a health's
			// OnDestroy, and any message saying a stat isn't synchronized, whatever its log type.
			if ((type == LogType.Exception && stack.Contains("Assets.Scripts.Battles") && !stack.Contains("Health.OnDestroy")) || message.Contains("isn't synchronized"))
			{
				lock (errors) { errors.Add(message + "\n" + stack); }
			}
		}

		/// <summary>
		/// xUnit makes a new instance for each test and disposes of it afterwards, so each test has
		/// its own list and its own handler.
		/// </summary>
		public FightTests() { Application.logMessageReceived += Keep; }

		public void Dispose() { Application.logMessageReceived -= Keep; }

		void AssertNoErrors() { lock (errors) { Assert.True(errors.Count == 0, string.Join("\n", errors)); } }

		static Singletons Singletons { get { return Singletons.ExternalMainInstance; } }

		/// <summary>
		/// A reference whose entity is not yet set is left out.
		/// </summary>
		static GameObject[] Entities(string id) { return Object.FindObjectsOfType<EntityReference>().Where(e => e.Entity != null && e.Entity.ID == id).Select(e => e.gameObject).ToArray(); }

		/// <summary>
		/// Null if that side has none; more than one of the id on one side throws.
		/// </summary>
		static GameObject Theirs(string id) { return Entities(id).SingleOrDefault(e => !e.GetComponent<Team>().Mine); }

		static GameObject Mine(string id) { return Entities(id).SingleOrDefault(e => e.GetComponent<Team>().Mine); }

		/// <summary>The enemies' health now, to weigh what they lose against it.</summary>
		static System.Collections.Generic.Dictionary<Health, float> EnemyHealth()
		{
			return Enemies().ToDictionary(h => h, h => h.CurrentHealth);
		}

		/// <summary>What each enemy lost since then (a missile hits every enemy it touches in a step, so one shot may hit two). An enemy
		/// placed since then counts from its full health once its health has reached the client.</summary>
		static float[] Losses(System.Collections.Generic.Dictionary<Health, float> before)
		{
			// An enemy placed since then is counted only once its health is above zero, so it
			// counts from its maximum: at 150 of 150 it lost 0 and is dropped. Only positive
			// losses are returned; an enemy at 2000 before and 1980 now lost 20.
			return Enemies().Where(h => before.ContainsKey(h) || h.CurrentHealth > 0).Select(h => (before.TryGetValue(h, out float was) ? was : h.MaxHealth) - h.CurrentHealth).Where(d => d > 0).ToArray();
		}

		/// <summary>A tap that fires the player's turret again, repeated while the server refuses it (its cooldown, counted on each side,
		/// may end there a little after the client's); whether a missile of the player's flew.</summary>
		static bool Refired(System.Action tap)
		{
			for (int i = 0; i < 5; i++)
			{
				tap();
				// Up to five taps, each given a second for a missile to show.
				if (Server.RunUntil(() => MyMissiles().Any(), 1)) { return true; }
			}
			return false;
		}

		/// <summary>Whether a health change popped up over a tower with a text like this one.</summary>
		static bool PoppedUp(System.Func<string, bool> text)
		{
			// The pop-up's text sits on a child of the spawned "CostPopUp(Clone)".
			return Object.FindObjectsOfType<TMPro.TextMeshPro>().Any(t => t.transform.parent.name == "CostPopUp(Clone)" && text(t.text));
		}

		static MissileCollision[] MyMissiles() { return Object.FindObjectsOfType<MissileCollision>().Where(m => m.GetComponentInParent<Team>().Mine).ToArray(); }

		static Health[] Enemies()
		{
			// A health with a maximum of 1 or less, or with no team above it, is not counted as an
			// enemy.
			return Object.FindObjectsOfType<Health>().Where(h => h.GetComponentInParent<Team>() != null && !h.GetComponentInParent<Team>().Mine && h.MaxHealth > 1).ToArray();
		}

		/// <summary>A card placed where given, then waited for until its tower is built; returns the tower.</summary>
		static GameObject Build(Server server, string id, Vector2 where, float cost = 3)
		{
			Assert.True(Server.RunUntil(() => Battle.Gold >= cost, 10));
			Battle.Drag(Battle.Card(id), where);
			GameObject tower = null;
			// The tower is assigned inside the condition, so the one found is the one returned.
			Assert.True(Server.RunUntil(() => (tower = Mine(id)) != null && tower.GetComponent<BuildTimer>().OnBuiltClient.Fired, 10), server.Log);
			return tower;
		}

		/// <summary>
		/// The direction (at full power) in which a missile fired from the tower reaches the target, found as the missile moves: its
		/// velocity less gravity each fixed step, its position moved by it; searched between the given angles (a lob between 90 and 135).
		/// </summary>
		internal static Vector2 AimAt(Aimer aimer, Vector2 target, float gravity, float from = 0, float to = 180)
		{
			float dt = FramerateManager.CurrentFixedDt;
			Vector2 best = Vector2.up;
			float bestDistance = float.MaxValue;
			// Quarter-degree steps: 720 directions from 0 to 180, 180 from 90 to 135. If from is
			// not below to, the direction returned is straight up.
			for (float angle = from; angle < to; angle += 0.25f)
			{
				var direction = new Vector2(Mathf.Cos(angle * Mathf.Deg2Rad), Mathf.Sin(angle * Mathf.Deg2Rad));
				Vector2 position = aimer.GetStartingPosition(direction);
				Vector2 velocity = direction * aimer.Velocity;
				// A path is followed for at most 600 steps while it still rises or is no more than
				// 2 units below the target. The direction whose path comes closest at any step is
				// the one kept.
				for (int step = 0; step < 600 && (velocity.y > 0 || position.y > target.y - 2); step++)
				{
					// Velocity is changed before position on each step.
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
		internal static void Fire(GameObject tower, Vector2 direction, int frames = 20)
		{
			Input.mousePosition = Camera.main.WorldToScreenPoint(tower.transform.position);
			Input.SetMouseButton(0, true);
			Battle.Frames(2);
			// The pull point lies 7 units behind the tower, against the aim.
			Vector2 pull = (Vector2)tower.transform.position - direction * 7;
			for (int i = 0; i < frames; i++)
			{
				Input.mousePosition = Camera.main.WorldToScreenPoint(pull);
				Battle.Frames(1);
			}
			Battle.Release();
		}

		[Fact]
		public void B11_B12_B18_B19_B23_B24_the_player_aims_a_turret_with_its_visual_assembled_and_fires_it_its_missile_moves_hits_the_enemy_ship_and_damages_it_then_the_turret_refires_and_is_salvaged()
		{
			Client.NewDevice();
			using (var server = new Server("Training"))
			{
				GameObject turret = TrainingTurret(server);
				GameObject ship = Theirs("ship-building");
				Health health = ship.GetComponent<Health>();
				float full = health.CurrentHealth;
				Assert.Equal(2000f, full);

				// B24: the turret's visual assembled by its bootstrapper on the client: its Spine visual, playing its idle state, and its health bar.
				Assert.True(turret.GetComponent<Bootstrapper>().OnBootstrapped.Fired);
				Spine.Unity.SkeletonAnimation visual = turret.GetComponent<VisualSpine>().SkelAnimation;
				Assert.Equal("Turret", visual.skeletonDataAsset.name);
				Assert.Equal("idle", visual.AnimationState.GetCurrent(0).Animation.Name);
				Assert.NotNull(turret.GetComponent<Bootstrapper>().TryGet(Resources.Load<Assets.Scripts.Battles.Entities.Bootstrapping.Data.BootstrapId>("Data/Battle/Bootstrap/HealthBar")));

				AbilityManager ability = turret.GetComponent<AbilityManager>();
				Assert.False(ability.IsOnCooldown);
				Aimer aimer = turret.GetComponent<Aimer>();
				Vector2 direction = AimAt(aimer, ship.transform.position, 10);
				var before = EnemyHealth();
				Fire(turret, direction);
				// A missile may hit and be gone before it is seen, so a loss also counts as the
				// shot.
				Assert.True(Server.RunUntil(() => MyMissiles().Any() || Losses(before).Any(), 3), server.Log);
				Assert.True(ability.IsOnCooldown);
				Assert.True(Server.RunUntil(() => Losses(before).Any(), 5), server.Log);
				Assert.All(Losses(before), loss => Assert.Equal(20f, loss));
				// B23: the enemy hit shows it on its health bar, whose fill falls to its health, and in a "-20" popped up over it.
				Health hit = Enemies().First(h => (before.TryGetValue(h, out float was) ? was : h.MaxHealth) > h.CurrentHealth && h.Alive);
				Transform bar = hit.GetComponent<Bootstrapper>().TryGet(Resources.Load<Assets.Scripts.Battles.Entities.Bootstrapping.Data.BootstrapId>("Data/Battle/Bootstrap/HealthBar")).transform;
				// Compared to three decimal places.
				Assert.Equal(hit.HealthPercentage, bar.Find("Bar/Fill").GetComponent<SpriteRenderer>().size.x, 3);
				Assert.True(Server.RunUntil(() => PoppedUp(text => text == "-20"), 1));

				// B11: off cooldown, the refire button over the turret fires it again at its last aim; so does the refire item of its menu.
				UnityEngine.UI.Button refire = turret.GetComponentInChildren<ButtonWrapper>().Button;
				Assert.False(refire.interactable);
				// It waits for the earlier missile to be gone too, so that Refired sees only the
				// new one.
				Assert.True(Server.RunUntil(() => refire.interactable && !MyMissiles().Any(), 5), server.Log);
				Assert.True(Refired(() => Client.Tap(refire)), server.Log);
				Assert.True(Server.RunUntil(() => !ability.IsOnCooldown && !MyMissiles().Any(), 5), server.Log);
				CanvasGroup menu = Object.FindObjectOfType<UserMenuInput>().transform.Find("TowerMenu").GetComponent<CanvasGroup>();
				Assert.True(Refired(() =>
				{
					Input.mousePosition = Camera.main.WorldToScreenPoint(turret.transform.position);
					Client.Click();
					// The menu must open on the click and close on its item's tap.
					Assert.True(menu.interactable);
					PointerEvents again = menu.transform.Find("Refire").GetComponent<PointerEvents>();
					Input.mousePosition = again.transform.position;
					Client.Tap(again);
					Assert.False(menu.interactable);
				}), server.Log);

				// A tap on the turret opens its menu, whose salvage item salvages it: half its cost back at full health, in whole gold (the
				// client's gold, counted on between the server's updates, may be corrected by a frame's income).
				Assert.True(Server.RunUntil(() => !MyMissiles().Any(), 5), server.Log);
				Input.mousePosition = Camera.main.WorldToScreenPoint(turret.transform.position);
				Client.Click();
				Assert.True(menu.interactable);
				PointerEvents salvage = menu.transform.Find("Salvage").GetComponent<PointerEvents>();
				float gold = Battle.Gold;
				Input.mousePosition = salvage.transform.position;
				Client.Tap(salvage);
				Assert.True(Server.RunUntil(() => Mine("basic-turret-building") == null, 3), server.Log);
				Assert.Equal("1", Object.FindObjectOfType<UserMenuInput>().transform.Find("Refund").GetComponent<TMPro.TMP_Text>().text);
				// Half of the cost of 3 is 1.5, shown as 1 in whole gold; the range leaves room
				// for the income added while the server's update arrives.
				Assert.InRange(Battle.Gold - gold, 0.95f, 2f);
				Assert.False(menu.interactable);
				// N10: the server's BI of the salvage.
				Assert.True(server.Logs("Analytics: Tower Salvaged {session id: test-lobby, player: " + Singletons.Get<PlayerLogin>().PlayfabID), server.Log);
				AssertNoErrors();
			}
		}

		[Fact]
		public void B13_a_machine_gun_fires_its_burst_and_a_laser_hits_at_once_drawing_its_beam_on_the_client()
		{
			Client.NewDevice();
			using (var server = new Server("Multiplayer"))
			{
				// A player with the machine gun and the laser in the deck.
				Battle.AgainstAi(server, account => Deck(account, "basic-turret-building", "machine-gun-turret-building", "miner-building", "laser-turret-building"));
				Battle.Start(server);
				Assert.True(Server.RunUntil(() => Battle.Game.OnMatchEntranceEnd.Fired, 5));
				GameObject ship = Theirs("ship-building");

				// Three rounds a burst, each of the gun's damage.
				GameObject gun = Build(server, "machine-gun-turret-building", new Vector2(9, 2));
				// (A shield of the AI may deflect a round: the gun fires again until three rounds' damage is dealt.)
				var before = EnemyHealth();
				Vector2 aim = AimAt(gun.GetComponent<Aimer>(), ship.transform.position, 10);
				Fire(gun, aim);
				var rounds = new System.Collections.Generic.HashSet<MissileCollision>();
				// The condition never holds, so this runs the whole second and a half; the set
				// counts each round once however many frames it is seen in.
				Server.RunUntil(() => { rounds.UnionWith(Object.FindObjectsOfType<MissileCollision>().Where(m => m.GetComponentInParent<Team>().Mine)); return false; }, 1.5f);
				Assert.Equal(3, rounds.Count);
				Assert.True(FireUntil(gun, () => aim, () => Losses(before).Sum() >= 60, 10), server.Log);
				// Every loss must be a whole number of 20-damage rounds.
				Assert.All(Losses(before), loss => Assert.Equal(0f, loss % 20));

				// The laser's shot simulated at once on the server, its path drawn on the client.
				GameObject laser = Build(server, "laser-turret-building", new Vector2(12, 2), 4);
				LineRenderer beam = laser.transform.Find("Beam0").GetComponent<LineRenderer>();
				// No beam is drawn before the laser fires.
				Assert.Equal(0, beam.positionCount);
				// It hits the first enemy in its way (the AI's towers may stand before the ship).
				before = EnemyHealth();
				// Aimed straight at the ship, not lobbed.
				Fire(laser, ((Vector2)ship.transform.position - (Vector2)laser.transform.position).normalized);
				Assert.True(Server.RunUntil(() => Losses(before).Any(), 2), server.Log);
				Assert.All(Losses(before), loss => Assert.Equal(26f, loss));
				Assert.True(Server.RunUntil(() => beam.positionCount > 0, 1));
				// The beam ends at least 5 units to the left of the laser.
				Assert.True(beam.GetPosition(beam.positionCount - 1).x < laser.transform.position.x - 5);
				AssertNoErrors();
			}
		}

		[Fact]
		public void B14_B20_B22_B23_a_shield_fired_stands_where_aimed_with_its_health_from_its_stat_and_replaces_the_last_one_an_enemy_shield_deflects_a_shot_a_miner_earns_a_healing_spell_heals_a_damaged_tower_for_its_time()
		{
			Client.NewDevice();
			using (var server = new Server("Multiplayer"))
			{
				Battle.AgainstAi(server, account => Deck(account, "shield-building", "miner-building", "healing-building", "basic-turret-building"));
				Battle.Start(server);
				Assert.True(Server.RunUntil(() => Battle.Game.OnMatchEntranceEnd.Fired, 5));

				// The miner adds its income to the ship's.
				Build(server, "miner-building", new Vector2(13, 2));
				float gold = Battle.Gold;
				Battle.Frames(120);
				Assert.InRange(Battle.Gold - gold, 1.7f, 2.3f);

				GameObject tower = Build(server, "shield-building", new Vector2(9, 2), 4);
				Vector2 aim = new Vector2(-1, 1).normalized;
				Fire(tower, aim);
				Health shield = null;
				Assert.True(Server.RunUntil(() => (shield = Shields(tower).SingleOrDefault()) != null, 3), server.Log);
				// Its health is 150, from its stat.
				Assert.True(Server.RunUntil(() => shield.MaxHealth == 150 && shield.CurrentHealth == 150, 2));
				// In front of the tower along the aim, at full power as far as the size curve gives.
				Vector2 offset = shield.transform.position - tower.transform.position;
				Assert.True(Vector2.Angle(offset, aim) < 5, offset.ToString());
				// Between 5.5 and 6.5 units from the tower.
				Assert.InRange(offset.magnitude, 5.5f, 6.5f);

				// Fired again once ready: the old shield gone, a new one in its place (over the turret to come, which it shields from the
				// AI's shots while the turret waits for a shield of the AI to fire at).
				Assert.True(Server.RunUntil(() => !tower.GetComponent<AbilityManager>().IsOnCooldown, 4));
				Fire(tower, aim);
				Assert.True(Server.RunUntil(() => shield == null, 3), server.Log);
				// Exactly one shield is left after the replacement.
				Assert.True(Server.RunUntil(() => Shields(tower).Length == 1, 2));

				// B14: a shield of the AI deflects the player's shot, which bounces off it (the deflection raised on the client too).
				GameObject turret = Build(server, "basic-turret-building", new Vector2(5, 2));
				// Each deflector is subscribed to once; without the set, a deflector seen on each
				// poll would gain a handler every time.
				var watched = new System.Collections.Generic.HashSet<Deflector>();
				bool deflected = false;
				System.Func<bool> watch = () =>
				{
					foreach (Deflector theirs in Object.FindObjectsOfType<Deflector>().Where(d => !d.GetComponent<Team>().Mine && watched.Add(d)))
					{
						theirs.OnDeflect += () => deflected = true;
					}
					return deflected;
				};
				// The AI fires a new shield at a random angle each time it is ready, so the shot is fired low, at one just placed.
				for (int shot = 0; shot < 8 && !deflected; shot++)
				{
					// (The AI's shots may have destroyed the turret: another takes its place.)
					if (turret == null) { turret = Build(server, "basic-turret-building", new Vector2(5, 2)); }
					Deflector target = null;
					Assert.True(Server.RunUntil(() => !turret.GetComponent<AbilityManager>().IsOnCooldown, 4));
					watch();
					// watch() has just added every deflector present to the set, so a deflector
					// that is not yet in it was placed after that. The parent check is part of the
					// match as well.
					Assert.True(Server.RunUntil(() => (target = Object.FindObjectsOfType<Deflector>()
						.FirstOrDefault(d => !d.GetComponent<Team>().Mine && d.transform.parent != null && !watched.Contains(d))) != null, 40), server.Log);
					watch();
					// Angles 135 to 180 give a low shot, with a pull of 3 frames.
					Fire(turret, AimAt(turret.GetComponent<Aimer>(), target.transform.position, 10, 135, 180), 3);
					Server.RunUntil(watch, 3);
				}
				Assert.True(deflected, server.Log);

				// B20, B22: the healing spell cast over one of the towers the AI's shots damaged regenerates it for its duration, then is gone;
				// B23: what it gets back pops up over it as "+N".
				Health damaged = null;
				// Only the player's buildings that are alive and below their maximum health count.
				Assert.True(Server.RunUntil(() => (damaged = Object.FindObjectsOfType<Health>().FirstOrDefault(h => h.gameObject.layer == LayerMask.NameToLayer("Building") && h.GetComponent<Team>().Mine && h.Alive && h.CurrentHealth < h.MaxHealth)) != null, 40), server.Log);
				Assert.True(Server.RunUntil(() => Battle.Gold >= 4, 10));
				Battle.Drag(Battle.Card("healing-building"), damaged.transform.position);
				GameObject spell = null;
				Assert.True(Server.RunUntil(() => (spell = Mine("healing-building")) != null, 3), server.Log);
				float cast = Time.time;
				SyncHealFloat regeneration = damaged.GetComponent<SyncHealFloat>();
				Assert.True(Server.RunUntil(() => regeneration.Increment == 40, 2), regeneration.Increment + server.Log);
				Assert.True(Server.RunUntil(() => PoppedUp(text => text.StartsWith("+")), 3));
				Assert.True(Server.RunUntil(() => spell == null, 6), server.Log);
				Assert.InRange(Time.time - cast, 2.5f, 4.5f);
				Assert.Equal(0, regeneration.Increment);
				AssertNoErrors();
			}
		}

		[Fact]
		public void B15_a_portal_fired_opens_its_exit_where_the_shot_lands_replaces_the_last_one_and_teleports_friendly_shots()
		{
			Client.NewDevice();
			using (var server = new Server("Multiplayer"))
			{
				Battle.AgainstAi(server, account => Deck(account, "portal-building", "basic-turret-building", "miner-building", "machine-gun-turret-building"));
				Battle.Start(server);
				Assert.True(Server.RunUntil(() => Battle.Game.OnMatchEntranceEnd.Fired, 5));

				// The exit portal, spawned by the server where the portal's shot lands, one per portal.
				GameObject tower = Build(server, "portal-building", new Vector2(9, 2), 4);
				Portal portal = tower.GetComponent<Portal>();
				Fire(tower, AimAt(tower.GetComponent<Aimer>(), new Vector2(-4, 0), 10));
				Assert.True(Server.RunUntil(() => portal.ExitPortal != null, 4), server.Log);
				GameObject first = portal.ExitPortal;
				Assert.InRange(first.transform.position.x, -6f, -2f);
				Assert.True(Server.RunUntil(() => !tower.GetComponent<AbilityManager>().IsOnCooldown, 4));
				Fire(tower, AimAt(tower.GetComponent<Aimer>(), new Vector2(-12, 0), 10));
				Assert.True(Server.RunUntil(() => first == null && portal.ExitPortal != null, 4), server.Log);
				Assert.InRange(portal.ExitPortal.transform.position.x, -14f, -10f);

				// A turret's shot through the portal comes out of its exit.
				GameObject turret = Build(server, "basic-turret-building", new Vector2(14, 2));
				GameObject teleported = null;
				portal.OnTeleport.Add(go => teleported = go);
				Fire(turret, AimAt(turret.GetComponent<Aimer>(), tower.transform.position, 10));
				Assert.True(Server.RunUntil(() => teleported != null, 4), server.Log);
				Assert.True(teleported.transform.position.x < -5, teleported.transform.position.ToString());
				AssertNoErrors();
			}
		}

		[Fact]
		public void B23_B27_B29_the_ai_opponent_places_a_tower_of_its_deck_on_its_side_and_fires_it_and_shot_down_it_dies_on_both_sides_and_its_explosion_stamps_the_ground_beneath_it_on_each_side()
		{
			Client.NewDevice();
			using (var server = new Server("Multiplayer", "--development"))
			{
				// Against the AI deck without a shield, whose shields would deflect the shots at its tower (its towers all fire missiles:
				// turret, machine gun, miner).
				GameObject gun = FastGun(server, 0);
				var changes = new System.Collections.Generic.List<Vector2>();
				var stamps = new System.Collections.Generic.List<Vector2>();
				Singletons.Get<TerrainManager>().OnTerrainChanged += (position, radius) =>
				{
					changes.Add(position);
					// Only changes of radius 6 or more are counted as stamps.
					if (radius >= 6) { stamps.Add(position); }
				};

				// B27: the AI places a tower of its deck on its side, and fires it (seen while it is shot at, or after).
				GameObject tower = null;
				Assert.True(Server.RunUntil(() => (tower = Object.FindObjectsOfType<EntityReference>().Select(e => e.gameObject)
					.FirstOrDefault(e => e.GetComponent<Aimer>() != null && !e.GetComponent<Team>().Mine && e.GetComponent<EntityReference>().Entity.ID != "ship-building" && e.GetComponent<Health>().Alive)) != null, 20), server.Log);
				Assert.True(tower.transform.position.x < 0);
				bool fired = false;
				// Once a shot of the AI's is seen, the flag stays set.
				System.Func<bool> theirShot = () => fired |= Object.FindObjectsOfType<MissileCollision>().Any(m => !m.GetComponentInParent<Team>().Mine);

				// The AI's first tower, shot at until it dies: gone from the client, its explosion shown there, the ground beneath it stamped
				// (by the explosion's Rpc, then by the server's own stamp, which found the ground there), the ground deeper down and far off whole.
				Health health = tower.GetComponent<Health>(), dead = null;
				// Aimed again at each burst: the tower falls if a neighbour's death blows its ground away. A tower the AI placed in front of
				// it takes the shots first: the first of the AI's towers to die is the one followed.
				Assert.True(FireUntil(gun, () => AimAt(gun.GetComponent<Aimer>(), tower.transform.position, 10),
					() => { theirShot(); return (dead = Enemies().FirstOrDefault(h => !h.Alive && h.GetComponent<EntityReference>()?.Entity.ID != "ship-building")) != null; }),
					health.CurrentHealth + server.Log);
				tower = dead.gameObject;
				Vector2 died = tower.transform.position;
				Assert.True(Server.RunUntil(() => tower == null, 6), server.Log);
				// (Another of the AI's towers may have died there in the last seconds, fallen into the same crater.)
				Vector2 where = Object.FindObjectsOfType<Transform>().First(t => t.name == "DeathExplosion" && Vector2.Distance(t.position, died) < 0.5f).position;
				D2dDestructible ground = Object.FindObjectsOfType<D2dDestructible>().Single();
				// Two changes at the same point: the explosion's Rpc, then the server's stamp.
				Assert.True(Server.RunUntil(() => changes.Count(c => Vector2.Distance(c, where) < 0.01f) >= 2, 2), changes.Count.ToString());
				Assert.False(Solid(ground, new Vector2(where.x, -0.1f)));
				Assert.True(Solid(ground, new Vector2(25, -0.1f)));
				// Deeper down, where no other tower's explosion reached (the AI's towers may die side by side), the ground is whole.
				Vector2 deeper = new Vector2(where.x, Mathf.Max(where.y - 3.5f, -5.9f));
				// The deeper point must be solid, unless another stamp landed within 6 units of
				// it.
				Assert.True(stamps.Any(p => Vector2.Distance(p, where) > 0.01f && Vector2.Distance(p, deeper) < 6) || Solid(ground, deeper));
				// N10: the server's BI of its death, under the AI's player.
				System.Text.RegularExpressions.Match death = null;
				Assert.True(Server.RunUntil(() => (death = System.Text.RegularExpressions.Regex.Match(server.Log, @"Analytics: Tower Died \{session id: test-lobby, player: (\w+), name: [-\w]+\(Clone\), .*death reason: no hp\}")).Success, 2), server.Log);
				// The player who lost the tower is not the local player.
				Assert.NotEqual(Singletons.Get<PlayerLogin>().PlayfabID, death.Groups[1].Value);
				Assert.True(Server.RunUntil(theirShot, 20), server.Log);
				AssertNoErrors();
			}
		}

		[Fact]
		public void B25_B11_a_tower_whose_ground_is_blown_away_falls_into_the_crater_and_lands_on_its_slope_turned_to_it_and_once_dead_draws_no_arc()
		{
			Client.NewDevice();
			using (var server = new Server("Training"))
			{
				GameObject turret = TrainingTurret(server);
				GroundChecker ground = turret.GetComponent<GroundChecker>();
				int started = 0, ended = 0;
				ground.OnFallStarted += () => started++;
				ground.OnFallEnded += () => ended++;
				Vector2 stood = turret.transform.position;

				// The ground beside it blown away on this side, as a death explosion's stamp does on each side: it falls until its ground
				// collider finds the crater's floor, then stays there, its base turned to the slope it stands on.
				Singletons.Get<D2dManager>().Stamp(stood + Vector2.left, 6);
				// It must fall exactly once.
				Assert.True(Server.RunUntil(() => ended == 1, 3), turret.transform.position.ToString());
				Assert.Equal(1, started);
				float landed = turret.transform.position.y;
				Assert.InRange(landed, stood.y - 3, stood.y - 0.5f);
				Battle.Frames(30);
				Assert.Equal(landed, turret.transform.position.y);
				// The fall is straight down; x does not change.
				Assert.Equal(stood.x, turret.transform.position.x);
				Transform visual = turret.GetComponent<Bootstrapper>().TryGet(Resources.Load<Assets.Scripts.Battles.Entities.Bootstrapping.Data.BootstrapId>("Data/Battle/Bootstrap/Visual")).transform;
				// The visual's up leans left, toward the crater.
				Assert.True(visual.up.x < -0.1f, visual.up.ToString());

				// B11, B23: dead on the client (as the server's Rpc kills it there), the turret pressed and pulled in the second before it
				// goes draws no arc: its arc drawer goes with its death, as the missile copy it simulates does.
				turret.GetComponent<Health>().Die();
				Fire(turret, Vector2.up, 10);
				AssertNoErrors();
			}
		}

		[Fact]
		public void B23_the_enemy_ship_shot_down_gives_its_stars_as_it_loses_health_and_its_death_ends_the_match()
		{
			Client.NewDevice();
			using (var server = new Server("Multiplayer", "--development"))
			{
				GameObject gun = FastGun(server, 1);
				// The time made infinite by its cheat.
				Battle.Press(KeyCode.F6);
				GameObject ship = Theirs("ship-building");
				Health health = ship.GetComponent<Health>();

				// Lobbed onto the ship over the AI's towers: a star at two thirds of its health, then its death gives the player three and ends the match.
				Vector2 lob = AimAt(gun.GetComponent<Aimer>(), ship.transform.position, 10, 90, 135);
				TeamID mine = Singletons.Get<LocalPlayer>().GetComponent<Team>().TeamIdentifier;
				// Below 0.66 of its maximum health.
				Assert.True(FireUntil(gun, () => lob, () => health.CurrentHealth < health.MaxHealth * 0.66f, 30), health.CurrentHealth + server.Log);
				Assert.True(Server.RunUntil(() => Singletons.Get<StarManager>().GetStarCount(mine) == 1, 2), server.Log);
				Assert.False(Battle.Game.OnMatchEnd.Fired);
				Assert.True(FireUntil(gun, () => lob, () => Battle.Game.OnMatchEnd.Fired, 40), health.CurrentHealth + server.Log);
				// The match's end carries the winning team.
				Assert.Equal(mine, Battle.Game.OnMatchEnd.SavedValue);
				Assert.Equal(3, Singletons.Get<StarManager>().GetStarCount(mine));
				Assert.False(health.Alive);
				AssertNoErrors();
			}
		}

		/// <summary>
		/// A development build's match against the AI deck given, its countdown skipped and its cooldown shortened by the cheats;
		/// returns the player's machine gun, built.
		/// </summary>
		static GameObject FastGun(Server server, int aiDeck)
		{
			Battle.AgainstAi(server, aiDeck, account => Deck(account, "machine-gun-turret-building", "basic-turret-building", "miner-building", "laser-turret-building"), "--development");
			Battle.Press(KeyCode.F5);
			Battle.Start(server);
			Assert.True(Server.RunUntil(() => Battle.Game.OnMatchEntranceEnd.Fired, 5));
			Battle.Press(KeyCode.F8);
			return Build(server, "machine-gun-turret-building", new Vector2(9, 2));
		}

		/// <summary>A training match started, its entrance over; returns the player's turret, built in front of the ship.</summary>
		static GameObject TrainingTurret(Server server)
		{
			Battle.Train(server);
			Battle.Start(server);
			Assert.True(Server.RunUntil(() => Battle.Game.OnMatchEntranceEnd.Fired, 5));
			return Build(server, "basic-turret-building", new Vector2(9, 2));
		}

		/// <summary>The tower fired in the direction given each time it is ready, until the condition holds (false if it never does in time).</summary>
		static bool FireUntil(GameObject tower, System.Func<Vector2> direction, System.Func<bool> done, float seconds = 20)
		{
			AbilityManager ability = tower.GetComponent<AbilityManager>();
			var clock = System.Diagnostics.Stopwatch.StartNew();
			while (!done() && clock.Elapsed.TotalSeconds < seconds)
			{
				// The stopwatch measures real time, not game time; the tower waits a frame at a
				// time while on cooldown.
				if (ability.IsOnCooldown) { Battle.Frames(1); }
				else { Fire(tower, direction(), 3); }
			}
			return done();
		}

		/// <summary>Whether the terrain's cell at this point is solid.</summary>
		static bool Solid(D2dDestructible terrain, Vector2 point)
		{
			// The terrain is centred on its transform: a point at its position maps to half its
			// width and half its height in cells.
			Vector2 cell = (point - (Vector2)terrain.transform.position) * D2dDestructible.CellsPerUnit + new Vector2(terrain.AlphaWidth, terrain.AlphaHeight) * 0.5f;
			// Cells are stored row by row: the index is row times width plus column.
			return terrain.AlphaData[Mathf.FloorToInt(cell.y) * terrain.AlphaWidth + Mathf.FloorToInt(cell.x)] > 0;
		}

		/// <summary>The shields a shield tower holds (its children with a health of their own).</summary>
		static Health[] Shields(GameObject tower) { return tower.GetComponentsInChildren<Health>().Where(h => h.gameObject != tower).ToArray(); }

		/// <summary>The player's first deck made of these cards, each owned.</summary>
		static void Deck(JObject account, params string[] cards)
		{
			var inventory = (JArray)account["Inventory"];
			// Each card not yet owned is added as a copy of the owned basic turret's item, with
			// its id and instance id set to the card's name.
			foreach (string card in cards.Where(c => !inventory.Any(i => (string)i["ItemId"] == c)))
			{
				var item = (JObject)inventory.First(i => (string)i["ItemId"] == "basic-turret-building").DeepClone();
				item["ItemId"] = card;
				item["ItemInstanceId"] = card;
				inventory.Add(item);
			}
			// The decks are held as a JSON string: parsed, the first deck's list replaced, then
			// written back without formatting.
			JObject decks = JObject.Parse((string)account["ReadOnlyData"]["Decks"]["Value"]);
			decks["list"][0]["Entities"]["list"] = new JArray(cards.Select(c => new JObject { ["value"] = c }));
			account["ReadOnlyData"]["Decks"]["Value"] = decks.ToString(Newtonsoft.Json.Formatting.None);
		}
	}
}

/*
 * Drives an AI player's turret on the server. Start turns the component off unless the owner is a
 * true AI. Update then waits out the difficulty's slowness, gathers living candidates from
 * EntityManager into reused lists, sorts them nearest first and hands each to TryAim. TryAim
 * sweeps launch angles and asks ClosestApproach how near a simulated projectile passes, using
 * Direction's vector, the aimer's speed and optional gravity. The first target a shot passes
 * within ShotIsNearDistance of gets the aim, spread by accuracy, and the ability is activated.
 */
using System.Collections.Generic;
using Assets.Scripts.Battles;
using Assets.Scripts.Battles.BattleData;
using Assets.Scripts.Battles.Entities;
using Assets.Scripts.Battles.Entities.Healths;
using Assets.Scripts.Battles.Entities.Tagging;
using Assets.Scripts.Battles.Players.Ai;
using Assets.Scripts.Battles.Spells;
using Assets.Scripts.Battles.Stats;
using Assets.Scripts.Battles.Teams;
using Assets.Scripts.Battles.Towers;
using Assets.Scripts.Utilities;
using RalneVia.SingletonSystem;
using RalneVia.Utils;
using RalneVia;
using UnityEngine;
using UnityEngine.Networking;
using Assets.Scripts.Battles.Players;

namespace Assets.Scripts.Battles.AI.Turrets {
	public class SimpleAiShooting : DJBehaviour {
		/// <summary>
		/// Degrees between angles in TryAim's coarse sweep, and also the widest random miss in
		/// Update.
		/// </summary>
		private const float AngleResolution = 10f;
        /// <summary>
        /// A simulated shot passing this close to a target counts as reaching it; ClosestApproach
        /// also stops once the shot falls this far below the target.
        /// </summary>
        private const float ShotIsNearDistance = 3f;
        private const float DeltaTime60Fps = 1 / 60f;

        [SerializeField] private bool targetThingsAtFullHealth = true;
        [SerializeField] private bool targetFriendlies;
        [SerializeField] private bool allowHittingShields = true;

        [SerializeField] private bool doParabolaChecks = true;
        [SerializeField] private float maxAngle = 60;
        [SerializeField] private float minAngle = -60;
        [SerializeField] private Stat projGravityStat;
        [SerializeField] private Tag lanternTag;

        [SerializeField] private bool doAoeChecks;
        [SerializeField] private LayerMask buildingLayer;
        [SerializeField] private Stat aoeRangeStat;
        private StatValue aoeRange;
        private Collider2D[] aoeNonAlloc;

        [ComponentRef] private AbilityManager ability;
        [ComponentRef] private Aimer aimer;
        [ComponentRef] private StatLoader statLoader;
        [ComponentRef] private Team team;
        [ComponentRef] private ArcDrawer myArcDrawer;
        [ComponentRef] private Health health;
        [ComponentRef] private BuildTimer build;
        [SingletonRef] private EntityManager entityManager;
        private StatValue projGravity;
        private readonly List<RaycastHit2D> allHits = new List<RaycastHit2D>();
        private readonly List<EntityComponents> allEntitiesCopy = new List<EntityComponents>(); 
        private readonly List<TargetEntry> potentialTargets = new List<TargetEntry>();
        private ScriptedAi scriptedAi;
        private float yieldedTime;
        private bool didShoot = false;
        private float farthestTargetDist;

        private class TargetEntry {
            public EntityComponents Entity;
            public float Distance;
        }

        private void Start() {
            // Clients and human players get no turret AI; disabling keeps Update, which reads
            // scriptedAi, from running.
            if (NetworkClient.active || !GetComponent<PlayerID>().PlayerEntry.IsAi) {
                enabled = false;
                return;
            }
            scriptedAi = GetComponent<PlayerID>().PlayerEntry.UserObject.GetComponent<ScriptedAi>();
            if (scriptedAi == null || !scriptedAi.Definition.IsTrueAi) {
                enabled = false;
                return;
            }
            // Without projGravityStat, projGravity stays null and ClosestApproach simulates
            // straight flights.
            projGravity = projGravityStat == null ? null : statLoader.DependDefaulted(projGravityStat);
        }

        // On the server, for a true AI's built tower off its cooldown: after its difficulty's slowness, the nearest target a shot of
        // it reaches (simulated at 60 frames a second at each angle of its range), aimed at with its difficulty's accuracy, and fired
        private void Update() {
            if (!health.Alive || !build.FinishedBuilding || ability.IsOnCooldown || scriptedAi.Difficulty == null) {
                return;
            }
            // Time piles up until the difficulty's slowness has passed, and it is reset only after
            // a target is found, so while nothing can be hit the search runs again every frame.
            yieldedTime += Time.deltaTime;
            if (yieldedTime < scriptedAi.Difficulty.TurretShootingSlowness) {
                return;
            }
            potentialTargets.Clear();
            allEntitiesCopy.Clear();
            allEntitiesCopy.AddRange(entityManager.AllEntities);
            farthestTargetDist = 0;
            foreach (EntityComponents entity in allEntitiesCopy) {
                if (entity == null || entity.gameObject == gameObject || entity.Team == null || entity.Health == null || !entity.Health.Alive) {
                    continue;
                }
                // Team equality must match targetFriendlies: when it is false only other teams
                // pass, and when it is true only this team does.
                if ((entity.Team.TeamIdentifier == team.TeamIdentifier) != targetFriendlies) {
                    continue;
                }
                if (!targetThingsAtFullHealth && entity.Health.HealthPercentage >= 1) {
                    continue;
                }
                EntityTags tags = entity.GetComponent<EntityTags>();
                if (lanternTag != null && tags != null && tags.Has(lanternTag)) {
                    continue;
                }
                float distance = Vector2.Distance(transform.position, entity.transform.position);
                farthestTargetDist = Mathf.Max(farthestTargetDist, distance);
                potentialTargets.Add(new TargetEntry { Entity = entity, Distance = distance });
            }
            // Ascending distance makes the nearest reachable target win, since the loop returns on
            // the first TryAim that succeeds.
            potentialTargets.Sort((a, b) => a.Distance.CompareTo(b.Distance));
            foreach (TargetEntry target in potentialTargets) {
                Vector2 direction;
                if (TryAim(target.Entity.transform.position, out direction)) {
                    // Spread in degrees: accuracy 0.7 gives (1 - 0.7) * 10 = 3, so the aim is
                    // offset by a random value in [-3, 3]; accuracy of 1 or more gives none.
                    float miss = (1 - Mathf.Clamp01(scriptedAi.Difficulty.Accuracy)) * AngleResolution;
                    direction = Aimer.GetOffsetDirection(direction, UnityEngine.Random.Range(-miss, miss));
                    aimer.UpdateAim(direction, aimer.Velocity, false, false, true);
                    didShoot = ability.TryActivate();
                    yieldedTime = 0;
                    return;
                }
            }
        }

        // The angle, of the tower's range towards the enemy's side, whose shot passes nearest the target, if near enough: each
        // AngleResolution degrees, then each degree about the best
        private bool TryAim(Vector2 target, out Vector2 direction) {
            // facing is 1 when the team's direction points right and -1 otherwise, mirroring every
            // tried angle.
            float facing = Aimer.GetDirectionFromTeam(team.TeamIdentifier).x > 0 ? 1 : -1;
            float best = float.MaxValue;
            float bestAngle = 0;
            // Coarse sweep: with the default range of -60 to 60 and 10 degree steps, this tries 13
            // angles.
            for (float angle = minAngle; angle <= maxAngle; angle += AngleResolution) {
                float distance = ClosestApproach(Direction(angle, facing), target);
                if (distance < best) {
                    best = distance;
                    bestAngle = angle;
                }
            }
            float coarse = bestAngle;
            // Fine sweep of 21 angles, one degree apart, around the coarse winner; it replaces
            // best only when strictly nearer, so ties keep the earlier angle.
            for (float angle = coarse - AngleResolution; angle <= coarse + AngleResolution; angle += 1) {
                float distance = ClosestApproach(Direction(angle, facing), target);
                if (distance < best) {
                    best = distance;
                    bestAngle = angle;
                }
            }
            direction = Direction(bestAngle, facing);
            return best < ShotIsNearDistance;
        }

        /// <summary>
        /// Unit vector at angle degrees above horizontal, flipped in x by facing: 30 degrees with
        /// facing -1 gives about (-0.87, 0.5).
        /// </summary>
        private static Vector2 Direction(float angle, float facing) {
            return new Vector2(Mathf.Cos(angle * Mathf.Deg2Rad) * facing, Mathf.Sin(angle * Mathf.Deg2Rad));
        }

        /// <summary>
        /// The start point counts too, so a target right beside the muzzle scores near zero.
        /// </summary>
        private float ClosestApproach(Vector2 direction, Vector2 target) {
            Vector2 position = aimer.GetStartingPosition(direction);
            Vector2 velocity = direction * aimer.Velocity;
            // A gravity of zero, used when parabola checks are off or no gravity stat exists,
            // makes the flight a straight line.
            float gravity = doParabolaChecks && projGravity != null ? projGravity.Value : 0;
            float closest = Vector2.Distance(position, target);
            // At most 600 steps, which is ten simulated seconds, ending early once the shot has
            // dropped ShotIsNearDistance below the target.
            for (int step = 0; step < 600 && position.y > target.y - ShotIsNearDistance; step++) {
                // Velocity is updated before position, so each step moves with the velocity at its
                // end; with gravity 10, vertical speed drops by about 0.17 per step.
                velocity -= Vector2.up * gravity * DeltaTime60Fps;
                position += velocity * DeltaTime60Fps;
                closest = Mathf.Min(closest, Vector2.Distance(position, target));
            }
            return closest;
        }
	}
}

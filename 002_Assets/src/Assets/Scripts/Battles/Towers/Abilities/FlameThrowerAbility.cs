/*
 * Runs a flamethrower tower's attack. On the server, activation waits one second, casts three
 * parallel lines across the flame's area, stops each line at the first world-layer hit, keeps only
 * objects on another team, and applies damage that falls off with distance. On clients, activation
 * plays the flame animation and turns it off after a delay. Update keeps the flame and the range
 * preview aimed along the Aimer once the stats callback in Start has run. On destruction, the
 * flame visual is detached so it can fade out after this component is gone.
 */
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Battles.BattleData;
using Assets.Scripts.Battles.Entities.Healths;
using Assets.Scripts.Battles.Stats;
using Assets.Scripts.Battles.Teams;
using Assets.Scripts.Utilities;
using Assets.Scripts.Utilities.Extensions;
using RalneVia;
using UnityEngine;
using UnityEngine.Networking;

namespace Assets.Scripts.Battles.Towers.Abilities
{
    public partial class FlameThrowerAbility : DJNetworkBehaviour
    {
        [SerializeField] private LayerMask collisionMask;
        [SerializeField] private int worldLayer;
        [SerializeField] private float rotationOffset = 45f;
        /// <summary>
        /// Seconds the client shows the flame before triggering "flameOff".
        /// </summary>
        [SerializeField] private float timeToShowFlame = 3f;

        [ComponentRef] private Aimer aimer;
        [ComponentRef] private SpawnAbility spawnAbility;
        [ComponentRef] private StatLoader statLoader;
        [ComponentRef] private Team team;

        [SerializeField] private AnimationCurve damageCurve;

        private Animator flameAnimator;
        /// <summary>
        /// Set by the StatLoader callback in Start; Update does nothing until it is true, because
        /// Aim reads range.Value.
        /// </summary>
        private bool statsLoaded = false;

        [SerializeField] private Stat rangeStat;
        private StatValue range;

        [SerializeField] private Stat damageStat;
        private StatValue damage;
        /// <summary>
        /// A third of the damage stat, set in Start; CalculateDamage never returns less than this.
        /// </summary>
        private float minDamage;

        private const int CollisionSize = 30;

        /// <summary>
        /// Shared hit buffer for all three linecasts, so each line reports at most 30 hits.
        /// </summary>
        private RaycastHit2D[] results = new RaycastHit2D[CollisionSize];

        [SerializeField] private bool showDebugDraw = true;

        [SerializeField] private GameObject flameObjectClone;
        [SerializeField] private GameObject previewRangeClone;
        private GameObject flameObject;
        private GameObject flameVisual;
        private GameObject previewRange;

        private List<GameObject> targetables;
        private List<GameObject> refinedCollisions;

        /// <summary>
        /// Corners and midline ends of the flame area, filled by CalculateRayPoints and also drawn
        /// by OnDrawGizmos.
        /// </summary>
        private Vector3 topLeft, topRight, middleLeft, middleRight, bottomLeft, bottomRight;

        public FlameThrowerAbility()
        {
            refinedCollisions = new List<GameObject>();
            targetables = new List<GameObject>();
        }
        
        public void OnAbilityActivate()
        {
            // Damage is computed only on the server; a client only plays the visual.
            if (NetworkServer.active)
            {
                StartCoroutine(StartCollisionChecking());
            }
            else if (NetworkClient.active)
            {
                StartCoroutine(TurnFlameOff());
                flameAnimator.SetTrigger("flameOn");
            }
            
        }

        IEnumerator StartCollisionChecking()
        {
            // The one-second wait delays the hit test after activation.
            yield return new WaitForSeconds(1);
            CalculateCollisions();
            // Order matters: the land filter fills targetables, the team filter copies from it
            // into refinedCollisions, and ApplyDamage reads only refinedCollisions.
            FilterCollisionOnTeam();
            ApplyDamage();
        }

        private void CalculateCollisions()
        {
            // Both lists are cleared so hits from an earlier activation are not damaged again.
            targetables.Clear();
            refinedCollisions.Clear();
            CalculateRayPoints();
            int count = 0;
            count = Physics2D.LinecastNonAlloc(topLeft, topRight, results);
            FilterOnLandIntersection(count, results);

            count = Physics2D.LinecastNonAlloc(middleLeft, middleRight, results);
            FilterOnLandIntersection(count, results);

            count = Physics2D.LinecastNonAlloc(bottomLeft, bottomRight, results);
            FilterOnLandIntersection(count, results);
            
        }

        /// <summary>
        /// Adds each hit object to targetables until the line meets a world-layer collider.
        /// Linecast hits come back ordered by distance, so anything behind terrain is left out.
        /// Duplicates are skipped, so an object crossed by several of the three lines is counted
        /// once.
        /// </summary>
        void FilterOnLandIntersection(int collidedCount, RaycastHit2D[] raycastHits)
        {
            for (int i = 0; i < collidedCount; i++)
            {
                GameObject go = raycastHits[i].collider.gameObject;
                int layer = go.layer;
                
                if (layer == worldLayer)
                {
                    break;
                }

                if (!targetables.Contains(go))
                {
                    targetables.Add(go);
                }
            }
        }

        private void ApplyDamage()
        {
            foreach (GameObject go in refinedCollisions)
            {
                if (go == null)
                {
                    continue;
                }
                
                // health is read from a HealthProxy on the hit object, and damage goes to its
                // Origin.
                var health = go.GetComponent<HealthProxy>();
                float damage = CalculateDamage(go);

                health.Origin.TakeDamage(damage, health.transform.position - health.transform.position);
            }
        }
        
        /// <summary>
        /// Returns full damage inside half the range. Beyond that, damage is scaled by damageCurve
        /// at one minus distance/range, then raised to minDamage. Example: range 10 and damage 30
        /// give minDamage 10. At distance 4, which is under 5, the result is 30. At distance 8 the
        /// lerp is 0.8, so the curve is read at 0.2; if the curve gives 0.25, the result is 7.5,
        /// which is raised to 10.
        /// </summary>
        float CalculateDamage(GameObject obj)
        {
            float dmg = 0f;
            float distance = Vector2.Distance(flameObject.transform.position, obj.transform.position);
            if (distance < range.Value / 2)
            {
                //You're in range so no falloff
                dmg = damage.Value;
            }
            else
            {
                //Otherwise get bent
                float lerp = distance / range.Value;
                // The clamp keeps distances past the full range at the curve's 0 end.
                lerp = Mathf.Clamp(lerp, 0, 1f);
                float curveLerp = damageCurve.Evaluate(1 - lerp);
                dmg = damage.Value * curveLerp;
            }

            if (dmg < minDamage)
            {
                dmg = minDamage;
            }

            return dmg;
        }

        void PrintAfterLandFiltering()
        {
            foreach (GameObject go in targetables)
            {
                Debug.Log(go.name);
            }
        }
        
        void PrintAfterTeamFiltering()
        {
            foreach (GameObject go in refinedCollisions)
            {
                Debug.Log(go.name);
            }
        }

        /// <summary>
        /// Objects with no Team component are skipped, as are objects whose TeamIdentifier matches
        /// this tower's.
        /// </summary>
        void FilterCollisionOnTeam()
        {
            foreach (GameObject go in targetables)
            {
                Team team = go.GetComponent<Team>();

                if (team == null)
                {
                    continue;
                }

                if (team.TeamIdentifier == this.team.TeamIdentifier)
                {
                    continue;
                }

                refinedCollisions.Add(go);
            }
        }
        
        /// <summary>
        /// Builds three lines along the flame's right axis, each as long as its world x scale, at
        /// +half, 0 and -half of its world y scale along its up axis. Example: with a lossy scale
        /// of (6, 2), the lines run 6 units long at offsets +1, 0 and -1.
        /// </summary>
        void CalculateRayPoints()
        {
            float yOffset = flameObject.transform.lossyScale.y / 2;
            
            middleLeft = flameObject.transform.position;
            middleRight = flameObject.transform.position + flameObject.transform.right * flameObject.transform.lossyScale.x;

            topLeft = flameObject.transform.position + flameObject.transform.up * yOffset;
            topRight = flameObject.transform.position + flameObject.transform.up * yOffset + flameObject.transform.right * flameObject.transform.lossyScale.x;
            
            bottomLeft = flameObject.transform.position - flameObject.transform.up * yOffset;
            bottomRight = flameObject.transform.position - flameObject.transform.up * yOffset + flameObject.transform.right * flameObject.transform.lossyScale.x;

        }

        private void OnDrawGizmos()
        {
            if (showDebugDraw)
            {
                Gizmos.color = Color.white;
                Gizmos.DrawSphere(topLeft, .1f);
                Gizmos.DrawSphere(topRight, .1f);
                Gizmos.DrawSphere(middleLeft, .1f);
                Gizmos.DrawSphere(middleRight, .1f);
                Gizmos.DrawSphere(bottomLeft, .1f);
                Gizmos.DrawSphere(bottomRight, .1f);
            }
            
        }

        /// <summary>
        /// Places an area object at the aimer, rotates it toward the aim direction plus
        /// rotationOffset, and stretches its local x scale to the range stat. Aim therefore needs
        /// the stats to be loaded.
        /// </summary>
        void Aim(GameObject areaRepresentation)
        {
            areaRepresentation.transform.position = (Vector2) aimer.Position;
            areaRepresentation.transform.rotation = MathExtensions.GetRotationTo(aimer.Position, aimer.Position + aimer.Direction, rotationOffset);
            areaRepresentation.transform.localScale = new Vector3(1 * range.Value, 1, 1);
        }

        private void Update()
        {
            if (!statsLoaded)
            {
                return;
            }

            if (flameObject != null && flameObject.activeInHierarchy)
            {
                Aim(flameObject);
                
            }

            if (previewRange != null && previewRange.activeInHierarchy)
            {
                Aim(previewRange);
            }
        }

        private void Start()
        {
            // The callback fills range and damage once both stats are available, which may happen
            // after Start returns.
            statLoader.MultiDepend(() =>
            {
                range = statLoader.Get(rangeStat);
                damage = statLoader.Get(damageStat);
                minDamage = damage.Value / 3f;
                statsLoaded = true;
            }, rangeStat, damageStat);

            flameObject = Instantiate(flameObjectClone, transform, false);
            // The FlameVisual child is kept so OnDestroy can detach it from the tower.
            flameVisual = flameObject.GetComponentInChildren<FlameVisual>().gameObject;

            if (NetworkClient.active)
            {
                // The animator and range preview exist only on clients, so the client-only paths
                // that use flameAnimator depend on this block.
                flameAnimator = flameObject.GetComponentInChildren<Animator>();
                previewRange = Instantiate(previewRangeClone, transform, false);
                previewRange.gameObject.SetActive(false);
                
                if (team.Mine)
                {
                    //If this team belongs to the local player, show preview arc
                    aimer.OnShowArc += show => { previewRange.gameObject.SetActive(show); };
                }
            }
        }

        private void OnDestroy()
        {
            if (App.Closing)
            {
                //No need to do anything as the application is being closed
                return;
            }
            //Flame visual needs to outlive this so it can dissipate
            flameVisual.transform.parent = null;
            //Then destroy after the flame has given time to dissipate
            if (NetworkClient.active)
            {
                flameAnimator.SetTrigger("flameOff");
            }

            // Stopping coroutines cancels any pending damage pass or delayed flameOff.
            StopAllCoroutines();
            // The detached visual is destroyed three seconds later.
            Destroy(flameVisual, 3);
        }

        private IEnumerator TurnFlameOff()
        {
            // Runs only on clients, where flameAnimator was assigned in Start.
            Assert(NetworkClient.active);
            yield return new WaitForSeconds(timeToShowFlame);
            flameAnimator.SetTrigger("flameOff");
        }
    }
}

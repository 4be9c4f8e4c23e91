/*
 * Runs a point-defence tower that fires homing missiles. While running, the server scans each
 * frame for the nearest enemy collider inside the range circle and within half the angle stat of
 * the direction captured at activation, skipping any object already targeted. For each pick it
 * spawns a missile aimed at that object and tells clients to update the skin and animation, and it
 * stops once the rounds stat is reached. EndActivate marks a reload, and the next activation plays
 * it through RpcTriggerReload. Update and AimCone read stats, so both wait for the loader callback
 * in Start.
 */
using System.Linq;
using Assets.External.Spine.DJExtensions;
using Assets.Scripts.Battles.BattleData;
using Assets.Scripts.Battles.Entities.Visual;
using Assets.Scripts.Battles.Stats;
using Assets.Scripts.Battles.Teams;
using Assets.Scripts.Battles.Towers.Missiles;
using Assets.Scripts.Spine;
using Assets.Scripts.Utilities.Extensions;
using RalneVia;
using RalneVia.Utils;
using Spine.Unity;
using UnityEngine;
using UnityEngine.Networking;
using Random = UnityEngine.Random;

namespace Assets.Scripts.Battles.Towers.Abilities
{
    public partial class PointDefense : DJNetworkBehaviour
    {
        /// <summary>
        /// Indices into skinStates for how many missiles the skeleton shows.
        /// </summary>
        private enum missileSkins
        {
            ZeorMissile = 0,
            OneMissile = 1,
            TwoMissile = 2
        };

        [SerializeField] private LayerMask mask;

        [SerializeField] private Stat rangeStat;
        [SerializeField] private Stat angleStat;
        [SerializeField] private Stat roundsStat;
        [SerializeField] private Color previewConeColor;

        [ComponentRef] private SpawnAbility spawn;
        [ComponentRef] private Aimer aimer;
        [ComponentRef] private StatLoader loader;
        [ComponentRef] private TeamProxy team;

        [ComponentRef] private SpineController spineController;

        private const int NonAllocSize = 5;

        /// <summary>
        /// Overlap buffer, so the scan considers at most five colliders per frame.
        /// </summary>
        private Collider2D[] colliders = new Collider2D[NonAllocSize];
        private StatValue range;
        private StatValue angle;
        private StatValue rounds;

        private bool running;
        private int curRounds;

        private bool ready;

        [SerializeField] private VisualSpine visualSpine;
        [SerializeField] private SkeletonDataAsset skeletonDataAsset;
        [SpineSkin(dataField: nameof(skeletonDataAsset))]
        [SerializeField] private string[] skinStates;
        [SerializeField] private SpineAnimationState reloadState;
        [SerializeField] private SpineAnimationState finalShot;

        private bool needsReload;

        [SerializeField] private GameObject spriteObjectPrefab;
        private GameObject cone;
        private GameObject previewCone;
        /// <summary>
        /// Objects already given a missile. A slot is filled only if it compares equal to null, and
        /// Unity's null comparison also treats destroyed objects as null, so their slots can be
        /// reused.
        /// </summary>
        private GameObject[] targetted;
        private Vector2 runningDirection;

        public PointDefense()
        {
            targetted = new GameObject[NonAllocSize];
        }

        public void OnAbilityActivate()
        {
            if (NetworkServer.active)
            {
                running = true;
                // The reload animation is played on clients at the start of the next activation,
                // not when the previous one ends.
                if (needsReload)
                {
                    RpcTriggerReload();
                    needsReload = false;
                }
            }

            AimCone(cone);
            cone.gameObject.SetActive(true);
            // The direction is captured here, and Update does not re-aim the live cone, so the
            // search area stays fixed for the whole activation.
            runningDirection = aimer.Direction;
        }

        private void EndActivate()
        {
            needsReload = true;
            if (NetworkServer.active)
            {
                // On clients the RPC calls back into this method, where only needsReload and the
                // cone are updated.
                RpcEndActivate();
                running = false;
                curRounds = 0;
            }

            cone.gameObject.SetActive(false);
        }

        private void AimCone(GameObject cone)
        {
            cone.transform.position = aimer.Position;
            cone.transform.rotation = MathExtensions.GetRotationTo(aimer.Position, aimer.Position + aimer.Direction, 45f);
            // Scales the cone sprite uniformly by the range stat, so OnAbilityActivate also needs
            // the stats to be loaded.
            cone.transform.localScale = Vector3.one * range.Value;
        }
        
        [ClientRpc]
        void RpcTriggerReload()
        {
            
            // Re-initialising rebuilds the skeleton, so the flip flags are read first and restored
            // after the skin is set.
            bool flipX = visualSpine.SkelAnimation.skeleton.FlipX;
            bool flipY = visualSpine.SkelAnimation.skeleton.FlipY;
            
            visualSpine.SkelAnimation.Initialize(true);
            visualSpine.SkelAnimation.Skeleton.SetSkin(skinStates[(int) missileSkins.TwoMissile]);
            visualSpine.SkelAnimation.skeleton.FlipX = flipX;
            visualSpine.SkelAnimation.Skeleton.FlipY = flipY;
            
            spineController.OnUpdateVisual();
            spineController.SetAnimation(reloadState);
        }

        [ClientRpc]
        void RpcEndActivate()
        {
            EndActivate();
        }

        [ClientRpc]
        void RpcTriggerFire(int currentRounds)
        {
            bool flipX = visualSpine.SkelAnimation.skeleton.FlipX;
            bool flipY = visualSpine.SkelAnimation.skeleton.FlipY;
            
            bool on_last_shot = false;
            
            // curRounds is incremented before this RPC is sent. With rounds at 2, the first shot
            // arrives as 1 and shows one missile with the fire animation; the second arrives as 2
            // and shows none with finalShot.
            if (currentRounds < rounds.IntValue)
            {
                visualSpine.SkelAnimation.Initialize(true);
                visualSpine.SkelAnimation.Skeleton.SetSkin(skinStates[(int)missileSkins.OneMissile]);
            }
            else
            {
                on_last_shot = true;
                visualSpine.SkelAnimation.Initialize(true);
                visualSpine.SkelAnimation.Skeleton.SetSkin(skinStates[(int)missileSkins.ZeorMissile]);
            }
             
            visualSpine.SkelAnimation.skeleton.FlipX = flipX;
            visualSpine.SkelAnimation.Skeleton.FlipY = flipY;
             
            spineController.OnUpdateVisual();

            if (!on_last_shot)
            {
                spineController.SetFireAnimation();
            }
            else
            {
                spineController.SetAnimation(finalShot);
            }

                
        }

       

        private void Update()
        {
            if (!ready)
            {
                return;
            }

            if (previewCone.activeInHierarchy)
            {
                AimCone(previewCone);
            }

            if (running && NetworkServer.active)
            {
                // The circle is centred on the cone, which stays where it was placed at
                // activation.
                int numFound = Physics2D.OverlapCircleNonAlloc(cone.transform.position, range.Value, colliders, mask);
                Collider2D closest = null;
                float shortest = float.PositiveInfinity;
                for (int i = 0; i < numFound; i++)
                {
                    Collider2D col = colliders[i];
                    if (targetted.Contains(col.gameObject))
                    {
                        continue;
                    }

                    // The test uses half the angle stat on each side of the direction, so an angle
                    // of 90 accepts targets within 45 degrees.
                    if (Vector2.Angle(runningDirection, cone.transform.position.GetDirectionTo(col.transform.position)) <
                        angle.Value / 2f)
                    {
                        TeamProxy thatTeam = col.gameObject.GetComponent<TeamProxy>();
                        if (thatTeam.Origin.TeamIdentifier != this.team.Origin.TeamIdentifier)
                        {
                            // Squared distance is enough to compare which target is closest.
                            float sqrDistance = cone.transform.position.SqrDistance(col.transform.position);
                            if (sqrDistance < shortest)
                            {
                                closest = col;
                                shortest = sqrDistance;
                            }
                        }
                    }
                }

                if (closest != null)
                {
                    curRounds++;
                    GameObject missile = spawn.Spawn();
                    RpcTriggerFire(curRounds);
                    missile.GetComponent<HomingMissile>().Target = closest.gameObject;
                    // Records the target in the first free slot; with all five slots full, the
                    // target is not recorded.
                    for (int i = 0; i < targetted.Length; i++)
                    {
                        if (targetted[i] == null)
                        {
                            targetted[i] = closest.gameObject;
                            break;
                        }
                    }

                    // Reaching the rounds stat ends the activation and sets needsReload.
                    if (curRounds >= rounds.IntValue)
                    {
                        EndActivate();
                    }
                }
            }
        }

        private void Start()
        {
            // The callback sets ready once range, angle and rounds are all available.
            loader.MultiDepend(() =>
            {
                range = loader.Get(rangeStat);
                angle = loader.Get(angleStat);
                rounds = loader.Get(roundsStat);
                ready = true;
            }, rangeStat, angleStat, roundsStat);

            cone = Instantiate(spriteObjectPrefab, transform, false);
            cone.gameObject.SetActive(false);

            previewCone = Instantiate(spriteObjectPrefab, transform, false);
            previewCone.gameObject.SetActive(false);

            previewCone.GetComponentInChildren<SpineColouring>().color = previewConeColor;

            // The preview cone is shown and hidden by the aimer's arc event, and Update re-aims it
            // every frame while it is active.
            aimer.OnShowArc += show => { previewCone.gameObject.SetActive(show); };
        }
    }
}

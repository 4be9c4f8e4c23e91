/*
 * Places a team-coloured shield in front of the tower along the current aim when the sibling spawn
 * ability spawns one, and on clients shows a ghost preview of where it would go. The server
 * handles the spawn event, replaces any earlier shield, sets its health and forwards the object by
 * RPC, so each client runs the same setup. Damage on each shield adds to ShieldDamageTaken. On
 * clients, a shield's death re-enables the aimer object for the owning team.
 */
using UnityEngine;
using Assets.Scripts.Spine;
using UnityEngine.Networking;
using RalneVia;
using Assets.Scripts.Battles.Stats;
using Assets.Scripts.Battles.BattleData;
using Assets.Scripts.Battles.Entities;
using Assets.Scripts.Battles.Missiles;
using Assets.Scripts.Battles.Entities.Healths;
using Assets.Scripts.Utilities.Extensions;
using Assets.Scripts.Battles.Entities.Bootstrapping;
using Assets.Scripts.Battles.Entities.Bootstrapping.Data;

namespace Assets.Scripts.Battles.Towers.Abilities
{
    [DisallowMultipleComponent]
    public partial class ShieldAbility : RalneVia.DJNetworkBehaviour, IBootstrappable
    {
        [SerializeField] Stat shieldHealthStat;
        [SerializeField] Stat shieldSizeStat;
        [SerializeField] Sprite friendlySprite, enemeySprite;
        [SerializeField] AnimationCurve sizeCurve;
        [SerializeField] SpineAnimationState shieldSpawnSequence;
        [SerializeField] BootstrapId aimerId;
        [ComponentRef] SpawnAbility spawnAbility;
        [ComponentRef] StatLoader loader;
        [ComponentRef] Aimer aimer;
        [ComponentRef] Enabler enabler;
        [ComponentRef] Teams.TeamProxy team;
        [ComponentRef] Bootstrapper boot;
        Entities.Healths.Health healthProxy;
        StatValue shieldSize;
        [SerializeField] GameObject shieldGhostPrefab;
        GameObject shieldGhost;
        /// <summary>
        /// Read on the server, where it lets each new spawn destroy the previous shield so the new
        /// one replaces it.
        /// </summary>
        GameObject lastSpawnedShield;

        /// <summary>
        /// Running total of damage across every shield this tower has spawned; nothing here resets
        /// it, so it keeps growing from one shield to the next.
        /// </summary>
        public float ShieldDamageTaken { get; private set; }

        /// <summary>
        /// Runs on the server from the spawn event and again on each client through RpcOnSpawn. The
        /// server-only branch sets health and relays the object, while the rest hooks events,
        /// parents, positions and skins the shield on every machine.
        /// </summary>
        void OnSpawn(GameObject shield)
        {
            if (NetworkServer.active)
            {
                if (lastSpawnedShield)
                {
                    NetworkServer.Destroy(lastSpawnedShield);
                }

                // Max health comes from the shield health stat and is set only on the server.
                shield.GetComponentInChildren<Entities.Healths.HealthProxy>().Origin.SetMaxHealth(loader.Get(shieldHealthStat));
                RpcOnSpawn(shield);
            }

            healthProxy = shield.GetComponent<Entities.Healths.HealthProxy>().Origin;

            if (NetworkClient.active)
            {
                // Only clients listen for the shield's death, which re-enables the aimer object;
                // OnDestroy removes this handler.
                healthProxy.OnDeathEvt += OnShieldDie;
            }
            healthProxy.OnDamage.Add(damage =>
            {
                ShieldDamageTaken += damage;
            });

            shield.GetComponent<Teams.Team>().TeamIdentifier = GetComponent<Teams.TeamProxy>().Origin.TeamIdentifier;
            // Passing false keeps local values, so the position and scale that UpdateShield sets
            // next are relative to the tower.
            shield.transform.SetParent(transform, false);
            UpdateShield(shield.transform);

            shield.GetComponentInChildren<SpriteRenderer>().sprite = GetComponent<Teams.TeamProxy>().Origin.Mine ? friendlySprite : enemeySprite;
            shield.GetComponentInChildren<SpinePlayer>().SetTeamBasedSkin(GetComponent<Teams.TeamProxy>().Origin.Mine);
            shield.GetComponentInChildren<SpinePlayer>().SetAnimation(shieldSpawnSequence);
            shield.GetComponentInChildren<Towers.Shield.ShieldProjectileDeath>().FriendlyAnimation = GetComponent<Teams.TeamProxy>().Origin.Mine;
            lastSpawnedShield = shield;
        }

        [ClientRpc]
        void RpcOnSpawn(GameObject shield)
        {
            OnSpawn(shield);
        }

        public void OnShieldDie()
        {
            enabler.SetActive(boot.Get(aimerId), team.Origin.Mine);
        }

        /// <summary>
        /// Shows or hides the ghost when the aimer raises its arc event; Awake subscribes only on
        /// clients.
        /// </summary>
        void OnShowArc(bool show)
        {
            enabler.SetActive(shieldGhost, show);
        }

        /// <summary>
        /// The ghost is created only on clients, so LateUpdate checks NetworkClient.active before
        /// it touches it.
        /// </summary>
        public void Bootstrap(Bootstrapper boot)
        {
            if (NetworkClient.active)
            {
                shieldGhost = Instantiate(shieldGhostPrefab, transform, false);
            }
        }

        void LateUpdate()
        {
            if (NetworkClient.active && shieldGhost.activeInHierarchy)
            {
                UpdateShield(shieldGhost.transform);
            }
        }

        /// <summary>
        /// Places a shield or ghost along the aim: offset = direction × velocity × curve(power),
        /// scale = shield size × curve(power). For example, direction (1,0), velocity 4 and a curve
        /// value of 0.5 give a position of (2,0), and a size of 3 then gives a scale of 1.5.
        /// </summary>
        private void UpdateShield(Transform shield)
        {
            shield.localPosition = aimer.Direction * aimer.Velocity * sizeCurve.Evaluate(aimer.Power01);
            // Rotation is set in world space and points from the aimer position along the aim
            // direction.
            shield.rotation = MathExtensions.GetRotationTo(aimer.Position, aimer.Position + aimer.Direction);
            shield.localScale = Vector2.one * shieldSize.Value * sizeCurve.Evaluate(aimer.Power01);
        }

        private void Start()
        {
            loader.Depend(shieldSizeStat, size => shieldSize = size);
            // The aimer object starts active only for the local team; on the server, the next
            // branch forces it on.
            enabler.SetActive(boot.Get(aimerId), team.Origin.Mine);

            if (NetworkServer.active)
            {
                spawnAbility.OnSpawn.Add(OnSpawn);
                enabler.SetActive(boot.Get(aimerId), true);
            }
        }

        protected override void Awake()
        {
            base.Awake();

            if (NetworkClient.active)
            {
                aimer.OnShowArc += OnShowArc;
            }
        }

        /// <summary>
        /// The unsubscribe is skipped while the app is closing.
        /// </summary>
        void OnDestroy()
        {
            if (!App.Closing)
            {
                if (healthProxy)
                {
                    healthProxy.OnDeathEvt -= OnShieldDie;
                }
            }
        }
    }
}

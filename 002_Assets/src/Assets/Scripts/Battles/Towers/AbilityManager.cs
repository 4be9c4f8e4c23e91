/*
 * Gates and times a tower's ability. TryActivate refuses while the tower is building, disabled or
 * cooling down, or before the cooldown stats load; otherwise it activates and starts the cooldown.
 * Each physics step counts CurCooldown down by dt times the cooldown speed and raises progress and
 * end events. The server mirrors activations and cooldown starts to clients by RPC, while clients
 * disable this component on towers that are not theirs.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;
using RalneVia;
using RalneVia.Utils;
using Assets.Scripts.Battles.Stats;
using Assets.Scripts.Battles.BattleData;
using Assets.Scripts.Battles.Entities;
using Assets.Scripts.Utilities.ComponentFiltering;

namespace Assets.Scripts.Battles.Towers
{
    [AbilityTag]
    public partial class AbilityManager : RalneVia.DJNetworkBehaviour
    {
        public System.Action OnCooldownEnd;

        [SerializeField] Stat cooldownStat, cooldownSpeedStat;
        [SerializeField] Utilities.EmptyEvent abilityActivate;
        [ComponentRef] StatLoader stats;
        [ComponentRef] Teams.TeamProxy team;
        [ComponentRef] LocalPhysicsStep physics;
        [ComponentRef] BuildTimer buildTimer;
        StatValue cooldownSpeed, cooldown;
        bool raisedCooldownFinished;

        public event Action<float> OnCooldownStart;
        public event Action<Vector2, Action> OnClientTryActivate;
        public event Action OnAbilityActivate, OnAbilityFailedActivate;
        public event Action<float, float> OnCooldownUpdate;

        public float CurCooldown { get; private set; }

        /// <summary>
        /// Gives the time left at the current speed: a cooldown of 6 at speed 2 leaves 3. It
        /// returns 0 when either the speed or the cooldown is 0.
        /// </summary>
        public float TimeLeft
        {
            get
            {
                return cooldownSpeed.Value == 0 || CurCooldown == 0 ? 0 : CurCooldown / cooldownSpeed.Value;
            }
        }

        public bool IsOnCooldown
        {
            get
            {
                return CurCooldown > 0;
            }
        }

        public bool Locked
        {
            get
            {
                // Also stays locked until Depend in Awake has delivered both stat values.
                return !buildTimer.FinishedBuilding || !isActiveAndEnabled || CurCooldown > 0 || cooldown == null || cooldownSpeed == null;
            }
        }

        public int ActivationCount { get; private set; }

        public void RaiseOnClientTryActivate(Vector2 direction, Action deny)
        {
            OnClientTryActivate.Fire(direction, deny);
        }

        public void StartCooldown()
        {
            StartCooldown(cooldown.Value);
        }

        /// <summary>
        /// Extends from the current remaining value, so 1.5 plus 2 restarts the cooldown at 3.5.
        /// </summary>
        public void AddCooldown(float amount)
        {
            StartCooldown(CurCooldown + amount);
        }

        /// <summary>
        /// The server relays the same amount to clients; start events fire only on the server and
        /// on the owning team's side.
        /// </summary>
        void StartCooldown(float amount)
        {
            if (NetworkServer.active)
            {
                RpcStartCooldown(amount);
            }

            CurCooldown = amount;

            if(NetworkServer.active || team.Origin.Mine)
            {
                OnCooldownStart.Fire(CurCooldown);
            }
        }

        [ClientRpc]
        void RpcStartCooldown(float amount)
        {
            StartCooldown(amount);
        }

        public bool TryActivate()
        {
            if (Locked)
            {
                OnAbilityFailedActivate.Fire();
                return false;
            }

            Activate();
            return true;
        }

        /// <summary>
        /// On the server this runs again on each client through RpcActivate, so clients also start
        /// the cooldown and fire the activation events. Each machine keeps its own ActivationCount.
        /// </summary>
        void Activate()
        {
            if (NetworkServer.active)
            {
                RpcActivate();
            }

            StartCooldown();
            OnAbilityActivate.Fire();
            abilityActivate.Invoke();
            ActivationCount++;
        }

        [ClientRpc]
        void RpcActivate()
        {
            Activate();
        }

        /// <summary>
        /// The end event fires once per cooldown, because the flag stays set until a countdown step
        /// clears it. CurCooldown can drop below zero on the last step, which still counts as
        /// finished.
        /// </summary>
        void OnPhysicsStep(float dt)
        {
            if (CurCooldown <= 0)
            {
                if (!raisedCooldownFinished)
                {
                    raisedCooldownFinished = true;

                    if (NetworkServer.active)
                    {
                        RpcRaiseCooldownFinished();
                    }

                    OnCooldownEnd.Fire();
                }

                return;
            }

            raisedCooldownFinished = false;
            CurCooldown -= dt * cooldownSpeed.Value;

            if(NetworkServer.active || team.Origin.Mine)
            {
                OnCooldownUpdate.Fire(CurCooldown, cooldownSpeed.Value);
            }
        }

        [ClientRpc]
        void RpcRaiseCooldownFinished()
        {
            // Only disabled copies, the non-owner clients that skip physics steps, need the
            // server's end signal; enabled copies raise it themselves.
            if (!enabled)
            {
                OnCooldownEnd.Fire();
            }
        }

        /// <summary>
        /// Subscribing here ties the countdown to the enabled state, so disabled copies stop
        /// counting.
        /// </summary>
        void OnEnable()
        {
            physics.OnPhysicsStep += OnPhysicsStep;
        }

        void OnDisable()
        {
            physics.OnPhysicsStep -= OnPhysicsStep;
        }

        protected override void Awake()
        {
            base.Awake();
            stats.Depend(cooldownStat, s => cooldown = s);
            stats.Depend(cooldownSpeedStat, s => cooldownSpeed = s);
        }

        void Start()
        {
            // Other teams' towers on a client stop their local countdown and rely on server RPCs
            // instead.
            if (NetworkClient.active && !team.Origin.Mine)
            {
                enabled = false;
            }
        }
    }
}

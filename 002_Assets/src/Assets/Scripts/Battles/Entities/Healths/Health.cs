/*
 * Tracks an entity's hit points in a synced float whose range is tied to a max-health stat. Damage
 * is applied on the server, and damage and death are mirrored to clients by RPC. Start waits for
 * the max-health stat, fills health on the server and subscribes to stat changes, so raising or
 * lowering the maximum heals or damages by the difference. Health changes raise both a serialized
 * event and a C# event. When the synced value falls to 0.001 or less on the server, Die disables
 * and destroys the configured objects and repeats on clients through RpcDie.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Battles.BattleData;
using Assets.Scripts.Battles.Entities.Bootstrapping;
using Assets.Scripts.Battles.Players;
using Assets.Scripts.Battles.Stats;
using Assets.Scripts.Spine;
using Assets.Scripts.Utilities;
using Assets.Scripts.Utilities.Activating;
using Assets.Scripts.Utilities.ComponentFiltering;
using RalneVia;
using RalneVia.Utils;
using UnityEngine;
using UnityEngine.Networking;
using Object = UnityEngine.Object;
using Activator = Assets.Scripts.Utilities.Activating.Activator;


namespace Assets.Scripts.Battles.Entities.Healths {
    [EntityTag]
    public partial class Health : DJNetworkBehaviour, IBootstrappable {
        public EmptyEvent OnDeath;
        public FloatEvent OnDamage;
        public FloatEvent OnHeal;
        public FloatEvent OnHealthChanged;
        public EmptyEvent OnCleanup;

        public event Action OnDeathEvt;
        public event Action<float, Vector2> OnDamageEvt;
        public event Action<float> OnHealthChangedEvt;

        public event Action<float> OnMaxHealthLoaded;

        [SerializeField]
        Stat maxHealthStat;
        /// <summary>
        /// Handed to the Activator with false when the entity dies.
        /// </summary>
        [SerializeField]
        Object[] disableOnDeath;
        [SerializeField]
        List<GameObject> destroyOnDeath;
        [SerializeField]
        GameObject healthBarPrefab;
        [SerializeField]
        Vector2 healthBarLocalPosition;

        [ComponentRef]
        SyncHealFloat healFloat;
        [ComponentRef]
        StatLoader statLoader;

        [OptionalRef]
        SpineController spine;

        public List<GameObject> DestroyOnDeath { get { return destroyOnDeath; } }
        public bool Alive { get { return CurrentHealth > 0; } }
        public float CurrentHealth { get { return healFloat.Value; } }
        /// <summary>
        /// Falls back to 1 until the max-health stat has loaded, so HealthPercentage has a divisor
        /// before that.
        /// </summary>
        public float MaxHealth { get { return maxHealth == null ? 1 : maxHealth.Value; } }
        /// <summary>
        /// Fraction of the maximum, e.g. 30 of 120 gives 0.25.
        /// </summary>
        public float HealthPercentage { get { return CurrentHealth / MaxHealth; } }
        public float TotalDamageRecieved { get; private set; }

        StatValue maxHealth;

        /// <summary>
        /// Set inside Die so later calls to Die and TakeDamage return at once.
        /// </summary>
        bool dead;

        public Health() {
            destroyOnDeath = new List<GameObject>();
        }

        /// <summary>
        /// Server only: it rejects non-positive damage and dead entities and clamps the damage to
        /// what is left. For example, 50 damage at 20 health counts as 20 and leaves 0. It then
        /// updates health, raises the damage events locally and sends the clamped amount to
        /// clients.
        /// </summary>
        [ServerCallback]
        public void TakeDamage(float damage, Vector2 direction) {
            if (!NetworkServer.active) {
                return;
            }

            if (damage <= 0) {
                LogWarning("Damage was not a positive value! '%'", damage);
                return;
            }
            if (dead) {
                return;
            }

            // Amounts at or below 0.001 change nothing and raise no events.
            if (Math.Abs(damage) > .001f) {
                damage = Mathf.Min(damage, CurrentHealth);
                var newHealth = CurrentHealth - damage;

                TotalDamageRecieved += damage;

                SetHealth(newHealth);

                OnDamageEvt.Fire(damage, direction);
                OnDamage.Invoke(damage);

                RpcClientDamage(damage, direction);
            }

        }
        /// <summary>
        /// Runs on clients so their damage listeners see the same clamped amount and direction as
        /// the server.
        /// </summary>
        [ClientRpc]
        void RpcClientDamage(float damage, Vector2 direction) {
            OnDamageEvt.Fire(damage, direction);
            OnDamage.Invoke(damage);
        }
        /// <summary>
        /// On the server it also triggers OnCleanup and the client copy; on clients the body runs
        /// locally, and the dead guard makes a second call do nothing.
        /// </summary>
        public void Die() {
            if (dead) {
                return;
            }

            if (NetworkServer.active) {
                OnCleanup.Invoke();
                RpcDie();
            }

            Activator.Request(this, disableOnDeath, false);

            // Set before the events fire, so listeners that call Die or TakeDamage again are
            // ignored.
            dead = true;

            OnDeath.Invoke();

            OnDeathEvt.Fire();

            foreach (var obj in destroyOnDeath) {
                Destroy(obj);
            }

            if (spine) {
                spine.SetDestructionAnimation();
            }
        }

        [ClientRpc]
        void RpcDie() {
            Die();
        }

        /// <summary>
        /// Not limited to the server, but SetHealth writes the synced value only there and just
        /// raises the local change events elsewhere; the result is clamped to the maximum.
        /// </summary>
        public void Heal(float heal) {
            if (heal <= 0) {
                LogWarning("Damage was not a positive value! '%'", heal);
                return;
            }

            var newHealth = CurrentHealth + heal;

            SetHealth(newHealth);

            OnHeal.Invoke(heal);
        }

        /// <summary>
        /// Heals the missing amount, e.g. 70 of 100 heals 30; at full health the zero amount is
        /// turned away by Heal's guard with a warning.
        /// </summary>
        public void HealFully() {
            Heal(MaxHealth - CurrentHealth);
        }

        public void SetMaxHealth(StatValue value) {
            maxHealth = value;
            SetHealth(maxHealth.Value);

        }

        /// <summary>
        /// Goes through TakeDamage, so it only works on the server and fires the usual damage
        /// events.
        /// </summary>
        public void Kill() {
            TakeDamage(CurrentHealth, Vector2.zero);
        }

        /// <summary>
        /// Needs the max-health stat loaded, since it clamps to maxHealth.Value; the synced float
        /// is written only on the server, while the change events fire everywhere.
        /// </summary>
        public void SetHealth(float newHealth, bool forced = true) {
            newHealth = Mathf.Clamp(newHealth, 0, maxHealth.Value);

            if (NetworkServer.active) {
                healFloat.SetValue(newHealth, forced);
            }

            OnHealthChanged.Invoke(newHealth);

            OnHealthChangedEvt.Fire(newHealth);
        }

        protected override void Awake() {
            base.Awake();

            // Raises the change events whenever the synced value updates, including updates that
            // do not pass through SetHealth.
            healFloat.ValueUpdate.Add(value => {
                OnHealthChanged.Invoke(value);
                OnHealthChangedEvt.Fire(value);
            });
        }

        /// <summary>
        /// Keeps the synced range at 0 to the new maximum, then applies the change as damage or
        /// healing, e.g. a maximum raised by 50 heals 50 and one lowered by 30 deals 30.
        /// </summary>
        void OnMaxHealthModify(StatModification mod, float delta) {
            healFloat.SetRange(0, maxHealth.Value);

            if (delta < 0) {
                delta = Mathf.Abs(delta);

                TakeDamage(delta, Vector2.zero);
            } else {
                Heal(delta);
            }
        }

        /// <summary>
        /// Only on clients: puts the health bar prefab under this entity at the configured local
        /// position and registers it with the bootstrapper.
        /// </summary>
        public void Bootstrap(Bootstrapper boot) {
            if (NetworkClient.active) {
                var obj = Instantiate(healthBarPrefab, transform, false);
                obj.transform.localPosition = healthBarLocalPosition;

                boot.Register(obj);
            }
        }

        /// <summary>
        /// Unhooks the stat listener and clears the listener lists so nothing keeps calling into
        /// this destroyed component.
        /// </summary>
        void OnDestroy() {
            maxHealth.OnModify -= OnMaxHealthModify;

            healFloat.ValueUpdate.Clear();


            OnHeal.Clear();
            OnCleanup.Clear();

            OnDeathEvt = null;
            OnDamage.Clear();
            OnDeath.Clear();
            OnHealthChanged.Clear();
            OnHealthChangedEvt = null;

        }
        void Start() {
            // The callback receives the loaded max-health value; it sets the synced range, fills
            // health on the server and announces the maximum.
            statLoader.Depend(maxHealthStat, s => {
                maxHealth = s;
                maxHealth.OnModify += OnMaxHealthModify;

                healFloat.SetRange(0, maxHealth.Value);

                if (NetworkServer.active) {
                    SetHealth(maxHealth.Value);
                }

                OnMaxHealthLoaded.Fire(maxHealth.Value);
            });

            if (!NetworkServer.active) {
                return;
            }

            // Server only: death is triggered at 0.001 or less, and the maxHealth check keeps a
            // value seen before the stat loads from causing a death.
            healFloat.ValueUpdate.Add(value => {
                if (maxHealth != null && value <= .001f) {
                    Die();
                }
            });
        }
    }
}

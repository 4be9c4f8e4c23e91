/*
 * On the server, Start registers the damage-per-second stat value as an earner on the entity's
 * synced health. OnDestroy removes that earner, skipping removal while the app is closing or when
 * nothing was registered.
 */
using Assets.Scripts.Battles.BattleData;
using Assets.Scripts.Battles.Players;
using Assets.Scripts.Battles.Stats;
using Assets.Scripts.Utilities;
using RalneVia;
using UnityEngine;
using UnityEngine.Networking;

namespace Assets.Scripts.Battles.Entities.Healths {
    public class HealthDecay : DJBehaviour {
        [SerializeField]
        Stat damagePerSecond;

        [ComponentRef]
        SyncHealFloat syncHealth;

        [ComponentRef]
        StatLoader statLoader;

        SyncEarners.Earner damage;

        void Start() {
            if (NetworkServer.active) {
                damage = syncHealth.Register(statLoader.GetValue(damagePerSecond));
            }
        }

        void OnDestroy() {
            if (!App.Closing && NetworkServer.active && damage != null) {
                syncHealth.Destroy(damage);
            }
        }
    }
}

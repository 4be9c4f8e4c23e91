/*
 * On the server, waits until the round timer reports that desiredTriggerTime seconds have passed
 * since the match started. It then adds each configured modifier stat to its target stat once and
 * disables itself.
 */
using Assets.Scripts.Battles.BattleData;
using RalneVia;
using UnityEngine;
using UnityEngine.Networking;

namespace Assets.Scripts.Battles.Entities {
    public class MidGameStatEffector : DJBehaviour {
        [ComponentRef]
        StatLoader loader;

        /// <summary>
        /// Assigned only on the server, so Update never applies changes on clients.
        /// </summary>
        RoundTimer roundTimer;

        [SerializeField]
        StatChangeEntry[] statChanges;
        [SerializeField]
        float desiredTriggerTime;

        void Start() {
            if (NetworkServer.active) {
                Singletons.Depend<RoundTimer>(rt => {
                    roundTimer = rt;
                });
            }
        }

        void Update() {
            if (roundTimer != null && roundTimer.TimeSinceMatchStart >= desiredTriggerTime) {
                ActivateStatChanges();
                enabled = false;
            }
        }

        void ActivateStatChanges() {
            foreach (var statChange in statChanges) {
                // The modifier's loaded value becomes a new modification on the loaded target
                // stat.
                var loadedModifierStat = new Stats.StatModification(loader.GetValue(statChange.ModifierStat));
                var loadedStatToChange = loader.Get(statChange.StatToChange);

                loadedStatToChange.AddModification(loadedModifierStat);
            }
        }
    }
}

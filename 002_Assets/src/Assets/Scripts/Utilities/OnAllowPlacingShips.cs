/*
 * Raises the inspector-assigned UnityEvent whenever GameLifeCycle fires OnAllowPlacingShips. The
 * subscription is made through Singletons.Depend during Awake.
 */
using Assets.Scripts.Battles;
using RalneVia;
using RalneVia.DJLogging;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;

namespace Assets.Scripts.Utilities {
    public class OnAllowPlacingShips : DJBehaviour {
        [SerializeField, FormerlySerializedAs("onMatchReady")]
        private UnityEvent onAllowPlacingShips;

        protected override void Awake() {
            base.Awake();
            
            Singletons.Depend<GameLifeCycle>(g => {
                g.OnAllowPlacingShips += () => onAllowPlacingShips.Invoke();
            });
        }
    }
}

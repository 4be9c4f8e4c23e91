/*
 * Sets a uniform scale from a stat once at Start, defaulting to 1, e.g. a value of 1.5 gives (1.5,
 * 1.5, 1.5).
 */
using Assets.Scripts.Battles.BattleData;
using Assets.Scripts.Battles.Stats;
using RalneVia;
using UnityEngine;

namespace Assets.Scripts.Battles.Entities {
    public class SetScaleToStat : DJBehaviour {
        [ComponentRef]
        StatLoader stats;

        [SerializeField]
        Stat scalingStat;
        StatValue scalingValue;

        void Start() {
            scalingValue = stats.DependDefaulted(scalingStat, 1);

            transform.localScale = Vector3.one * scalingValue.Value;
        }
    }
}

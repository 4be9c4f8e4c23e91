/*
 * On the server only, draws one random value between two stats and applies it to each listed stat,
 * either as a ratio against the midpoint of the range or as the drawn value minus one, then raises
 * OnDone.
 */
using System;
using Assets.Scripts.Battles.BattleData;
using Assets.Scripts.Battles.Stats;
using RalneVia;
using RalneVia.Utils;
using UnityEngine;
using UnityEngine.Networking;

namespace Assets.Scripts.Battles.Towers.Missiles
{
    public class RandomStatModifier : DJBehaviour
    {
        [SerializeField]
        private Stat minimum;
        [SerializeField]
        private Stat maximum;
        [SerializeField]
        private StatModEntry[] statsToModify;
        [ComponentRef]
        private StatLoader statLoader;
        public event Action OnDone;

        private void Start()
        {
            if (NetworkServer.active)
            {
                var minStat = statLoader.Get(minimum);
                var maxStat = statLoader.Get(maximum);
                var averageVal = (maxStat.Value + minStat.Value) / 2;
                var newVal = UnityEngine.Random.Range(minStat.Value, maxStat.Value);

                // The ratio is the drawn value over the midpoint, minus one. With a range of 10 to
                // 20 the midpoint is 15, so a draw of 18 gives 0.2 and a draw of 12 gives -0.2.
                var ratio = (newVal / averageVal) - 1;


                foreach (var entry in statsToModify)
                {
                    var stat = statLoader.Get(entry.Stat);
                    if (entry.DoRelativeModification)
                    {
                        stat.AddModification(new StatModification(ratio));
                    }
                    else
                    {
                        stat.AddModification(new StatModification(newVal - 1));
                    }
                }

                OnDone.Fire();
            }
        }
    }
}

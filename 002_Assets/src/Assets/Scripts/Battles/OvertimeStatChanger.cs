/*
 * When the match goes to overtime, the server adds a modification to each configured stat, using
 * the current value of a paired stat from the shared game data cache.
 */
using Assets.Scripts.Battles.BattleData;
using Assets.Scripts.Battles.Stats;
using RalneVia;
using UnityEngine;
using UnityEngine.Networking;

namespace Assets.Scripts.Battles
{
    [System.Serializable]
    public class StatChangeEntry
    {
        public Stat StatToChange; 
        public Stat ModifierStat;
    }

    /// <summary>
    /// Modifies stat during game-time. Server-only.
    /// Overtime tick stat changing.
    /// </summary>
    public class OvertimeStatChanger : DJBehaviour
    {
        [SerializeField] private StatChangeEntry[] statChanges;

        private void OnMatchOvertime()
        {
            if (!NetworkServer.active)
            {
                return;
            }

            GameDataCache cache = Singletons.Get<GameDataCache>();

            foreach (StatChangeEntry statChange in statChanges)
            {
                // The modifier's value is read once, as a float, so later changes to ModifierStat
                // don't affect the added modification, and each overtime event adds another one.
                cache.Stats.Get(statChange.StatToChange).AddModification(new StatModification(cache.Stats.Get(statChange.ModifierStat).Value));
            }
        }

        private void Start()
        {
            Singletons.Depend<GameLifeCycle>(g => g.OnMatchOvertime += OnMatchOvertime);
        }
    }
}

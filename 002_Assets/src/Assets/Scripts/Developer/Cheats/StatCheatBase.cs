/*
 * Toggle cheat that, on each activation, adds a modification to each configured stat or removes
 * the one it added earlier.
 */
using Assets.Scripts.Battles.BattleData;
using Assets.Scripts.Battles.Stats;
using Assets.Scripts.Utilities.ComponentFiltering;
using RalneVia;
using UnityEngine;

namespace Assets.Scripts.Developer.Cheats {

    [DeveloperCheatTag]
    public class StatCheatBase : CheatBase {

        [SerializeField]
        StatValuePair[] stats;

        [SingletonRef]
        protected GameDataCache dataCache;

        protected override void Activate() {
            foreach (var stat in stats) {
                //need to search for the stat
                if (stat.StatValue == null) {
                    switch (stat.Level) {
                        case StatLevel.Player:
                            stat.StatValue = dataCache.Players[Player.Player.GetComponent<Battles.Players.PlayerID>().ID].Stats.Get(stat.Stat);
                            break;
                        case StatLevel.Game:
                            stat.StatValue = dataCache.Stats.Get(stat.Stat);
                            break;
                    }
                }

                Assert(stat.StatValue != null, "StatValue was null.");

                if (stat.Modification == null) {
                    stat.Modification = new StatModification(stat.Modifier);
                    stat.StatValue.AddModification(stat.Modification);
                    // Toggle is a SyncVar, so clients see the change through ToggleHook; with
                    // several pairs, the last one decides its value.
                    Toggle = true;
                } else {
                    stat.StatValue.RemoveModification(stat.Modification);
                    stat.Modification = null;
                    Toggle = false;
                }
            }
        }
    }
}

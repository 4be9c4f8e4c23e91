/*
 * Temporarily changes one of the player's stats. On the server, Start waits for the amount stat to
 * load and for GameDataCache to exist, then marks the spell Ready. StartSpell adds a modification
 * of that amount to the player's chosen stat and schedules the end after the duration stat.
 * EndSpell removes that same modification.
 */
using Assets.Scripts.Battles.BattleData;
using Assets.Scripts.Battles.Players;
using Assets.Scripts.Battles.Stats;
using RalneVia;
using UnityEngine;
using UnityEngine.Networking;
using Assets.Scripts.Battles.Teams;

namespace Assets.Scripts.Battles.Spells
{
    public class PlayerStatModifierSpell : ActiveSpell
    {
        //Variables
        [SerializeField] private Stat statToModify;
        [SerializeField] private Stat amountStat;
        [SerializeField] private Stat durationStat;
        [ComponentRef] private StatLoader loader;
        private StatValue target;
        private StatModification mod;
        //Methods
        public override void StartSpell()
        {
            base.StartSpell();

            // The player's stats come from the PlayerID on this same object.
            var playerStats = GetComponent<PlayerID>().PlayerData.Stats;
            var amountValue = loader.Get(amountStat);

            // Kept in a field so EndSpell removes exactly this instance.
            mod = new StatModification(amountValue.Value);
            target = playerStats.Get(statToModify);

            target.AddModification(mod);

            var duration = loader.Get(durationStat).Value;

            EndSubSpellAfterTime(duration);
        }

        public override void EndSpell()
        {
            base.EndSpell();
            // Relies on StartSpell having set target and mod.
            target.RemoveModification(mod);
        }

        //Unity Methods
        private void Start()
        {
            if (!NetworkServer.active)
                return;

            loader.Depend(amountStat, a =>
            {
                Singletons.Depend<GameDataCache>(d =>
                {
                    Ready = true;
                });
            });
        }
    }
}

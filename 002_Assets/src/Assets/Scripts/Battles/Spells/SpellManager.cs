/*
 * Singleton registry of active spells, grouped by team. Register creates a team's list on first
 * use. Unregister asserts that the team already has a list; emptied lists stay in the dictionary.
 * The End methods call EndSpell on spells from every team, or from every team except one.
 */
using System.Collections.Generic;
using RalneVia;
using RalneVia.SingletonSystem;
using Assets.Scripts.Battles.Teams;

namespace Assets.Scripts.Battles.Spells
{
    public class SpellManager : DJBehaviour, Singleton
    {
        //Variables
        private Dictionary<TeamID, List<ActiveSpell>> activeSpells = new Dictionary<TeamID, List<ActiveSpell>>();
        //Methods
        public void Register(ActiveSpell spell)
        {
            List<ActiveSpell> spellList;
            if (!activeSpells.TryGetValue(spell.Team, out spellList))
            {
                spellList = new List<ActiveSpell>();
                activeSpells[spell.Team] = spellList;
            }

            spellList.Add(spell);
        }

        public void Unregister(ActiveSpell spell)
        {
            // The % in the message is filled with the team.
            Assert(activeSpells.ContainsKey(spell.Team), "Tried to unregister a spell for a team that had no active spells: %", spell.Team);

            activeSpells[spell.Team].Remove(spell);
        }

        public void EndAllSpells()
        {
            foreach (KeyValuePair<TeamID, List<ActiveSpell>> kvp in activeSpells)
            {
                EndSpells(kvp.Value);
            }
        }

        /// <summary>
        /// Ends the spells of every team except id; the spells of that team keep running.
        /// </summary>
        public void EndAllSpellsForNotTeam(TeamID id)
        {
            foreach (KeyValuePair<TeamID, List<ActiveSpell>> kvp in activeSpells)
            {
                if (kvp.Key == id)
                    continue;

                EndSpells(kvp.Value);
            }
        }

        public void EndSpells(List<ActiveSpell> spells)
        {
            // Ends a snapshot copy of the list, so the loop isn't broken if ending a spell leads
            // to Unregister removing it from the list.
            List<ActiveSpell> copy = new List<ActiveSpell>();
            foreach (ActiveSpell spell in spells)
            {
                copy.Add(spell);
            }

            foreach (ActiveSpell spell in copy)
            {
                spell.EndSpell();
            }
        }

        //Unity Methods
        protected override void Awake()
        {
            base.Awake();

            Singletons.Register<SpellManager>(this);
        }

        private void OnDestroy()
        {
            // Deregisters only when the app isn't closing.
            if (!App.Closing)
                Singletons.Remove<SpellManager>();
        }
    }
}

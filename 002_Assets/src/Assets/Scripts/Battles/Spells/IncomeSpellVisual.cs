/*
 * Marks each GenerateGold in the scene that belongs to this object's team by passing its game
 * object to the effect adder.
 */
using UnityEngine;
using RalneVia;
using Assets.Scripts.Battles.Teams;
using Assets.Scripts.Battles.Towers.Passives;

namespace Assets.Scripts.Battles.Spells
{
    public class IncomeSpellVisual : DJBehaviour
    {
        //Variables
        [ComponentRef] private AddEffectToGameObject effectAdder;
        [ComponentRef] private TeamProxy team;

        //Methods
        public void ShowIndicators()
        {
            GenerateGold[] generateGold = FindObjectsOfType<GenerateGold>();

            foreach (GenerateGold gen in generateGold)
            {
                TeamProxy genTeam = gen.GetComponent<TeamProxy>();
                // A generator without a TeamProxy is skipped, and so is one whose origin team
                // doesn't match.
                if (!genTeam)
                    continue;

                if (!genTeam.Origin.TeamMatches(team))
                    continue;

                effectAdder.AddEffect(gen.gameObject);
            }
        }
    }
}

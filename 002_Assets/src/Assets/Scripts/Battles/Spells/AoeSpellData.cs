/*
 * Inspector-set data for area spells: the stat that gives the area radius and the color for an
 * entity ghost visual, exposed as read-only properties.
 */
using Assets.Scripts.Battles.Stats;
using RalneVia;
using UnityEngine;

namespace Assets.Scripts.Battles.Spells
{
    public class AoeSpellData : DJBehaviour
    {
        public Stat RadiusStat { get { return radiusStat; } }
        public Color EntityGhostVisualColor { get { return entityGhostVisualColor; } }

        [SerializeField]
        private Stat radiusStat;

        [SerializeField]
        private Color entityGhostVisualColor;
    }
}

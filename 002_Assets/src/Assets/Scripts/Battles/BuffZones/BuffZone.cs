/*
 * Marks a zone whose Multiplier BuffZoneUser applies to its stat changes; 1.5 turns a change of 10
 * into 15.
 */
using RalneVia.Utils;
using Assets.Scripts.Utilities;
using Assets.Scripts.Utilities.ComponentFiltering;
using RalneVia;
using UnityEngine;

namespace Assets.Scripts.Battles.BuffZones
{
    public class BuffZone : DJBehaviour
    {
        [SerializeField]
        [Tooltip("Tweaks the effectiveness of the stat mods. 1 is no change.")]
        private float multiplier = 1;
        public float Multiplier
        {
            get
            {
                return multiplier;
            }
        }
    }
}

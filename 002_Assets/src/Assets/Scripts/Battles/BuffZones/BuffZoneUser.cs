/*
 * On the server at Start, looks for a buff zone collider within checkRadius. If the first hit has
 * a BuffZone, it adds each configured stat change scaled by its Multiplier, and Buffed records
 * whether that happened.
 */
using RalneVia.Utils;
using Assets.Scripts.Battles.BuffZones;
using Assets.Scripts.Battles.BattleData;
using Assets.Scripts.Battles.Spells;
using Assets.Scripts.Battles.Stats;
using Assets.Scripts.Utilities.ComponentFiltering;
using RalneVia;
using UnityEngine;
using UnityEngine.Networking;

namespace Assets.Scripts.Battles.BuffZones
{
    public class BuffZoneUser : DJBehaviour
    {
        [SerializeField]
        private float checkRadius;
        [SerializeField]
        private LayerMask layerMask;
        [SerializeField]
        private ZoneBuff[] buffs;

        [ComponentRef]
        private StatLoader stats;
        public const int NON_ALLOC_SIZE = 5;
        private Collider2D[] collisionResults = new Collider2D[NON_ALLOC_SIZE];
        public bool Buffed { get; private set; }
        void Start()
        {
            if (!NetworkServer.active) return;
           
            // At most NON_ALLOC_SIZE colliders are collected and only the first is checked, so a
            // first hit without a BuffZone leaves Buffed false even if others have one.
            var foundBuffBlocks = Physics2D.OverlapCircleNonAlloc(transform.position, checkRadius, collisionResults, layerMask);
            if (foundBuffBlocks == 0) {
                Buffed = false;
                return;
            }
            
            var zone = collisionResults[0].GetComponent<BuffZone>();
            if (zone == null) {
                Buffed = false;
                return;
            }

            Apply(zone.Multiplier);
            Buffed = true;
        }

        void Apply(float multiplier)
        {
            foreach (var buff in buffs)
            {
                var statModification = new StatModification(buff.Change * multiplier);
                // Get returns null before the StatLoader has loaded, and AddModification would
                // then throw, so stats must be loaded before Start.
                var value = stats.Get(buff.Stat);
                value.AddModification(statModification);
            }
        }
    }
}

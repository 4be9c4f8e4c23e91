/*
 * Declares a network behaviour that holds references to its stat loader, entity hand and team
 * components, plus a serialized health stat. It defines no methods.
 */
using Assets.Scripts.Battles.Entities;
using Assets.Scripts.Battles.Entities.EntityHands;
using Assets.Scripts.Battles.Stats;
using Assets.Scripts.Battles.Teams;
using RalneVia;
using UnityEngine;

namespace Assets.Scripts.Battles.Players
{
    /// <summary>
    /// Syncs ship health stat to Entity Cache.
    /// </summary>
    public class SyncShipHealth :
        DJNetworkBehaviour
    {
        [ComponentRef]
        private StaticEntityStatLoader entityStats;
        [ComponentRef]
        private StandardEntityHand entityHand;
        [ComponentRef]
        private Team team;

        [SerializeField]
        private Stat healthStat;
    }
}

/*
 * Scripted AI behaviour asset with editor-set ids for the castle, lantern, turret and player
 * offensive turret entities, plus a castle place time.
 */
using Assets.Scripts.Battles.Entities;
using Assets.Scripts.PlayFab;
using RalneVia;
using UnityEngine;

namespace Assets.Scripts.Battles.Players.Ai
{
    [CreateAssetMenu(fileName = "AiShootLaser", menuName = "Data/Ai/AiAttackShield")]
    public class AiAttackShield : ScriptedAiBehaviour
    {
        [SerializeField]
        private EntityId castleId;
        [SerializeField]
        private float castlePlaceTime;
        [SerializeField]
        private EntityId lanternId;
        [SerializeField]
        private EntityId turretId;
        [SerializeField]
        private EntityId playerOffensiveTurret;
    }
}

/*
 * Scripted AI behaviour asset holding editor-set ids for the castle, shield and laser entities,
 * with a castle place time and a laser activate time.
 */
using Assets.Scripts.Battles.Entities;
using Assets.Scripts.PlayFab;
using RalneVia;
using UnityEngine;

namespace Assets.Scripts.Battles.Players.Ai
{
    [CreateAssetMenu(fileName = "AiShootLaser", menuName = "Data/Ai/AiShootLaser")]
    public class AiShootLaser : ScriptedAiBehaviour
    {
        [SerializeField]
        private EntityId castleId;
        [SerializeField]
        private float castlePlaceTime;
        [SerializeField]
        private EntityId shieldId;
        [SerializeField]
        private EntityId laserId;
        [SerializeField]
        private float laserActivateTime;
    }
}

/*
 * Scripted AI behaviour asset holding editor-set ids for the castle and shield entities and three
 * floats: castle place time, shield spawn time and shield activate time.
 */
using Assets.Scripts.Battles.Entities;
using Assets.Scripts.PlayFab;
using RalneVia;
using UnityEngine;

namespace Assets.Scripts.Battles.Players.Ai
{
    [CreateAssetMenu(fileName = "AiPlaceShield", menuName = "Data/Ai/AiPlaceShield")]
    public class AiPlaceShield : ScriptedAiBehaviour
    {
        [SerializeField]
        private EntityId castleId;
        [SerializeField]
        private float castlePlaceTime;
        [SerializeField]
        private EntityId shieldId;
        [SerializeField]
        private float shieldSpawnTime;
        [SerializeField]
        private float shieldActivateTime;
    }
}

/*
 * Scripted AI behaviour asset holding an editor-set castle entity id and a castle place time.
 */
using Assets.Scripts.Battles.Entities;
using Assets.Scripts.PlayFab;
using RalneVia;
using UnityEngine;

namespace Assets.Scripts.Battles.Players.Ai
{
    [CreateAssetMenu(fileName = "AiPlaceShip", menuName = "Data/Ai/AiPlaceShip")]
    public class AiPlaceShip : ScriptedAiBehaviour
    {
        [SerializeField]
        private EntityId castleId;
        [SerializeField]
        private float castlePlaceTime;
    }
}

/*
 * Scripted AI behaviour asset holding editor-set entity ids for the castle, lantern, turret,
 * player offensive turret and player miner, with a castle place time and a start delay. When
 * chosen as a ScriptedAiDefinition's Behaviour, ScriptedAi copies it for each AI on the server.
 */
using Assets.Scripts.Battles.AI;
using Assets.Scripts.Battles.Entities;
using Assets.Scripts.Battles.Entities.EntityHands;
using Assets.Scripts.Battles.Maps;
using Assets.Scripts.Battles.Stats;
using Assets.Scripts.Battles.Teams;
using Assets.Scripts.PlayFab;
using RalneVia;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.Serialization;
using UnityEngine.UI;
using Random = System.Random;

namespace Assets.Scripts.Battles.Players.Ai
{
    [CreateAssetMenu(fileName = "AiShootLaser", menuName = "Data/Ai/AiMinderTutorial")]
    public class AiMinerTutorial : ScriptedAiBehaviour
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
        [SerializeField]
        private EntityId playerMiner;
        [SerializeField]
        private float startDelay;
    }
}

/*
 * On the server, gives each object spawned by the linked SpawnReaction a move direction: the
 * configured default, or this object's own normalized heading. It is offset by velocityOffset and
 * scaled by the velocity stat, then set on the spawned Movement directly and sent to clients
 * through its RPC.
 */
using Assets.Scripts.Battles.BattleData;
using Assets.Scripts.Battles.Entities;
using Assets.Scripts.Battles.Stats;
using RalneVia;
using RalneVia.Utils;
using UnityEngine;
using UnityEngine.Networking;

namespace Assets.Scripts.Battles.Towers.Missiles
{
    public partial class SetVelocityOnSpawn : DJBehaviour
    {
        [SerializeField]
        private SpawnReaction reaction;
        [SerializeField]
        private VelocityType velocityType;
        [SerializeField]
        private float velocityOffset;
        [SerializeField]
        private Vector2 defaultDirection;
        [SerializeField]
        private Stat velocityStat;
        [ComponentRef]
        private StatLoader stats;
        [ComponentRef]
        private Movement movement;

        /// <summary>
        /// Filled by the stat dependency registered in Start, and it must be set before any spawn
        /// reaches OnSpawn.
        /// </summary>
        private StatValue velocity;

        private void OnSpawn(GameObject instance)
        {
            Vector2 dir = defaultDirection;
            switch (velocityType)
            {
                case VelocityType.CopyParent:
                    dir = movement.MoveDirection.normalized;
                    break;
            }

            var moveDirection = Aimer.GetOffsetDirection(dir, velocityOffset) * velocity.Value;
            var targetMovement = instance.GetComponent<Movement>();
            targetMovement.MoveDirection = moveDirection;
            // The assignment covers this process; the RPC carries the same vector to clients.
            targetMovement.RpcSetMoveDirection(moveDirection);
        }

        private void Start()
        {
            stats.Depend(velocityStat, s => velocity = s);
        }

        private void OnEnable()
        {
            // Subscribing and unsubscribing under the same server check keeps the handler attached
            // only where spawns are handled.
            if (NetworkServer.active)
            {
                reaction.OnSpawn += OnSpawn;
            }
        }

        private void OnDisable()
        {
            if (NetworkServer.active)
            {
                reaction.OnSpawn -= OnSpawn;
            }
        }
    }
}

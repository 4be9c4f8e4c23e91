/*
 * Moves the entity on each local physics step at MoveDirection in units per second, after raising
 * a step event and a before-translate event.
 */
using System;
using Assets.Scripts.Utilities.ComponentFiltering;
using RalneVia;
using RalneVia.Utils;
using UnityEngine;
using UnityEngine.Networking;

namespace Assets.Scripts.Battles.Entities {
    [MotionTag]
    public partial class Movement : DJNetworkBehaviour {
        public event Action<float> OnMovementStep;
        public event Action<Vector2> OnBeforeTranslate;

        public Vector2 MoveDirection { get; set; }

        [ComponentRef]
        LocalPhysicsStep physics;

        public void OnPhysicsStep(float dt) {
            OnMovementStep.Fire(dt);
            OnBeforeTranslate.Fire(MoveDirection);

            // E.g. a direction of (2, 0) with dt 0.02 moves 0.04 along x; the handlers above may
            // change MoveDirection first.
            transform.position += (Vector3)MoveDirection * dt;
        }

        /// <summary>
        /// Lets the server push the direction to clients.
        /// </summary>
        [ClientRpc]
        public void RpcSetMoveDirection(Vector2 set) {
            MoveDirection = set;
        }

        void OnEnable() {
            physics.OnPhysicsStep += OnPhysicsStep;
        }

        void OnDisable() {
            physics.OnPhysicsStep -= OnPhysicsStep;
        }
    }
}

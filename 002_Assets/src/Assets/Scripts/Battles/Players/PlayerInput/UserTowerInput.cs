/*
 * Turns left mouse presses and releases into tower or non-tower events for the local player.
 * Update calls GetInput on each button edge. GetInput asks GetHeldTower for the nearest own tower
 * under the cursor and fires the tower event with it. When no tower is found or the UI is being
 * pressed, it fires the other event instead.
 */
using Assets.Scripts.Battles.Entities.Tagging;
using Assets.Scripts.Battles.Teams;
using Assets.Scripts.UI;
using RalneVia;
using UnityEngine;
using System;
using Assets.Scripts.Utilities;
using RalneVia.Utils;

namespace Assets.Scripts.Battles.Players.PlayerInput
{
    public class UserTowerInput : DJBehaviour
    {
        [SerializeField]
        private LayerMask towerPressLayer;
        [SerializeField]
        private Tag towerTag;
        [SerializeField]
        private float collisionRadius = 1f;

        [ComponentRef]
        private UserInputState inputState;

        /// <summary>
        /// The overlap fills at most this many colliders; any beyond seven in the circle are not
        /// considered.
        /// </summary>
        private const int NonAllocSize = 7;
        private Collider2D[] collisionResults = new Collider2D[NonAllocSize];

        public event Action<GameObject> OnTowerPressed;
        public event Action<GameObject> OnTowerReleased;

        public event Action OnOtherPressed;
        public event Action OnOtherReleased;

        private void Update()
        {
            if (Input.GetMouseButtonDown(0))
            {
                GetInput(OnTowerPressed, OnOtherPressed);
            }
            if (Input.GetMouseButtonUp(0))
            {
                GetInput(OnTowerReleased, OnOtherReleased);
            }
        }

        private void GetInput(Action<GameObject> onTower, Action onOther)
        {
            var tower = GetHeldTower();
            // Pressing UI wins even when a tower was found, so such a press never reaches the
            // tower events.
            if (tower == null || inputState.PressingUI)
            {
                onOther.Fire();
            }
            else
            {
                onTower.Fire(tower);
            }
        }

        public GameObject GetHeldTower()
        {
            // A UI raycast hitting a UIBlocker hides every tower from the cursor.
            if (PlayerInput.UIRaycast<UIBlocker>())
            {
                return null;
            }

            var numResults = Physics2D.OverlapCircleNonAlloc(PlayerInput.MousePosition, collisionRadius, collisionResults, (int)towerPressLayer);
            var bestDist = float.PositiveInfinity;
            GameObject tower = null;
            foreach (var result in collisionResults.Slice(numResults))
            {
                var worldPos = (Vector2)result.transform.position;
                // Distance is measured to the collider's offset centre and kept squared, which
                // skips the root without changing the ranking.
                worldPos += result.offset;
                var dist = PlayerInput.MousePosition.SqrDistance(worldPos);
                if (dist < bestDist)
                {
                    var team = result.GetComponent<Team>();
                    var tags = result.GetComponent<EntityTags>();

                    // bestDist moves only for a qualifying own tower, so a closer collider of
                    // another kind does not hide a farther tower.
                    if (team != null && team.Mine && tags && tags.Has(towerTag))
                    {
                        tower = result.gameObject;
                        bestDist = dist;
                    }
                }
            }

            return tower;
        }
    }
}

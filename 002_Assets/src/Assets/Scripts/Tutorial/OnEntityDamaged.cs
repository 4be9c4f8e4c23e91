/*
 * Fires a one-shot tutorial event the first time the entity stored in the tutorial registry under
 * entityId takes damage; the damage amount and direction are ignored.
 */
using Assets.Scripts.Battles.Entities.Healths;
using Assets.Scripts.Utilities;
using UnityEngine;

namespace Assets.Scripts.Tutorial
{
    public class OnEntityDamaged : TutorialReaction
    {
        [SerializeField] private TutorialRegistryId entityId;
        [SerializeField] private EmptyEvent onEntityDamaged;

        private void OnDamaged(float damage, Vector2 direction)
        {
            if (Done)
            {
                return;
            }

            Done = true;
            onEntityDamaged.Invoke();
        }

        private void OnEnable()
        {
            // The registry lookup happens at enable time, so the entity must already be stored
            // under entityId by then.
            Tutorial.Registry[entityId].GetComponent<HealthProxy>().Origin.OnDamageEvt += OnDamaged;
        }

        private void OnDisable()
        {
            Tutorial.Registry[entityId].GetComponent<HealthProxy>().Origin.OnDamageEvt -= OnDamaged;
        }
    }
}

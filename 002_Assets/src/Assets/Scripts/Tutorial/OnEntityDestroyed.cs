/*
 * Fires a one-shot tutorial event when the entity registered under entityId dies, subscribing to
 * its health's death event while enabled.
 */
using Assets.Scripts.Battles;
using Assets.Scripts.Battles.Entities.Healths;
using Assets.Scripts.Utilities;
using UnityEngine;

namespace Assets.Scripts.Tutorial
{
    public class OnEntityDestroyed : TutorialReaction
    {
        [SerializeField] private TutorialRegistryId entityId;
        [SerializeField] private EmptyEvent onEntityDestroyed;

        private void OnDeath()
        {
            if (Done)
            {
                return;
            }

            Done = true;
            onEntityDestroyed.Invoke();
        }

        private void OnEnable()
        {
            Tutorial.Registry[entityId].GetComponent<HealthProxy>().Origin.OnDeathEvt += OnDeath;
        }

        private void OnDisable()
        {
            // While the app is closing the unsubscribe is skipped, so the registered entity and
            // its health are not looked up during shutdown.
            if (!App.Closing)
            {
                Tutorial.Registry[entityId].GetComponent<HealthProxy>().Origin.OnDeathEvt -= OnDeath;
            }
        }
    }
}

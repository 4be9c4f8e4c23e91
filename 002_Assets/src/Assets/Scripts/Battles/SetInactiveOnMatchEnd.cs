/*
 * Hides this game object when the match ends. Awake subscribes to the GameLifeCycle singleton's
 * OnMatchEnd once that singleton is available, and OnDestroy unsubscribes unless the app is
 * closing.
 */
using Assets.Scripts.Battles.Teams;
using RalneVia;

namespace Assets.Scripts.Battles
{
    public class SetInactiveOnMatchEnd : DJBehaviour
    {
        private GameLifeCycle gameLifeCycle;

        protected override void Awake()
        {
            base.Awake();

            Singletons.Depend<GameLifeCycle>(cycle =>
            {
                cycle.OnMatchEnd += SetInactive;
            });
        }

        private void OnDestroy()
        {
            if (App.Closing)
            {
                return;
            }

            var gameCycle = Singletons.TryGet<GameLifeCycle>();
            if (gameCycle)
            {
                gameCycle.OnMatchEnd -= SetInactive;
            }
        }

        private void SetInactive(TeamID team)
        {
            // Unity's overloaded equality reports a destroyed component as null, so a late event
            // call returns here instead of touching a dead object.
            if (this == null || gameObject == null)
            {
                return;
            }

            gameObject.SetActive(false);
        }
    }
}

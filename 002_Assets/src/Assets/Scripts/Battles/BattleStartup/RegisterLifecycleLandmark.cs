using RalneVia;
using UnityEngine;

namespace Assets.Scripts.Battles.BattleStartup
{
    /// <summary>
    /// A landmark of the application's life cycle: sets the application state it stands for.
    /// </summary>
    public class RegisterLifecycleLandmark : DJBehaviour
    {
        [SerializeField] private ApplicationState state;

        public void SetState()
        {
            Singletons.Get<ApplicationLifeCycle>().ForceUpdateState(state);
        }
    }
}

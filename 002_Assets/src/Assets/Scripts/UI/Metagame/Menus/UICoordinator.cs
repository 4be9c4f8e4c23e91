using Assets.Scripts.Battles;
using RalneVia;
using System;

namespace Assets.Scripts.UI.Metagame.Menus {
    /// <summary>
    /// This class is used to coordinate between mutiple UI systems that need
    /// a higher level manager to talk to each other.
    /// </summary>
    public class UICoordinator : DJBehaviour, RalneVia.SingletonSystem.Singleton {
        /// <summary>
        /// Subscribers receive the requested active state and the delay passed to SetTopbarActive;
        /// this class does not apply the change itself.
        /// </summary>
        public Action<bool, float> OnTopBarActiveChanged;
        protected override void Awake() {
            base.Awake();
            Singletons.Register(this);
        }
        
        void OnDestroy() {
            // Removal from the registry is skipped while the app is closing.
            if (!App.Closing) {
                Singletons.Remove<UICoordinator>();
            }
        }

        /// <summary>
        /// Determines whether the top bar will be active.
        /// </summary>
        public void SetTopbarActive(bool active, float delay = 0) {
            // With no subscribers the call does nothing.
            if(OnTopBarActiveChanged != null) OnTopBarActiveChanged(active, delay);
        }

    }
}

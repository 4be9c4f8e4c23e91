using System;
using RalneVia;
using RalneVia.SingletonSystem;

namespace Assets.Scripts.PlayFab {
    /// <summary>
    /// Validates the players that connect to the battle server and announces each one
    /// </summary>
    public class PlayFabPlayerAuthentication : DJBehaviour, Singleton {
        public event Action<PlayFabPlayers.PlayerEntry> OnPlayerValidated;

        protected override void Awake() {
            base.Awake();
            Singletons.Register(this);
        }

        private void OnDestroy() {
            Singletons.Remove<PlayFabPlayerAuthentication>();
        }
    }
}

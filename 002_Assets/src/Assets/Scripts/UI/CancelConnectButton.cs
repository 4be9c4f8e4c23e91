/*
 * Registers itself as the cancel button singleton and destroys itself once the player spawner
 * reports all players spawned. AttemptCancel cancels locally when there is no client or its
 * connection isn't ready. Otherwise it registers Load for message type 52 and sends an empty
 * message of that type. Load records a lifecycle landmark, raises the cancel-connection event,
 * returns to the metagame and destroys the button.
 */
using RalneVia;
using System.Collections.Generic;
using Assets.Scripts.Battles;
using Assets.Scripts.Battles.BattleStartup;
using Assets.Scripts.Loading;
using RalneVia.SingletonSystem;
using UnityEngine;
using UnityEngine.Networking;
using Assets.Scripts.NetworkComms;
using UnityEngine.Networking.NetworkSystem;

namespace Assets.Scripts.UI
{
    public class CancelConnectButton : DJBehaviour, Singleton
    {
        [ComponentRef] private RegisterLifecycleLandmark landmark;

        protected override void Awake()
        {
            base.Awake();
            Singletons.Register<CancelConnectButton>(this);
            Singletons.Depend<PlayerSpawner>(spawner =>
            {
                //Destroying button or sliding off page will break it if players have already loaded.
                if (this == null)
                    return;

                spawner.OnAllPlayersSpawned.Event += () =>
                {
                    Destroy(gameObject);
                };
            });
        }

        private void OnDestroy()
        {
            if (App.Closing)
                return;

            CancelConnectButton button = Singletons.Get<CancelConnectButton>();

            // Removes the registration only if it still refers to this instance.
            if (button == this)
                Singletons.Remove<CancelConnectButton>();
        }

        public void Load(NetworkMessage message)
        {
            landmark.SetState();

            Singletons.Get<ApplicationLifeCycle>().OnCancelConnection.Invoke();

            ClientConnectionManager.CancelBattleLoadMetagame();

            Destroy(gameObject);
        }

        public void AttemptCancel()
        {
            if (NetworkingManager.Instance.client == null || !NetworkingManager.Instance.client.connection.isReady)
            {
                // Load does not read its message, so null is passed for the local path.
                Load(null);
                return;
            }

            NetworkManager.singleton.client.RegisterHandler(52,
                Load);

            NetworkManager.singleton.client.Send(52,
                new EmptyMessage());
        }
    }
}

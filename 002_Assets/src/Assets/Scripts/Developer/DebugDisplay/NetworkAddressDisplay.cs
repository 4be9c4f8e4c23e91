/*
 * In debug builds, shows and logs either this client's IP address or, for the server choice, the
 * manager's network address after each client connection.
 */
using Assets.Scripts.NetworkComms;
using UnityEngine;

namespace Assets.Scripts.Developer.DebugDisplay {

    public class NetworkAddressDisplay : FormatDisplay {

        [SerializeField]
        NetworkConnection displayWho;

        void OnEnable() {

            if (Debug.isDebugBuild) {
                switch (displayWho) {
                    case NetworkConnection.Client:
                        // The client address is available at once, so it is shown immediately.
                        LogInfo("Network Address: %", Network.player.ipAddress);
                        SetFormatText(Network.player.ipAddress);
                        break;
                    case NetworkConnection.Server:
                        var manager = (NetworkingManager)NetworkingManager.singleton;
                        if (manager == null) {
                            SetFormatText("n/a");
                        } else {
                            // The address is written only when a client connects; until then the
                            // label keeps its template text.
                            manager.OnClientConnectedEvent.Event += () => {
                                // A null address shows the literal "null" instead of formatting
                                // it.
                                if (manager.networkAddress == null) {
                                    SetFormatText("null");
                                    return;
                                }

                                LogInfo("Server Address: %", manager.networkAddress);
                                SetFormatText(manager.networkAddress);
                            };
                        }

                        break;
                }
            }

        }

    }
}

/*
 * On the server only, reads the game-mode id from PlayFabServerSettings in Start and passes it to
 * the GameModeSync on the same object, which then fires its decision event.
 */
using Assets.Scripts.PlayFab;
using RalneVia;
using UnityEngine.Networking;

namespace Assets.Scripts.Battles.MatchManagement.GameModes
{
    public class GameModeSyncServer : DJBehaviour
    {
        [ComponentRef] private GameModeSync sync;

        private void Start()
        {
            if (NetworkServer.active)
            {
                var settings = PlayFabServerSettings.Instance;
                sync.Set(settings.GameMode);
            }
        }
    }
}

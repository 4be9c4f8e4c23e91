/*
 * On the server, waits for the game mode to be decided. In campaign mode it stores the tutorial
 * index clients send on message 51 and counts validated players. Once that count reaches the
 * mode's player total, it selects the index in CampaignData on the same object and fires the
 * selection. In any other mode, message 51 only logs an error.
 */
using Assets.Scripts.Battles.MatchManagement.GameModes;
using Assets.Scripts.PlayFab;
using RalneVia;
using UnityEngine;
using UnityEngine.Networking;

namespace Assets.Scripts.Metagame.Campaign.Selection
{
    public class CampaignSyncServer : DJBehaviour
    {
        [SerializeField] GameMode campaignGameMode;
        [SerializeField] PlayFabPlayerAuthentication authentication;
        [ComponentRef] private CampaignData data;

        /// <summary>
        /// Holds the last index received. It stays 0 if validation completes before any message
        /// arrives.
        /// </summary>
        private int requestedLevel;
        private int playersValidated;

        private void Start()
        {
            if (NetworkServer.active)
            {
                Singletons.Depend<GameModeSync>(g =>
                {
                    g.OnGameModeDecided.Event += mode =>
                    {
                        if (mode == campaignGameMode)
                        {
                            NetworkServer.RegisterHandler(51, CampaignSelected);
                            authentication.OnPlayerValidated += PlayerValidated;
                        }
                        else
                        {
                            NetworkServer.RegisterHandler(51, CampaignSelectedButNotCampaign);
                        }
                    };
                });
            }
        }

        private void CampaignSelectedButNotCampaign(NetworkMessage netMsg)
        {
            this.LogError("Received campaign network message but the server's game mode is not set to campaign!");
        }

        private void PlayerValidated(PlayFabPlayers.PlayerEntry player)
        {
            playersValidated++;
            // With Players set to 1, the first validation triggers. Unsubscribing stops later
            // validations from selecting again.
            if (playersValidated >= campaignGameMode.Players)
            {
                authentication.OnPlayerValidated -= PlayerValidated;
                LogDebug("Campaign request complete! Starting level '%'", requestedLevel);
                // Set clamps the index to the collection's range before LoadCampaign fires the
                // selection.
                data.Set(requestedLevel);
                data.LoadCampaign();
            }
            
        }

        private void CampaignSelected(NetworkMessage netMsg)
        {
            var msg = netMsg.ReadMessage<CampaignSyncMessage>();
            requestedLevel = msg.ID;
        }
    }
}

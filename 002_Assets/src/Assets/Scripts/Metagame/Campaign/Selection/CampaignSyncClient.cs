/*
 * On a client in the campaign game mode, sends the selected tutorial's position in campaignList to
 * the server. The server can then pick the same tutorial. Nothing is sent without a selection or
 * in another mode.
 */
using Assets.Scripts.Battles.MatchManagement.GameModes;
using RalneVia;
using UnityEngine;
using UnityEngine.Networking;

namespace Assets.Scripts.Metagame.Campaign.Selection
{
    public class CampaignSyncClient : DJBehaviour
    {
        [SerializeField] private GameMode campaignGameMode;
        [SerializeField] private Tutorial.TutorialCollection campaignList;

        private void Start()
        {
            if (NetworkClient.active)
            {
                Tutorial.TutorialId campaign = Singletons.Get<CampaignData>().Campaign;

                if (campaign == null)
                {
                    return;
                }

                GameMode gameMode = Singletons.Get<GameModeSync>().GameMode;
                if (gameMode == campaignGameMode)
                {
                    int id = this.campaignList.IndexOf(campaign);
                    // 51 is the message id CampaignSyncServer registers its handlers under; both
                    // sides must use the same number.
                    NetworkManager.singleton.client.Send(51, new CampaignSyncMessage(id));
                }
            }
        }
    }
}

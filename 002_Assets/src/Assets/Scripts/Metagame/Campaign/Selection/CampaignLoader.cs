/*
 * When CampaignData announces a selection, the server sets the battle map by the chosen tutorial's
 * map name once MapSelector is available; clients ignore it. CampaignData must be registered
 * before Start.
 */
using Assets.Scripts.Battles.Maps;
using RalneVia;
using UnityEngine.Networking;

namespace Assets.Scripts.Metagame.Campaign.Selection
{
    public class CampaignLoader : DJBehaviour
    {
        private void Start()
        {
            CampaignData data = Singletons.Get<CampaignData>();
            data.OnCampaignSelected.Event += CampaignSelected;
        }

        private void CampaignSelected(Tutorial.TutorialId campaign)
        {
            if (NetworkServer.active)
            {
                Singletons.Depend<MapSelector>(s =>
                {
                    s.ServerSetMap(campaign.Map.name);
                });
            }
        }
    }
}

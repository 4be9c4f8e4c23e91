/*
 * Instantiates a copy of each campaign announced by the CampaignData singleton's selection event,
 * from Start onward.
 */
namespace Assets.Scripts.Battles
{
    using Assets.Scripts.Metagame.Campaign.Selection;
    using RalneVia;

    public class CampaignSpawner : DJBehaviour
    {
        private void Start()
        {
            CampaignData currentCampaign = this.Singletons.Get<CampaignData>();
            currentCampaign.OnCampaignSelected.Event += campaign => Instantiate(campaign);
        }
    }
}

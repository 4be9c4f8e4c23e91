/*
 * Builds a fresh ResetCampaignAction on each DoReset call and hands it to the MetagameSystem
 * singleton reference, which executes it.
 */
using RalneVia;
using RalneVia.DJLogging;
using HeliumMetagame.Actions.DevActions;
using UnityEngine;

namespace Assets.Scripts.Metagame.DeveloperCheats
{
    public class ResetCampaign : DJBehaviour
    {
        [SingletonRef]
        private MetagameSystem meta;

        public void DoReset()
        {
            var a = new ResetCampaignAction();
            meta.ExecuteAction(a);
        }
    }
}

/*
 * Once the metagame player has loaded, registers the player's campaign level as the replacement
 * for one localization placeholder and an empty string for the other. The load listener is
 * attached only while the component is enabled.
 */
using Assets.External.Localization.Scripts.Localization.Core;
using Assets.External.Localization.Scripts.Localization.Data;
using RalneVia;

using HeliumMetagame.DataModels;
using UnityEngine;

namespace Assets.Scripts.Metagame.Campaign
{
    public class CampaignTutorialLocalization : DJBehaviour
    {

        [SerializeField]
        PlaceholderId numTutorialsCompletedId;

        [SerializeField]
        PlaceholderId maxNumTutorialsId;

        LocalizationManager localization;

        void PlayerLoaded(Player player)
        {

            this.localization = Singletons.Get<LocalizationManager>();
            var campaignProgressNumber = player.UserReadOnlyData.CampaignLevel.Value;

            this.localization.RegisterReplacement(this.numTutorialsCompletedId, campaignProgressNumber);
            this.localization.RegisterReplacement(this.maxNumTutorialsId, () => string.Empty);

        }

        private void OnEnable()
        {
            ClientPlayerLoader.OnPlayerLoaded += PlayerLoaded;
        }

        private void OnDisable()
        {
            ClientPlayerLoader.OnPlayerLoaded -= PlayerLoaded;
        }
    }
}

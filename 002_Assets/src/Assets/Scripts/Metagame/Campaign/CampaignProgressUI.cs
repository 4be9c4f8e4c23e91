/*
 * Shows tutorial progress while tutorials are forced and unfinished: a fill bar plus a localized
 * text holding the current and maximum levels. Outside that state it hides the tutorial object and
 * re-shows the normal ones. Start reads the maximum level from CampaignTutorialProgress and binds
 * to the loaded player's campaign level. It applies the level once and then again on each change;
 * OnDestroy removes that listener by its handle.
 */
using HeliumMetagame.DataModels;
using UnityEngine;
using UnityEngine.UI;
using Assets.External.Localization.Scripts.Localization.Components;
using Assets.External.Localization.Scripts.Localization.Data;
using Assets.External.Localization.Scripts.Localization.Core;
using Assets.Scripts.Developer;
using RalneVia;

namespace Assets.Scripts.Metagame.Campaign
{
    public partial class CampaignProgressUI : DJBehaviour
    {
        [SerializeField] private Image progressBar;
        /// <summary>
        /// Kept so OnDestroy can remove the change listener registered under progressChangeEvent.
        /// </summary>
        private DInt dProgress;
        private int progressChangeEvent;
        private int maxTutorialLevel;

        [SerializeField]
        private LocalizedTextSetter ratioTextSetter;

        [SerializeField]
        private PlaceholderId firstNumber;

        [SerializeField]
        private PlaceholderId secondsNumber;

        [SerializeField]
        private DeveloperOption forceTutorials;

        [SerializeField]
        private GameObject objectToEnableDuringTutorial;

        [SerializeField]
        private GameObject[] objectsToDisableDuringTutorial;

        [SingletonRef]
        private LocalizationManager localizationManager;

        private void Start()
        {
            var campaignTutorialProgress = Singletons.Get<CampaignTutorialProgress>();
            this.maxTutorialLevel = campaignTutorialProgress.MaxTutorialLevel;

            // The metagame player must already be loaded by ClientPlayerLoader when Start runs.
            this.dProgress = ClientPlayerLoader.Player.UserReadOnlyData.CampaignLevel.Value;

            HandleProgress(this.dProgress.Value);
            this.progressChangeEvent = this.dProgress.OnChangedValue.Add(HandleProgress, this);
        }

        private void HandleProgress(int progress)
        {
            // With 7 tutorials MaxTutorialLevel is 6, so progress 3 gives a fill of 0.5 and the
            // texts 3 and 6. Progress 6, or forceTutorials turned off, takes the else branch.
            if (progress < maxTutorialLevel && this.forceTutorials.Value)
            {
                var ratio = progress / (float)this.maxTutorialLevel;
                progressBar.fillAmount = ratio;

                LocalizeProgress(progress);

                this.objectToEnableDuringTutorial.SetActive(true);

                foreach (var item in this.objectsToDisableDuringTutorial)
                {
                    item.SetActive(false);
                }
            }
            else
            {
                this.objectToEnableDuringTutorial.SetActive(false);

                foreach (var item in this.objectsToDisableDuringTutorial)
                {
                    item.SetActive(true);
                }
            }

        }

        private void LocalizeProgress(int currentProgress)
        {
            // The lambdas run whenever the setter refreshes. currentProgress is fixed for this
            // call, while maxTutorialLevel is read from the field at that moment. N0 is the .NET
            // format for whole numbers with group separators.
            this.ratioTextSetter.LocalPlaceholderMap[this.firstNumber] = () =>
               this.localizationManager.GetLocalizedStringFromNumber(currentProgress, "N0");

            this.ratioTextSetter.LocalPlaceholderMap[this.secondsNumber] = () =>
               this.localizationManager.GetLocalizedStringFromNumber(maxTutorialLevel, "N0");

            this.ratioTextSetter.OnUpdateLocalization();
        }

        private void OnDestroy()
        {
            // dProgress is still null if the object is destroyed before Start ran.
            if (this.dProgress != null)
            {
                this.dProgress.OnChangedValue.Remove(this.progressChangeEvent);
            }
        }
    }
}

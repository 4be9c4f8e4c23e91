/*
 * Shows progress toward the planet crate. UpdateUI reads the player's win count and the configured
 * requirement, fills the progress bar and win counter, and, once enough wins exist, swaps the
 * counter for a claim button with highlighted visuals. Claiming executes PlanetCrateAction,
 * records the earned crate, opens it through the CrateOpener and refreshes the UI. The UI is
 * refreshed only in Start and after a claim.
 */
using Assets.External.Localization.Scripts.Localization.Components;
using Assets.External.Localization.Scripts.Localization.Data;
using Assets.Scripts.Metagame.Crates;
using Assets.Scripts.Utilities;
using RalneVia;
using HeliumMetagame.Actions;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Metagame.Lootboxes
{
    public partial class PlanetCrate : DJBehaviour
    {

        [SerializeField] private ThemedButton themedButton;
        [SerializeField] private Image progressBarImage;
        [SerializeField] private LocalizedTextSetter winCounterText;
        [SerializeField] private PlaceholderId planetCurrentWinsId;
        [SerializeField] private PlaceholderId planetRequiredWinsId;
        /// <summary>
        /// This one name is used both for the BI record and for opening the crate.
        /// </summary>
        [SerializeField] private string crateId = "PlanetCrate";
        [SerializeField] private GameObject claimButtonRoot;
        [SerializeField] private GameObject winCounterRoot;

        [Space]
        [Header("UI References")]
        [SerializeField] private Image backing;
        [SerializeField] private Image crateImage;
        [SerializeField] private GameObject highlightBar;
        [SerializeField] private GameObject highlightShadow;
        
        [Header("Sprite References")]
        [SerializeField] private Sprite normalCrate;
        [SerializeField] private Sprite highlightCrate;
        [SerializeField] private Sprite normalBackingSprite;
        [SerializeField] private Sprite highlightBackingSprite;

        /// <summary>
        /// Tracks whether the highlights are on, so UpdateUI swaps sprites only when the state
        /// changes. Awake starts it off.
        /// </summary>
        private bool inUnlockState;
	
        protected override void Awake()
        {
            base.Awake();
            TurnHighlightsOff();
        }

        public void OnClaimButtonClicked()
        {
            Singletons.Get<MetagameSystem>().ExecuteAction(new PlanetCrateAction());
            Singletons.Get<BIManager>().RecordCrateEarned(crateId);
            Singletons.Get<CrateOpener>().OpenCrates(crateId);
            UpdateUI();
        }

        private void UpdateUI()
        {
            var player = ClientPlayerLoader.Player;
            var currentWins = player.UserReadOnlyData.PlanetCrateProgress.Value.Value;
            var neededWins = player.TitleData.Config.PlanetCrateWinRequirement;

            // The closures capture the values read now, so the counter changes only when UpdateUI
            // runs again.
            winCounterText.LocalPlaceholderMap[planetCurrentWinsId] = () => currentWins;
            winCounterText.LocalPlaceholderMap[planetRequiredWinsId] = () => neededWins;
            winCounterText.OnUpdateLocalization();

            // Example: 3 of 5 wins gives 0.6, and 7 of 5 clamps to 1. Zero or negative wins give 0
            // without dividing. A requirement of 0 with positive wins divides to infinity, which
            // Clamp01 turns into 1.
            var progressPercentage = currentWins > 0 ? Mathf.Clamp01((float)currentWins / neededWins) : 0;
            progressBarImage.fillAmount = progressPercentage;
            
            // The claim becomes available when wins equal the requirement. Below that, the button
            // is also made non-interactable and the counter is shown instead.
            var shouldActivateClaimButton = currentWins >= neededWins;
            claimButtonRoot.SetActive(shouldActivateClaimButton);
            themedButton.interactable = shouldActivateClaimButton;
            winCounterRoot.SetActive(!shouldActivateClaimButton);

            if (shouldActivateClaimButton)
            {
                if (!inUnlockState)
                {
                    TurnHighlightsOn();
                }
            }
            else
            {
                if (inUnlockState)
                {
                    TurnHighlightsOff();
                }
            }
        }

        private void TurnHighlightsOn()
        {
            inUnlockState = true;
            backing.sprite = highlightBackingSprite;
            highlightBar.SetActive(true);
            highlightShadow.SetActive(true);
            crateImage.sprite = highlightCrate;
        }
        
        private void TurnHighlightsOff()
        {
            inUnlockState = false;
            backing.sprite = normalBackingSprite;
            highlightBar.SetActive(false);
            highlightShadow.SetActive(false);
            crateImage.sprite = normalCrate;
        }

        private void Start()
        {
            UpdateUI();
        }
    }
}

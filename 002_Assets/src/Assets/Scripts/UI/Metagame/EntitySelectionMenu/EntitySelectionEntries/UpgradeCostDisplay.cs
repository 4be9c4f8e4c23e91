/*
 * Drives an entity's upgrade button. It works out the gold and card cost of the next level and
 * shows the gold cost. It enables the button only when the player has enough cards and the level
 * is below the length of all three stat tables. EntitySet subscribes to the entity's level, so a
 * level change recomputes the costs in UpdateCostDisplay, which then calls UpdateAffordability;
 * coin changes call UpdateAffordability directly. Pressing the button checks cards and then gold,
 * and invokes the configured OnPress event only if both pass.
 */
using System;
using Assets.External.Localization.Scripts.Localization.Components;
using Assets.External.Localization.Scripts.Localization.Core;
using Assets.External.Localization.Scripts.Localization.Data;
using Assets.Scripts.Battles.Stats;
using Assets.Scripts.Funding;
using Assets.Scripts.Metagame;
using Assets.Scripts.UI.Tooltip;
using RalneVia;
using RalneVia.Utils;
using HeliumMetagame.DataModels;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Utilities;
using HeliumMetagame.DataModels.Entities;

namespace Assets.Scripts.UI.Metagame.EntitySelectionMenu.EntitySelectionEntries {
    /// <summary>
    /// Serializable bundle of colours, sprite and press event for a button state;
    /// UpgradeCostDisplay reads only OnPress from it.
    /// </summary>
    [Serializable]
    public class EntityButtonState {
        [SerializeField] private Color buttonColor;
        [SerializeField] private Color textColor;
        [SerializeField] private Sprite buttonImage;
        [SerializeField] private EmptyEvent onPress;
        public Color ButtonColor => buttonColor;
        public Color TextColor => textColor;
        public EmptyEvent OnPress => onPress;
        public Sprite ButtonImage => buttonImage;
    }
    public partial class UpgradeCostDisplay : DJBehaviour {
        private bool canUpgrade = false;
        [SerializeField] private Button button;
        [Tooltip("Upgrade button text element")]
        [SerializeField] private TextMeshProUGUI labelText;
        [SerializeField] private EntitySelectionEntry entry;
        [SerializeField] private Stat upgradeCostStat;
        [SerializeField] private Stat upgradeCardCostStat;
        [SerializeField] private Stat upgradeXpStat;
        [SerializeField] private LocalizedTextSetter costDisplay;
        [SerializeField] private PlaceholderId upgradeCost;
        [SerializeField] private ContentId notEnoughCardsId;
        [SerializeField] private ContentId notEnoughCardsSingularId;
        [SerializeField] private TextTooltipTemplate tooltipTemplate;
        [SerializeField] private EntityButtonState canAfford;
        [SerializeField] private GameObject notEnoughCardsTooltipHitzone;
        [SerializeField] private GameObject maxLevelIndicator;
        /// <summary>
        /// Level counter of the current entity's player data, kept so its listener can be removed
        /// when another entity is set; null until an entity with data arrives.
        /// </summary>
        private DInt level = null;
        private StatsWrapper costs;
        private StatsWrapper cardCosts;
        /// <summary>
        /// Handle returned by level.OnChanged.Add, needed to remove that listener later.
        /// </summary>
        private int updateCallback;
        /// <summary>
        /// Gold and card cost of level+1, cached by UpdateCostDisplay and read by the checks, the
        /// cost text and the tooltip.
        /// </summary>
        private int currentCost;
        private int currentCardCost;
        [ComponentRef] private FundsChecker fundChecker;

        /// <summary>
        /// Cleanup actions run from OnDestroy, such as removing the coin listener added in Awake.
        /// </summary>
        private event Action onDestroy;

        public EntitySelectionEntry EntityEntry => entry;

        /// <summary>
        /// Subscribes EntitySet to the new entry's player-data event, so EntitySet runs when that
        /// entry receives its data.
        /// </summary>
        public void OverrideEntry(EntitySelectionEntry entry) {
            this.entry = entry;
            UpdateEntry();
        }

        private void UpdateEntry() {
            entry.OnPlayerDataSet.Event += EntitySet;
        }
    
        protected override void Awake() {
            base.Awake();
            if(entry != null) {
                UpdateEntry();
            }
            // Coin changes re-check affordability; the handle is captured so OnDestroy can
            // unsubscribe.
            DInt coins = ClientPlayerLoader.Player.SoftCurrency;
            int updateAffordability = coins.OnChanged.Add(UpdateAffordability, this);
            onDestroy += () => coins.OnChanged.Remove(updateAffordability);
        }

        /// <summary>
        /// Updates are skipped while the component is inactive, so enabling it recomputes the
        /// costs.
        /// </summary>
        void OnEnable() {
            UpdateCostDisplay();
        }

        private void EntitySet(EntityItem entityData) {
            // Detaches from the previous level first, so only the current entity's level triggers
            // updates.
            if (level != null) {
                level.OnChanged.Remove(updateCallback);
            }
            if (entry.Data == null || entityData == null) {
                return;
            }
            costs = entry.Data.GlobalStats.Get(upgradeCostStat);
            cardCosts = entry.Data.GlobalStats.Get(upgradeCardCostStat);
            level = entityData.CustomData.Level;
            updateCallback = level.OnChanged.Add(UpdateCostDisplay, this);
            // The cost text reads currentCost lazily, so each later OnUpdateLocalization shows the
            // latest value.
            this.costDisplay.AddReplacementAndUpdate(upgradeCost, () => currentCost);
            // While inactive, the first cost update is left to OnEnable.
            if(!isActiveAndEnabled) {return;}
            UpdateCostDisplay();
        }

        private void UpdateCostDisplay() {
            if(entry == null || entry.Data == null || level == null || !isActiveAndEnabled) {
                return;
            }
            // Costs are read for the next level: at level 3 the tables are read at level 4. The
            // gold cost is truncated by the cast, and the card cost is rounded.
            currentCost = (int)costs.ByLevel(level.Value + 1);
            currentCardCost = Mathf.RoundToInt(cardCosts.ByLevel(level.Value + 1));
            costDisplay.OnUpdateLocalization();
            UpdateAffordability();
        }
        
        public void UpdateAffordability() {
            if(entry == null || entry.Data == null || entry.Data.PlayerData == null || !isActiveAndEnabled){ return;}
            canUpgrade = true;
            // One use is held back from the remaining uses: 11 uses against a card cost of 10
            // passes (10 >= 10), while 10 uses fails (9 >= 10).
            canUpgrade &= entry.Data.PlayerData.RemainingUses.Value-1 >= currentCardCost;
            // The level must be below each table's length, so a next-level entry exists in every
            // table.
            canUpgrade &= entry.Data.PlayerData.CustomData.Level.value < entry.Data.GlobalStats.Get(upgradeCostStat).Length;
            canUpgrade &= entry.Data.PlayerData.CustomData.Level.value < entry.Data.GlobalStats.Get(upgradeCardCostStat).Length;
            canUpgrade &= entry.Data.PlayerData.CustomData.Level.value < entry.Data.GlobalStats.Get(upgradeXpStat).Length;
            
            button.interactable = canUpgrade;
            // The not-enough-cards hitzone appears only when gold suffices but cards do not;
            // passing false keeps the funds check from showing a prompt.
            notEnoughCardsTooltipHitzone.SetActive(CheckForFunds(false) && !CheckIfHasCards());
            // Max level is judged by the gold-cost table alone: once the level reaches its length,
            // the button is hidden and the max-level indicator is shown.
            var isNotMaxLevel = entry.Data.PlayerData.CustomData.Level.value < entry.Data.GlobalStats.Get(upgradeCostStat).Length;
            button.gameObject.SetActive(isNotMaxLevel);
            maxLevelIndicator.SetActive(!isNotMaxLevel);
        }

        private void AttemptPurchase() {
            // Cards are checked first; because of &&, the funds check, which may show a prompt,
            // runs only when the cards suffice.
            if (CheckIfHasCards() && CheckForFunds(true)) {
                canAfford.OnPress.Invoke();
            }
        }

        private void OnDestroy() {
            onDestroy.Fire();
        }

        public void Press() {
            AttemptPurchase();
        }

        public void CheckInabilityReason() {
            var hasCards = CheckIfHasCards();
            if(!hasCards) {
                Debug.Log("They did not have enough cards for the upgrade.");
            } else {
                // With enough cards, the funds check runs with its prompt enabled.
                CheckForFunds();
            }
        }

        private bool CheckIfHasCards() {
            var result = false;
            if(entry.Data == null || !isActiveAndEnabled) {
                return false;
            }
            if(entry.Data.PlayerData.RemainingUses.Value - 1 >= currentCardCost) {
                result = true;
            }
            return result;
        }

        private bool CheckForFunds(bool displayPrompt = true) {
            if (entry.Data == null || !isActiveAndEnabled) return false;
            // ReCheckUpgradability is handed to the funds checker as its callback; when it is
            // invoked, it refreshes affordability and presses again.
            return fundChecker.CheckIfHasEnoughFunds(currentCost, FundingType.Gold, ReCheckUpgradability, displayPrompt);
        }

        public void ReCheckUpgradability() {
            UpdateAffordability();
            Press();
        }

        public void ShowNotEnoughCardsTooltip() {
            Singletons.Depend<TooltipManager>((manager) => {
                // The text and count are set on a clone, leaving the serialized template as it
                // was.
                TextTooltipTemplate newTooltip = (TextTooltipTemplate)tooltipTemplate.Clone();

                // Missing cards count the same one-use reserve: a cost of 10 with 7 remaining uses
                // gives 10 - 6 = 4 and the plural text, while a result of 1 or less uses the
                // singular text.
                int cardsLeftToPurchase = currentCardCost - (entry.Data.PlayerData.RemainingUses.Value - 1);
                if (cardsLeftToPurchase > 1) {
                    newTooltip.TextContent = notEnoughCardsId;
                    newTooltip.PlaceholderId = PlaceholderId.Dynamic;
                    newTooltip.placeholderValue = cardsLeftToPurchase;
                }else {
                    newTooltip.TextContent = notEnoughCardsSingularId;
                }

                manager.Show(
                    notEnoughCardsTooltipHitzone.transform.position,
                    newTooltip,
                    TooltipAlignment.TOP
                );
            });
        }
    }
}

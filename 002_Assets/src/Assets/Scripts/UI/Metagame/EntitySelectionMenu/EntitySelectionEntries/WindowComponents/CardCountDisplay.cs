/*
 * Shows how many copies of an entity card the player owns against how many the next level needs,
 * as a text, a fill bar and an arrow sprite. The owning selection entry triggers it through two
 * events: new entity data and new player-owned item. When an item is present, changes to its
 * remaining uses and level also redraw through UpdateCard. UpdateCard picks one of three states:
 * not yet unlocked, next level has a cost, or no further level.
 */
using Assets.External.Localization.Scripts.Localization.Components;
using Assets.External.Localization.Scripts.Localization.Data;
using Assets.Scripts.Battles.Entities.Data;
using Assets.Scripts.Battles.Stats;
using RalneVia;
using HeliumMetagame.DataModels;
using HeliumMetagame.DataModels.Entities;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Metagame.EntitySelectionMenu.EntitySelectionEntries.WindowComponents {
    public partial class CardCountDisplay : DJBehaviour {
        [SerializeField] private LocalizedTextSetter cardCountText;
        [FormerlySerializedAs("cardCountBar")] [SerializeField] private Image _cardCountBar;
        /// <summary>
        /// When this image is assigned it takes the fill amount in place of the main bar, while the
        /// main bar still takes the sprite swaps.
        /// </summary>
        [SerializeField] private Image _cardCountBarFillOverride;
        [SerializeField] private Image arrow;
        [SerializeField] private GameObject display;

        [SerializeField] private Stat updateCardCost;

        [SerializeField] private PlaceholderId ownedCards;
        [SerializeField] private PlaceholderId neededCards;

        [SerializeField] private Sprite upgradableArrow;
        [SerializeField] private Sprite nonUpgradableArrow;
        [SerializeField] private Sprite upgradableBar;
        [SerializeField] private Sprite nonUpgradableBar;

        [ComponentRef] EntitySelectionEntry entry;

        EntityItem entityItem;

        private void SetBarFill(float value)
        {
            if (_cardCountBarFillOverride != null)
            {
                _cardCountBarFillOverride.fillAmount = value;
            }
            else
            {
                _cardCountBar.fillAmount = value;
            }
        }

        private void SetBarSprite(Sprite sprite)
        {
            _cardCountBar.sprite = sprite;
        }

        protected override void Awake()
        {
            base.Awake();
            // Subscribing here means the display only reacts to events raised after Awake has run.
            entry.OnSet.Event += OnEntitySet;
            entry.OnPlayerDataSet.Event += OnPlayerDataSet;
        }

        /// <summary>
        /// Moves the change subscriptions from the previous item to the new one, so only the
        /// current item's use count and level cause redraws. A null item hides the display and
        /// leaves nothing subscribed.
        /// </summary>
        private void OnPlayerDataSet(EntityItem newEntity)
        {
            if (entityItem != null) {
                entityItem.RemainingUses.OnChanged.UnityEvt -= UpdateCard;
                entityItem.CustomData.Level.OnChanged.UnityEvt -= UpdateCard;
            }
            display.SetActive(newEntity != null);
            entityItem = newEntity;
            if (newEntity == null) { return; }
            entityItem.RemainingUses.OnChanged.UnityEvt += UpdateCard;
            entityItem.CustomData.Level.OnChanged.UnityEvt += UpdateCard;
            UpdateCard();
        }

        private void OnEntitySet(Entity entity) {
            // Shop entries show the count even without an owned item, so UpdateCard then works
            // with zero owned cards.
            if(entry.InShop) {
                display.SetActive(true);
                UpdateCard();
            }
        }

        private void UpdateCard()
        {
            // The owned count is remaining uses minus one. For example, 6 remaining uses shows 5
            // owned, and no item shows 0.
            int amountOwned = entityItem != null ? entityItem.RemainingUses.Value - 1 : 0;
            cardCountText.LocalPlaceholderMap[ownedCards] = () => amountOwned;

            entry.Data.GlobalStats.TryGetValue(updateCardCost, out var stats);
            if (entry.Data.PlayerData == null)
            {
                //card count for level 2, the next level after unlocking
                var totalFloat = entry.Data.GlobalStats.ByLevel(updateCardCost, 2);
                
                // Before unlocking, the bar stays empty, while the text and arrow still compare
                // against the level 2 cost.
                SetBarFill(0);
                cardCountText.AddReplacementAndUpdate(neededCards, () => Mathf.RoundToInt(totalFloat));
                if (amountOwned >= totalFloat)
                {
                    arrow.sprite = upgradableArrow;
                    SetBarSprite(upgradableBar);
                }
                else
                {
                    arrow.sprite = nonUpgradableArrow;
                    SetBarSprite(nonUpgradableBar);
                }
            } else if (stats.Length > entry.Data.PlayerData.CustomData.Level.Value+1)
            {
                // Reached when the cost stat has an entry for the next level. For example, level 1
                // needs a stat Length above 2 to read the cost for level 2.
                var totalFloat = entry.Data.GlobalStats.ByLevel(updateCardCost, entry.Data.PlayerData.CustomData.Level.Value+1);
                
                // A zero cost is replaced by 1 so the fill division below has a nonzero divisor,
                // and the text then shows 1 needed.
                if (totalFloat == 0)
                {
                    LogWarning("Card cost total was 0 for % level %", entry.Data.ID, entry.Data.PlayerData.CustomData.Level.Value+1);
                    totalFloat =1;
                }

                // This is float division. For example, 5 owned against a cost of 10 gives half a
                // bar, and a surplus above the cost gives a value over 1, which the Image clamps.
                SetBarFill(amountOwned / totalFloat);
                cardCountText.AddReplacementAndUpdate(neededCards, () => Mathf.RoundToInt(totalFloat));
                if (amountOwned >= totalFloat)
                {
                    arrow.sprite = upgradableArrow;
                    SetBarSprite(upgradableBar);
                }
                else
                {
                    arrow.sprite = nonUpgradableArrow;
                    SetBarSprite(nonUpgradableBar);
                }
            }
            else
            {
                // With no cost for a further level, the bar shows full, the needed count shows a
                // dash, and the arrow always shows the non-upgradable sprite.
                SetBarFill(1);
                cardCountText.AddReplacementAndUpdate(neededCards, () => "-");
                arrow.sprite = nonUpgradableArrow;
                SetBarSprite(nonUpgradableBar);
            }
        }
    }
}

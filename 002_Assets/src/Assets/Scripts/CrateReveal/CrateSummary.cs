/*
 * Builds a summary of up to MAX_CARDS cards from instances pooled in Awake. SummarizeCrate hides
 * and then animates the "you found" header. It fills slots with every currency grant first and
 * item grants after, so unlike the reveal screen it does not filter currencies. A coroutine then
 * animates the filled cards in one after another and flips them one at a time, waiting for each
 * flip tween to finish. DeactivateCards, DeactivateUI and HideCardBursts are separate public steps
 * for tearing the display down.
 */
using System.Collections;
using System.Collections.Generic;
using RalneVia;
using HeliumMetagame.Actions;
using HeliumMetagame.DataModels;
using HeliumMetagame.DataModels.Entities;
using DG.Tweening;
using Assets.External.Localization.Scripts.Localization.Components;
using Assets.External.Localization.Scripts.Localization.Data;
using Assets.External.Localization.Scripts.Localization.Core;
using UnityEngine;
using Assets.Scripts.UI.RarityMapping;
using Assets.Scripts.UI;
using Assets.Scripts.Metagame;
using Assets.Scripts.Battles.Entities.Data;
using Asset.Scripts.CrateReveal;

namespace Assets.Scripts.CrateReveal
{
    public partial class CrateSummary : DJBehaviour
    {
        #region Inspector Exposed
        [Space]
        [Header("Sprites")]
        [SerializeField] private CurrencyIconMapping currencyIconMapping;
        [SerializeField] private RarityFrameMapping frameMapping;
        [SerializeField] private GameObject cardPrefab;
        [SerializeField] private GameObject container;
        [SerializeField] private GameObject summaryRoot;
        /// <summary>
        /// Filled once in Awake; the same instances are reused for every summary.
        /// </summary>
        private List<GameObject> objectsCreated = new List<GameObject>();


        [Space]
        [Header("Localization")]
        [SerializeField] private PlaceholderId dynamicValueId;
        /// <summary>
        /// Currency amounts use numberWithPlus and item counts use numberWithX.
        /// </summary>
        [SerializeField] private ContentId numberWithPlus;
        [SerializeField] private ContentId numberWithX;

        [Space]
        [Header("Timing")]
        [SerializeField] private float timeBetweenCardShowing = 0.1f;
        [SerializeField] private float timeBetweenCardFlip = 0.1f;
        [SerializeField] private float timeBeforeCardFlippingSequence = 0.5f;

        [Space]
        [Header("You Found Text Related")]
        [SerializeField] Transform youFoundTransform;
        [SerializeField] float youFoundTextWaitBeforeShowing = 0.5f;
        [SerializeField] float youFoundTextTargetScale = 1.2f;
        [SerializeField] float youFoundTextScaleUpDuration = 0.2f;
        [SerializeField] float youFoundTextScaleDownDurartion = 0.1f;
        #endregion
        #region Private Resources
        /// <summary>
        /// Sets both the pool size and the highest number of slots that can be filled.
        /// </summary>
        private const int MAX_CARDS = 6;
        [SingletonRef] private EntityDB entityDb;
        [SingletonRef] private LocalizationManager localizationManager;
        #endregion
        #region Overrides
        protected override void Awake()
        {
            base.Awake();
            // Every instance is created inactive under container and activated only when a grant
            // fills it.
            for (int i = 0; i < MAX_CARDS; i++)
            {
                GameObject card = Instantiate(cardPrefab, container.transform);
                objectsCreated.Add(card);
                card.SetActive(false);
            }
        }
        #endregion
        #region Utility
        private int SetUpCurrencyCards(LootGrants loot)
        {
            int cardIndex = 0;
            foreach (KeyValuePair<string, RewardGrant> rewardPair in loot.CurrencyGrants)
            {
                // Grants past MAX_CARDS are skipped; continue keeps the loop running without
                // filling more slots.
                if (cardIndex >= MAX_CARDS)
                {
                    continue;
                }

                // After the loop, cardIndex is both the count filled and the next free slot.
                GameObject cardObject = objectsCreated[cardIndex++];
                cardObject.SetActive(true);
                SummaryCard cardObjectInScene = cardObject.GetComponent<SummaryCard>();

                LocalizedTextSetter cardLocalizer = cardObjectInScene.CardLocalizer;
                cardLocalizer.ContentId = numberWithPlus;
                var localizedAmount = localizationManager.GetLocalizedStringFromNumber(rewardPair.Value.count, "N0");
                cardLocalizer.AddReplacementAndUpdate(dynamicValueId, () => localizedAmount);
                // Called after the localizer is configured.
                cardObjectInScene.SetUp();

                // An id of "SO" gets the coin icon and any other currency gets the gem icon. Every
                // currency card uses the Common frame.
                if (rewardPair.Value.id == "SO")
                {
                    cardObjectInScene.CardIcon.sprite = currencyIconMapping.GetIcon(CurrencyDefinition.Coin);
                }
                else
                {
                    cardObjectInScene.CardIcon.sprite = currencyIconMapping.GetIcon(CurrencyDefinition.Gem);
                } 

                cardObjectInScene.CardBorder.sprite = frameMapping.GetMapping(EntityRarityDefinition.Common).PureFrame;                
            }

            return cardIndex;
        }

        /// <summary>
        /// Starts at the slot after the currency cards and returns the total filled. Example: with
        /// 2 currency and 5 item grants, currency fills slots 0–1, items fill 2–5, the fifth item
        /// is skipped, and 6 is returned.
        /// </summary>
        private int SetUpTurretCards(LootGrants loot, int currentProccessedCount=0)
        {
            int cardIndex = currentProccessedCount;
            foreach (KeyValuePair<string, RewardGrant> lootEntry in loot.ItemGrants)
            {
                if (cardIndex >= MAX_CARDS)
                {
                    continue;
                }

                // Necessary to get the Turret entity
                string id = lootEntry.Key;
                int count = lootEntry.Value.count;

                GameObject cardObject = objectsCreated[cardIndex++];
                cardObject.SetActive(true);
                SummaryCard cardObjectInScene = cardObject.GetComponent<SummaryCard>();

                LocalizedTextSetter cardLocalizer = cardObjectInScene.CardLocalizer;
                cardLocalizer.ContentId = numberWithX;
                var localizedAmount = localizationManager.GetLocalizedStringFromNumber(count, "N0");
                cardLocalizer.AddReplacementAndUpdate(dynamicValueId, () => localizedAmount);
                cardObjectInScene.SetUp();

                Entity entity = null;
                // For an id not in entityDb the slot still shows its count, but its icon, border
                // and IsNewCard stay as they were.
                entityDb.All.TryGetValue(id, out entity);

                if (entity != null)
                {
                    // Uses the same newness test as the reveal screen.
                    cardObjectInScene.IsNewCard = CrateRevealer.IsNewCard(entity, count);
                    cardObjectInScene.CardIcon.sprite = entity.UnityID.Icon;
                    cardObjectInScene.CardBorder.sprite = frameMapping.GetMapping(entity.Definition.Rarity).PureFrame;
                }
            }

            return cardIndex;
        }
        #endregion
        #region External Triggers
        private void SetUp()
        {
            // The header starts at zero scale so AnimateYouFoundText can grow it from nothing.
            youFoundTransform.localScale = Vector3.zero;
        }

        private void AnimateYouFoundText()
        {
            Sequence youFoundSequence = DOTween.Sequence();
            // After a delay the header scales past its target and then settles back to 1.
            youFoundSequence.AppendInterval(youFoundTextWaitBeforeShowing);
            youFoundSequence.Append(youFoundTransform.DOScale(youFoundTextTargetScale, youFoundTextScaleUpDuration));
            youFoundSequence.Append(youFoundTransform.DOScale(1.0f, youFoundTextScaleDownDurartion));
        }
        public void SummarizeCrate(LootGrants loot)
        {
            SetUp();
            summaryRoot.SetActive(true);
            AnimateYouFoundText();
            
            int numberOfItems = loot.CurrencyGrants.Count + loot.ItemGrants.Count;
            // Too many grants are only logged; the setup loops drop the extras.
            if (numberOfItems > MAX_CARDS)
            {
                Debug.LogError($"Loot contained more than the max number of cards it should have, numberOfElements = {numberOfItems}");
            } 

            int currentIndex = SetUpCurrencyCards(loot);
            // Item cards must follow currency cards because they start from the index that
            // currency setup returns.
            int totalCards = SetUpTurretCards(loot, currentIndex);

            // Only the filled slots are animated.
            StartCoroutine(StartDisplayingCards(totalCards));
        }

        IEnumerator StartDisplayingCards(int totalCards)
        {
            for (int cardIndex = 0; cardIndex < totalCards; cardIndex++)
            {
                GameObject cardObject = objectsCreated[cardIndex];
                SummaryCard cardObjectInScene = cardObject.GetComponent<SummaryCard>();

                cardObjectInScene.AnimateIn();
                // Staggers each card's entrance by timeBetweenCardShowing.
                yield return new WaitForSeconds(timeBetweenCardShowing);
            }

            yield return new WaitForSeconds(timeBeforeCardFlippingSequence);
                        
            for (int cardIndex = 0; cardIndex < totalCards; cardIndex++)
            {
                GameObject cardObject = objectsCreated[cardIndex];
                SummaryCard cardObjectInScene = cardObject.GetComponent<SummaryCard>();

                // WaitForCompletion holds the coroutine until this flip tween ends, so flips never
                // overlap and are spaced by timeBetweenCardFlip.
                yield return cardObjectInScene.DoFlip().WaitForCompletion();
                yield return new WaitForSeconds(timeBetweenCardFlip);
            }
        }

        public void DeactivateCards()
        {
            // Deactivates every pooled slot, whether or not it was used.
            for (int cardIndex = 0; cardIndex < objectsCreated.Count; cardIndex++)
            {
                objectsCreated[cardIndex].SetActive(false);
            }
        }

        public void DeactivateUI()
        {
            summaryRoot.SetActive(false);
        }
            
        public void HideCardBursts()
        {
            // Calls Hide on all MAX_CARDS slots, including ones left inactive.
            for (int cardIndex = 0; cardIndex < MAX_CARDS; cardIndex++)
            {
                GameObject cardObject = objectsCreated[cardIndex];
                SummaryCard cardObjectInScene = cardObject.GetComponent<SummaryCard>();

                cardObjectInScene.Hide();
            }
        }
        #endregion
    }
}

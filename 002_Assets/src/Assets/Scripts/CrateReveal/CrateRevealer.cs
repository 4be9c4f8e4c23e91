/*
 * Runs the crate-opening screen as a small state machine driven by mouse clicks. ShowScreen resets
 * counters, cards and layout, then starts PresentCrate, which shows the crate through both spine
 * controllers and enables input. SetLootData starts ProcessCrate, which waits for a click to move
 * the state from UnOpened to Granting, then opens the crate and deals a card for each included
 * currency grant and each known item grant. It then switches to Summary, where each click flips
 * the next card until finishedWithSummary is set. ProcessCrate then fades the screen, reactivates
 * the hideables and hides everything, while allowInput drops clicks during timed steps.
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
using Assets.Scripts.Battles.Entities.Data;
using Assets.Scripts.Utilities;
using Assets.Scripts.UI;
using Asset.Scripts.CrateReveal;

namespace Assets.Scripts.CrateReveal
{
    public partial class CrateRevealer : DJBehaviour
    {
        #region State Related
        /// <summary>
        /// Moves UnOpened → Granting on the first accepted click, and Granting → Summary when
        /// ProcessCrate finishes dealing; clicks in Summary flip cards.
        /// </summary>
        public enum CrateState
        {
            UnOpened,
            Granting,
            Summary
        }
        #endregion

        #region Inspector Exposed

        /// <summary>
        /// Seconds ProcessCrate waits after OpenCrate before dealing cards; clicks are ignored
        /// during this time.
        /// </summary>
        [SerializeField] private float openAnimationLength = 0.7f;

        [SerializeField] private Animator spineColourAnimator;

        [Header("Localization")]
        [Space]
        [SerializeField] private LocalizedTextSetter cardCountLocalizer;
        [SerializeField] private PlaceholderId dynamicValueId;

        [Header("Card Count Related")]
        [Space]
        [SerializeField] private CardCountObjectTweener cardCountTweenController;

        [Space]
        [Header("Background Related")]
        [SerializeField] private Transform background;
        [SerializeField] private float startingXPosition;
        [SerializeField] private float endingXPosition;
        [SerializeField] private float timeToShiftOver;
        [SerializeField] private float timeToShiftBackToNormal;
        [SerializeField] private float objectToReverseTargetXLocation;
        [SerializeField] private RectTransform objectToReverse;

        [Header("Crate Data")]
        [Space]
        [SerializeField] private PlayfabItemList playfabItemList;
        [SerializeField] private CrateRevealSpineController crateSpineController;
        [SerializeField] private CrateRevealSpineController crateBackingController;

        [Header("Misc")]
        [Space]
        [SerializeField] private int maxCards = 6;
        [SerializeField] private GameObject cardObject;
        /// <summary>
        /// Anchored target positions indexed by card slot, so it needs an entry for every slot that
        /// gets a card.
        /// </summary>
        [SerializeField] private Vector2[] locationArray;
        /// <summary>
        /// Deactivated while the screen is shown, and reactivated by HideScreen and at the end of
        /// ProcessCrate.
        /// </summary>
        [SerializeField] private GameObject[] hideables;
        [SerializeField] private GameObject crateDisplayRoot;
        [SerializeField] private GameObject crateRevealObjects;

        #endregion

        #region Internal References, Debugging, And Misc

        /// <summary>
        /// Only currency grants whose key is in this list get a card. The rest are skipped by
        /// ProcessCurrencyCards but still counted by CalcualateNumberOfCards.
        /// </summary>
        private List<string> currencyKeysToInclude = new List<string> { "PR", "SO" };
        private List<GameObject> cardList = new List<GameObject>();

        /// <summary>
        /// Starts at the total grant count, and DecrementCount lowers it by one for each grant
        /// processed.
        /// </summary>
        private int numberOfCards; // Number to display in the little card counter
        [ComponentRef] private CrateRevealGreenEffect greenSpineEffectController;

        private CrateRevealer.CrateState crateState;
        [ComponentRef] private SummaryTweener summaryTweener;

        private bool finishedWithSummary;
        [ComponentRef] private CrateSummary crateSummary;
        private bool allowInput;

        [SingletonRef] private LocalizationManager localizationManager;

        /// <summary>
        /// Next slot in cardList to deal into; item cards continue from where currency cards
        /// stopped.
        /// </summary>
        private int currentCardIndex;
        /// <summary>
        /// Next slot to flip in the Summary state, advanced by one per click.
        /// </summary>
        private int currentFlipIndex;
        /// <summary>
        /// Grant count from CalcualateNumberOfCards, used to choose between a one-row and a two-row
        /// layout.
        /// </summary>
        private int totalCards;

        [SingletonRef] private EntityDB entityDb;
        [SingletonRef] private ScreenFader screenFader;
        #endregion

        #region Input and Setup
        protected override void Awake()
        {
            base.Awake();

            // Spin up instances of the cards we'll display
            cardList.Add(cardObject);

            for(int i = 0; i < maxCards - 1; i++)
            {
                var cardChild = Instantiate(cardObject, cardObject.transform.parent);
                cardChild.SetActive(false);
                cardList.Add(cardChild);
            }

            // The template is hidden like its clones until a grant activates it.
            cardObject.SetActive(false);
        }

        private void SetActiveStateOfHideables(bool active)
        {
            foreach (var kvp in hideables)
            {
                kvp.SetActive(active);
            }
        }

        private void MoveBackground()
        {
            Sequence backgroundMove = DOTween.Sequence();

            // Join runs the reverse object's anchor move in parallel with the background move,
            // both lasting timeToShiftOver. Each call builds a fresh sequence toward the same
            // targets.
            backgroundMove.Append(background.DOLocalMoveX(endingXPosition, timeToShiftOver));
            backgroundMove.Join(objectToReverse.DOAnchorPosX(objectToReverseTargetXLocation, timeToShiftOver));
        }

        #endregion

        #region Top Level Coordination of Animation & Play
        public void ShowScreen(string crateId)
        {
            totalCards = 0;
            currentCardIndex = 0;
            currentFlipIndex = 0;

            foreach (var card in cardList) { card.SetActive(false); }
            SetActiveStateOfHideables(false);

            numberOfCards = 0;

            // Undoes the shift made by MoveBackground so each showing starts from the same layout.
            objectToReverse.anchoredPosition = Vector2.zero;
            background.position = new Vector3(startingXPosition, 0, 0);

            allowInput = false;
            finishedWithSummary = false;
            crateState = CrateState.UnOpened;

            crateDisplayRoot.SetActive(true);
            crateRevealObjects.SetActive(false);

            StartCoroutine(PresentCrate(crateId));
        }

        private IEnumerator PresentCrate(string crateId)
        {
            // One second passes before the crate appears and another before clicks count, so the
            // first click cannot land during the crate's entrance.
            yield return new WaitForSeconds(1);
            ShowCrate(crateId);
            yield return new WaitForSeconds(1);
            allowInput = true;
        }


        public void HideScreen()
        {
            SetActiveStateOfHideables(true);

            crateDisplayRoot.SetActive(false);
        }



        public void SetLootData(LootGrants loot)
        {
            // This is a bad situation, hide the screen and log an error.
            if (loot == null || loot.CurrencyGrants == null && loot.ItemGrants == null)
            {
                HideScreen();
                Debug.LogError("User received bad loot data, problem.");
                return;
            }

            StartCoroutine(ProcessCrate(loot));
        }

        public void ShowCrate(string crateId)
        {
            crateRevealObjects.SetActive(true);

            // Fires the "FadeIn" trigger on the colour Animator as the crate objects become
            // active.
            spineColourAnimator.SetTrigger("FadeIn");

            // The backing crate keeps its current skeleton data but takes this crate's skin, while
            // the front crate loads the item's own skeleton data.
            crateBackingController.ShowCrate(crateId, false);
            crateBackingController.SetBackgroundSequence();

            crateSpineController.ShowCrate(crateId);
            crateSpineController.QueueClosedIdle();
        }

        void ShowCardCounter()
        {
            cardCountTweenController.DoZeroOut();
            cardCountTweenController.DoCardShow();
        }

        public static bool IsNewCard(Entity entity, int numberReceived)
        {
            // Example: RemainingUses 3 and 2 received gives prevValue 2, which matches, so the
            // card is new if both the current and original Level values are 1.
            int prevValue = entity.PlayerData.RemainingUses.Value - 1; // We delay updating this, so subtract one.
            var levelData = entity.PlayerData.CustomData.Level;
            //First condition means we had 0 cards, so any cards we get now is new
            return prevValue == numberReceived && levelData.Value == 1 && levelData.originalValue == 1;

        }

        private void CalcualateNumberOfCards(LootGrants loot)
        {
            // Counts every grant, including currency keys that are later skipped. Because those
            // are never decremented, the counter can stay above zero after dealing finishes.
            numberOfCards = loot.CurrencyGrants.Count + loot.ItemGrants.Count;
            totalCards = numberOfCards;

            var localizedNumber = localizationManager.GetLocalizedStringFromNumber(numberOfCards, "N0");
            // The lambda returns the string computed here, not a live value.
            cardCountLocalizer.AddReplacementAndUpdate(dynamicValueId, () => localizedNumber);
        }

        private void ProcessCurrencyCards(LootGrants loot)
        {
            foreach (KeyValuePair<string, RewardGrant> rewardPair in loot.CurrencyGrants)
            {
                if (!currencyKeysToInclude.Contains(rewardPair.Key))
                {
                    continue;
                }

                DecrementCount();

                var position = locationArray[currentCardIndex];

                // When the total is at most half of maxCards (3 with the default 6), y is forced
                // to 0 so the cards sit in a single row.
                if (totalCards <= maxCards / 2)
                {
                    position.y = 0;
                }

                // Post-increment uses this slot and moves on, so currency cards take the lowest
                // slots.
                var cardObject = cardList[currentCardIndex++];
                cardObject.SetActive(true);

                CrateCard card = cardObject.GetComponent<CrateCard>();
                card.ActivateCurrencyAttributes(rewardPair.Value.id, rewardPair.Value.count);
                // Each card restarts the crate's jump animation.
                crateSpineController.AwardCard();
                // Only currency cards shift the background.
                MoveBackground();

                AnimateCardOut(cardObject, position);
                allowInput = true;
            }
        }

        private void ProcessTurretCards(LootGrants loot)
        {
            foreach (KeyValuePair<string, RewardGrant> lootEntry in loot.ItemGrants)
            {
                // Necessary to get the Turret entity
                string id = lootEntry.Key;
                int count = lootEntry.Value.count;

                // Update the card count.
                DecrementCount();

                // Necessary to get the Turret entity
                Entity entity = null;
                // Unknown ids leave entity null. Such grants still lower the counter but get no
                // card and use no slot.
                entityDb.All.TryGetValue(id, out entity);

                if (entity != null)
                {
                    bool isNewCard = IsNewCard(entity, count);
                    if(isNewCard)
                    {
                        // Records the unlock through BIManager, but only when IsNewCard judges the
                        // card new.
                        Singletons.Get<BIManager>().RecordCardUnlock(entity);
                    }

                    var position = locationArray[currentCardIndex];

                    if (totalCards <= maxCards / 2)
                    {
                        position.y = 0;
                    }

                    var cardObject = cardList[currentCardIndex++];
                    cardObject.SetActive(true);
                    CrateCard card = cardObject.GetComponent<CrateCard>();
                    card.ActivateTurretAttributes(entity, count);
                    crateSpineController.AwardCard();
                    // isNewCard lets the card tween show its unlocked variant.
                    AnimateCardOut(cardObject, position, isNewCard);
                }

                allowInput = true;
            }
        }
        #endregion
        #region Animators
        private IEnumerator ProcessCrate(LootGrants loot)
        {
            // The counter text is prepared before the wait, so it is ready when ShowCardCounter
            // reveals it.
            CalcualateNumberOfCards(loot);

            //Delay start until we're in the proper state
            yield return new WaitUntil(() => crateState == CrateState.Granting);
            ShowCardCounter();

            // Input is blocked for openAnimationLength while the crate opens.
            allowInput = false;
            crateSpineController.OpenCrate();
            yield return new WaitForSeconds(openAnimationLength);
            allowInput = true;

            // Currency first, then items, which fixes the slot order the flip clicks follow.
            ProcessCurrencyCards(loot);
            ProcessTurretCards(loot);

            yield return new WaitForSeconds(.5f);

            // From here on, clicks in Update flip cards instead of being ignored.
            crateState = CrateState.Summary;

            // Once finished, wait until we're in the final summary state.
            yield return new WaitUntil(() => { var stateFinished = true; return finishedWithSummary == stateFinished; });

            // Starts the fader's FadeIn and waits one second. The hideables then return and
            // FadeOut runs as its own coroutine while HideAll deactivates the reveal objects.
            screenFader.FadeIn(1f);

            yield return new WaitForSeconds(1f);

            SetActiveStateOfHideables(true);
            StartCoroutine(screenFader.FadeOut(1f));

            HideAll();
        }

        private void AnimateCardOut(GameObject card, Vector2 pos, bool unlocked = false)
        {
            CrateCardTween cardTween = card.GetComponent<CrateCardTween>();

            cardTween.AnimateCardOut(pos, unlocked);
            // Every dealt card punches the counter.
            cardCountTweenController.DoCardPunchUp();
        }


        private void HideCards()
        {
            // Goes over every slot, not only those that were dealt.
            foreach (var card in cardList)
            {
                CrateCard cardBase = card.GetComponent<CrateCard>();
                cardBase.HideUI();

                CrateCardTween cardTween = card.GetComponent<CrateCardTween>();
                cardTween.HideCard();
            }

            cardCountTweenController.DoCardHide();
        }
        #endregion
        #region Count Decrease And Hide
        private void DecrementCount()
        {
            numberOfCards--;

            var localizedNumber = localizationManager.GetLocalizedStringFromNumber(numberOfCards, "N0");
            cardCountLocalizer.AddReplacementAndUpdate(dynamicValueId, () => localizedNumber);
        }

        public void HideAll()
        {
            crateRevealObjects.SetActive(false);
            crateDisplayRoot.SetActive(false);

            HideCards();
        }
        #endregion
        private void Update()
        {

            // Reacts only to left-button presses, and only while allowInput is true.
            if (Input.GetMouseButtonDown(0))
            {
                if (!allowInput) { return; }

                switch (crateState)
                {
                    case CrateState.UnOpened:
                        // Releases ProcessCrate's WaitUntil. If SetLootData runs after this click,
                        // that wait passes at once.
                        crateState = CrateState.Granting;
                        break;
                    case CrateState.Granting:
                        // Clicks during Granting do nothing.
                        break;
                    case CrateState.Summary:
                        //Do card Flipping over
                        if(finishedWithSummary) { return; }

                        //Since we increment currentFlipIndex AFTER we compare against maxCards
                        //we need to set the object to compare against maxcards - 1 (since cards are zero indexed)
                        if (currentFlipIndex == maxCards)
                        {
                            finishedWithSummary = true;
                            break;
                        }

                        int currentIndex = (currentFlipIndex < maxCards) ? currentFlipIndex : maxCards-1;
                        currentFlipIndex++;

                        var card = cardList[currentIndex];
                        // The first inactive slot ends the summary. For example, with three cards
                        // dealt, clicks one to three flip and the fourth finishes.
                        if (card.activeInHierarchy)
                        {
                            StartCoroutine(FlipCard(card));
                        } else {
                        //This is here for the instance wherein we unlock a turret, but it's not a new card. In such a case we skip it & move to summary start
                            finishedWithSummary = true;
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Starts the flip tween, then after half a second animates the card's texts and upgrade
        /// display.
        /// </summary>
        private IEnumerator FlipCard(GameObject obj)
        {
            CrateCardTween cardTween = obj.GetComponent<CrateCardTween>();
            CrateCard card = obj.GetComponent<CrateCard>();

            cardTween.DoCardFlip();

            yield return new WaitForSeconds(0.5f);

            cardTween.TweenTexts();
            card.ShowUpgrade();
        }
    }
}

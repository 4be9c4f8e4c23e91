/*
 * Plays the card-burst animation for a purchase modal from a fixed pool of cloned card objects.
 * Awake clones the template into the container once. Initialize copies the current icon, border
 * and tint onto every clone. AnimateCardsIn runs as a coroutine and activates clones one by one
 * with a short wait between them. Each card tweens upward and scales in two stages, then pulses
 * the progress bar and deactivates itself, and disabling the component stops the coroutine and
 * hides every clone.
 */
using System.Collections;
using System.Collections.Generic;
using Asset.Scripts.InAppPurchase;
using RalneVia;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.InAppPurchase
{ 
public partial class DealModalAnimatedCardDisplayer : DJBehaviour
    {
        #region Card Cloning
        [SerializeField, Header("Timing"), Space]
        private float timeInBetweenCards = 0.05f;
        /// <summary>
        /// Pool size, fixed in Awake; requests for more cards than this are shown by reusing
        /// clones.
        /// </summary>
        [SerializeField]
        private int numberOfCardsToClone = 15;
        [SerializeField]
        private GameObject cardObjectToClone;
        private List<GameObject> cardClones;

        [UnityEngine.Header("Card Cloning"), SerializeField, Space]
        private Image cardIcon;
        [SerializeField]
        private Image cardBorder;
        [UnityEngine.Header("UI References"), SerializeField, Space]
        private Transform parentContainer;  
        [ComponentRef] 
        private DealModalProgressBarAnimator barAnimator;
        
        
        
        [SerializeField,Header("Shader Related"),Space]
        private Color defaultColor;

        [SerializeField, Header("Tweening"),Space]
        private float startingYTarget;
        [SerializeField]
        private float startingTargetScale;
        [SerializeField]
        private float timeToReachStartingYTarget;
        
        [SerializeField]
        private float endingYTarget;
        [SerializeField]
        private float endingTargetScale;
        [SerializeField]
        private float timeToReachEndingYTarget;


        /// <summary>
        /// Built once in Awake from timeInBetweenCards, so later changes to that field don't change
        /// the delay.
        /// </summary>
        private WaitForSeconds cardInBetweenWait;   
        /// <summary>
        /// Caps how many cards one AnimateCardsIn call plays, whatever count is passed in.
        /// </summary>
        [SerializeField,Space,Header("Misc")]
        private int maxNumberOfCardsWillShow = 30;

        protected override void Awake()
        {
            base.Awake();
            this.cardClones = new List<GameObject>(this.numberOfCardsToClone);
            this.cardInBetweenWait = new WaitForSeconds(this.timeInBetweenCards);

            for (int i = 0; i < this.numberOfCardsToClone; i++)
            {
                // Clones are parented to parentContainer and start inactive, so they stay hidden
                // until AnimateCardsIn activates them.
                GameObject card = Instantiate(this.cardObjectToClone, this.parentContainer);
                this.cardClones.Add(card);
                card.gameObject.SetActive(false);
            }
        }

        private void OnDisable()
        {
            // Stopping the coroutine keeps it from activating more clones after the modal closes.
            // Running tweens are not coroutines, so the clones are hidden separately.
            this.StopAllCoroutines();
            this.HideAllCards();
        }

        public void HideAllCards()
        {
            for (int i = 0; i < this.cardClones.Count; i++)
            {
                GameObject card = this.cardClones[i];
                card.SetActive(false);
            }
        }

        private void TestAnimation()
        {
            int index = this.cardClones.Count;
            GameObject currentObject = this.cardClones[index - 1];
            currentObject.SetActive(true);
            currentObject.transform.position = this.cardObjectToClone.transform.position;
            currentObject.transform.localScale = Vector3.one;

            DOTween.Sequence()
                .Append(currentObject.transform.DOLocalMoveY(this.startingYTarget, this.timeToReachStartingYTarget))
                .Join(currentObject.transform.DOScale(this.startingTargetScale, this.timeToReachStartingYTarget))
                .Append(currentObject.transform.DOLocalMoveY(this.endingYTarget, this.timeToReachEndingYTarget))
                .Join(currentObject.transform.DOScale(this.endingTargetScale, this.timeToReachEndingYTarget));
        }

        /// <summary>
        /// Copies the sprites from cardIcon and cardBorder at call time, so each run shows whatever
        /// the modal's icon displays then. Every clone needs a DealModalCardVisual component.
        /// </summary>
        public void Initialize()
        {
            for (int i = 0; i < this.cardClones.Count; i++)
            {
                GameObject obj = this.cardClones[i];
                DealModalCardVisual visual = obj.GetComponent<DealModalCardVisual>();
                visual.CardImage.sprite = this.cardIcon.sprite;
                visual.CardImage.color = this.defaultColor;
                visual.CardBorder.sprite = this.cardBorder.sprite;
            }
        }

        public IEnumerator AnimateCardsIn(int numberOfCards)
        {
            this.Initialize();
            
            // For example, 45 requested cards with the default cap of 30 plays 30, while a request
            // for 12 plays 12.
            int amountOfCardsToBeAnimated = numberOfCards < maxNumberOfCardsWillShow ? numberOfCards : maxNumberOfCardsWillShow;
            
            int index = 0; 
            for (int i = 0; i < amountOfCardsToBeAnimated; i++)
            {
                GameObject currentObject = this.cardClones[index];
                currentObject.SetActive(true);
                this.AnimateCard(currentObject.transform);
                index++;

                // The index restarts at 0 on reaching Count - 1, so with 15 clones, 30 cards cycle
                // through indices 0 to 13 and reuse clones.
                if (index >= this.cardClones.Count - 1)
                    index = 0;

                yield return this.cardInBetweenWait;
            }
        }

        private void AnimateCard(Transform card)
        {
            // Each card restarts from the template's world position at full scale. It first moves
            // to startingYTarget and scales to startingTargetScale together, then moves and scales
            // to the ending values.
            card.position = this.cardObjectToClone.transform.position;
            card.localScale = Vector3.one;
            
            DOTween.Sequence()
                .Append(card.DOLocalMoveY(this.startingYTarget, this.timeToReachStartingYTarget))
                .Join(card.transform.DOScale(this.startingTargetScale, this.timeToReachStartingYTarget))
                .Append(card.transform.DOLocalMoveY(this.endingYTarget, this.timeToReachEndingYTarget))
                .Join(card.transform.DOScale(this.endingTargetScale, this.timeToReachEndingYTarget))
                .OnComplete(() =>
                {
                    // The progress bar pulses once per finished card, and the card hides itself so
                    // it can be reused.
                    barAnimator.AttemptPulse();
                    card.gameObject.SetActive(false);
                });
        }
        #endregion
    }
}

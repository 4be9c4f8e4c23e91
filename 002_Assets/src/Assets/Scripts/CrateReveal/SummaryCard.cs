/*
 * Animates one card in a reveal summary. SetUp places it face-down and offscreen below, with icon
 * and border hidden and the unlock and count labels at zero scale. AnimateIn slides it up past its
 * resting position and back, and DoFlip plays a two-stage flip that swaps the back for the front
 * at the midpoint. When the flip completes, the count label punches up and settles, and the unlock
 * label does too if IsNewCard is true at that moment. An Animator receives SetUp, Burst and Hide
 * triggers alongside these tweens.
 */
using DG.Tweening;
using RalneVia;
using UnityEngine;
using UnityEngine.UI;
using Assets.External.Localization.Scripts.Localization.Components;

namespace Asset.Scripts.CrateReveal
{
    public class SummaryCard : DJBehaviour
    {
        public LocalizedTextSetter CardLocalizer;
        public Image CardIcon;
        public Image CardBorder;
        public Transform CardBacking;
        /// <summary>
        /// Cleared by SetUp, so a caller must set it after SetUp and before the flip completes for
        /// the unlock label to appear.
        /// </summary>
        [HideInInspector]
        public bool IsNewCard;

        [SerializeField, Header("Visuals"), Space()]
        private RectTransform cardVisual;
        [SerializeField] private Transform cardVisualTransform;
        [SerializeField] private Transform cardTransform;
        
        [Header("Unlock Message Related"), Space()]
        [SerializeField] private Transform unlockTextTransform;

        [Header("Card Count Related"), Space()]
        [SerializeField] private Transform cardAmountTransform;

        [ComponentRef] private Animator anim;

        [Header("Timing")]
        [SerializeField, Space]
        private float timeToTurnBackOver = 0.15f;

        [SerializeField] private float timeToTurnFrontOver = 0.15f;

        //Rotations
        [SerializeField, Header("Rotations"), Space]
        private float targetBackingXScale = 0.2f;

        //Positions
        [SerializeField, Header("Positions"), Space]
        private float startingTop = 1800f;
        [SerializeField] private float startingBottom = -1800f;
        
        [SerializeField, Header("Card Slide In"), Space]
        private float timeToAnimateIn = .25f;

        [SerializeField] private float timeToCorrectOvershoot = 0.2f;
        [SerializeField]
        private float overShootYPosition = 100f;

        [SerializeField]
        private float unlockMessageTargetScale = 1.2f, unlockMessagePunchUpDuration = 0.2f, unlockMessagePunchDownDuration = 0.1f;

        [SerializeField]
        private float cardCountTargetScale = 1.2f, cardCountPunchUpDuration = 0.2f, cardCountPunchDownDuration = 0.1f;

        public void SetUp()
        {
            IsNewCard = false;

            anim.SetTrigger("SetUp");

            // Reset card visual components
            CardBacking.gameObject.SetActive(true);
            CardBacking.localScale = new Vector3(1, 1, 1);

            CardIcon.gameObject.SetActive(false);
            // Front pieces start squeezed to the backing's narrowed X width so the second half of
            // the flip can widen them back to 1.
            CardIcon.gameObject.transform.localScale = new Vector3(targetBackingXScale, 1, 1);

            CardBorder.gameObject.SetActive(false);
            CardBorder.transform.localScale = new Vector3(targetBackingXScale, 1, 1);

            // Giving both offsets the same Y shifts the rect down without changing its height,
            // e.g. -1800 puts it 1800 units below its anchors.
            cardVisual.offsetMin = new Vector2(0, startingBottom);
            cardVisual.offsetMax = new Vector2(0, startingBottom);

            // Labels start invisible at zero scale; DoneFlipping scales them up.
            unlockTextTransform.localScale = Vector3.zero;
            cardAmountTransform.localScale = Vector3.zero;
        }

        public Sequence DoFlip()
        {
            // Timeline: shrink the card to 0.8 over 0.2s; narrow the backing's X while the card
            // grows to 1.2 and the visual stretches in Y; swap faces in HalfFlipped; widen icon
            // and border to 1 while Y returns to 1; settle the card at scale 1. With default
            // timings that totals 0.2 + 0.15 + 0.15 + 0.2 = 0.7s.
            Sequence result = DOTween.Sequence()
                .Append(cardTransform.DOScale(0.8f, 0.2f))
                .Append(CardBacking.DOScaleX(targetBackingXScale, timeToTurnFrontOver).SetEase(Ease.InCirc))
                .Join(cardTransform.DOScale(1.2f, timeToTurnBackOver))
                .Join(cardVisualTransform.DOScaleY(1.2f, timeToTurnBackOver))
                .AppendCallback(HalfFlipped)
                .Append(CardIcon.gameObject.transform.DOScale(1.0f, timeToTurnFrontOver).SetEase(Ease.OutCirc))
                .Join(CardBorder.gameObject.transform.DOScale(1.0f, timeToTurnFrontOver).SetEase(Ease.OutCirc))
                .Join(cardVisualTransform.DOScaleY(1, timeToTurnFrontOver))
                .Append(cardTransform.DOScale(1, 0.2f))
                .OnComplete(() => { DoneFlipping(); });

            // Returned so a caller can sequence the flips of several cards; the completion
            // callback is already attached.
            return result;
        }

        void DoneFlipping()
        {
            // IsNewCard is read when the flip finishes, not when it starts.
            if (IsNewCard)
            {
                DOTween.Sequence()
                    .Append(unlockTextTransform.DOScale(unlockMessageTargetScale, unlockMessagePunchUpDuration))
                    .Append(unlockTextTransform.DOScale(1, unlockMessagePunchDownDuration));
            }

            // The count label overshoots to cardCountTargetScale and then settles at 1, e.g. up to
            // 1.2 over 0.2s, then back down over 0.1s.
            DOTween.Sequence()
                .Append(cardAmountTransform.DOScale(cardCountTargetScale, cardCountPunchUpDuration))
                .Append(cardAmountTransform.transform.DOScale(1, cardCountPunchDownDuration));
        }

        /// <summary>
        /// Runs at the flip's midpoint, when the backing is at its narrowest, so the swap of active
        /// objects happens while the card is thinnest.
        /// </summary>
        void HalfFlipped()
        {
            anim.SetTrigger("Burst");

            CardBacking.gameObject.SetActive(false);
            CardIcon.gameObject.SetActive(true);
            CardBorder.gameObject.SetActive(true);
        }

        public void AnimateIn()
        {
            // Tweens the anchored Y up to overShootYPosition (100 by default) and then back to 0,
            // starting from wherever SetUp placed the card.
            DOTween.Sequence()
               .Append(cardVisual.DOAnchorPosY(overShootYPosition, timeToAnimateIn, false))
               .Append(cardVisual.DOAnchorPosY(0f, timeToCorrectOvershoot, false));
        }

        public void Hide()
        {
            // Hide tolerates a missing Animator; SetUp and HalfFlipped call it without a check.
            if (anim != null)
                anim.SetTrigger("Hide");
        }
    }
}

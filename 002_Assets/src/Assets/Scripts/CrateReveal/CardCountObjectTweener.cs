/*
 * Animates the card icon, its shadow and its count text with DOTween during a crate reveal.
 * DoZeroOut sets the hidden start state, DoCardShow pops the card in, DoCardPunchUp pulses the
 * card and text, and DoCardHide pops the card out. Each call builds new sequences from the
 * serialized scales and durations.
 */
using DG.Tweening;
using RalneVia;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.CrateReveal {
    public class CardCountObjectTweener : DJBehaviour {

        [SerializeField, Header ("Object References"), Space]
        Transform cardTransform;
        [SerializeField]
        Transform cardShadowTransform;
        [SerializeField]
        Transform cardTextTransform;
        [SerializeField, Header ("UI Referenes"), Space]
        Image cardIconImage;

        [SerializeField, Header ("Card Visual Tween Timing"), Space]
        float cardShowPunchUpDuration = 0.3f;
        [SerializeField]
        float cardPunchUpDuration = 0.1f;
        [SerializeField]
        float cardPunchDownDuration = 0.1f;
        [SerializeField]
        float cardPunchUpScale = 1.5f;

        [SerializeField, Header ("Card Text Tween Timing")]
        float textPunchUpDuration = 0.1f;
        [SerializeField]
        float textPunchDownDuration = 0.1f;
        [SerializeField]
        float textTargetPunchScale = 1.75f;

        /// <summary>
        /// Sets the hidden state instantly, ready for DoCardShow: the icon is transparent, card and
        /// shadow are at zero scale, and the text is at normal size.
        /// </summary>
        public void DoZeroOut () {
            Color targetColor = cardIconImage.color;
            targetColor.a = 0;
            cardIconImage.color = targetColor;

            cardTransform.localScale = Vector3.zero;
            cardShadowTransform.localScale = Vector3.zero;
            cardTextTransform.localScale = Vector3.one;
        }

        public void DoCardPunchUp () {
            // Runs text and card as two parallel sequences. With the defaults, the text goes to
            // 1.75 and the card to 1.5 over 0.1 seconds, and both return to 1 over the next 0.1.
            DOTween.Sequence ()
                .Append (cardTextTransform.DOScale (textTargetPunchScale, textPunchUpDuration))
                .Append (cardTextTransform.DOScale (1, textPunchDownDuration));

            DOTween.Sequence ()
                .Append (cardTransform.DOScale (cardPunchUpScale, cardPunchUpDuration))
                .Append (cardTransform.DOScale (1, cardPunchDownDuration));
        }

        public void DoCardHide () {
            // Join attaches to the last appended step, so after a 0.1-second punch up, the shrink
            // to zero, the icon fade and the shadow shrink all share the next 0.1 seconds.
            DOTween.Sequence ()
                .Append (cardTransform.DOScale (cardPunchUpScale, cardPunchUpDuration))
                .Append (cardTransform.DOScale (0, cardPunchDownDuration))
                .Join (cardIconImage.DOFade (0, cardPunchDownDuration))
                .Join (cardShadowTransform.DOScale (0, cardPunchDownDuration));
        }

        public void DoCardShow () {
            // With the defaults, the card grows to 1.5 while the shadow reaches 1 and the icon
            // fades in over 0.3 seconds. The card then settles to 1 in 0.1 seconds, 0.4 seconds in
            // all.
            DOTween.Sequence ()
                .Append (cardTransform.DOScale (cardPunchUpScale, cardShowPunchUpDuration))
                .Join (cardShadowTransform.DOScale (1, cardShowPunchUpDuration))
                .Join (cardIconImage.DOFade (1, cardShowPunchUpDuration))
                .Append (cardTransform.DOScale (1, cardPunchDownDuration));
        }
    }
}

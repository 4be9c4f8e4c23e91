/*
 * Drives the purchase-confirmation reveal on a deal modal. Reset sets the start state: the button
 * at full size and the container and text at zero. AnimatePurchase then hides the button, waits,
 * and pops the container and text in with an overshoot.
 */
using DG.Tweening;
using RalneVia;
using UnityEngine;

namespace Assets.Scripts.InAppPurchase
{
    public class DealModalAnimator : DJBehaviour
    {
        [Header("Transform References")]
        [SerializeField, Space] private Transform buttonTransfrom;
        [SerializeField] private Transform purchaseCompleteContainerTransform;
        [SerializeField] private Transform purchaseTextTransform;

        [Header("Button Tweening")]
        [SerializeField, Space] private float timeToHideButton;
        [SerializeField] private float intervalBetweenButtonAndConfirmation;

        [Header("Container Tweening")]
        [Space]
        [SerializeField] private float timeToSclaeUpContainer;
        [SerializeField] private float timeToNormalizeContainer;

        [Header("Text Tweening")]
        [Space]
        [SerializeField] private float timeToScaleUpText;
        [SerializeField] private float timeToNormalizeText;

        [SerializeField] private float overShootContainerScale = 1.1f;
        [SerializeField] private float overShootTextScale = 1.1f;

        /// <summary>
        /// Call this before each AnimatePurchase, because after one run the container is already at
        /// scale 1 and the button at 0.
        /// </summary>
        public void Reset()
        {
            buttonTransfrom.localScale = Vector3.one;
            purchaseCompleteContainerTransform.localScale = Vector3.zero;
            purchaseTextTransform.localScale = Vector3.zero;
        }

        /// <summary>
        /// The steps play one after another. The button shrinks to zero, the interval passes, the
        /// container scales to overShootContainerScale and settles at 1, and the text then scales
        /// to overShootTextScale. The sequence is returned so the caller can attach callbacks.
        /// </summary>
        public Sequence AnimatePurchase() =>
            DOTween.Sequence()
                .Append(buttonTransfrom.DOScale(0, timeToHideButton))
                .AppendInterval(intervalBetweenButtonAndConfirmation)
                .Append(purchaseCompleteContainerTransform.DOScale(overShootContainerScale, timeToSclaeUpContainer))
                .Append(purchaseCompleteContainerTransform.DOScale(1, timeToNormalizeContainer))
                .Append(purchaseTextTransform.DOScale(overShootTextScale, timeToScaleUpText))
                .Append(purchaseCompleteContainerTransform.DOScale(1, timeToNormalizeText));
    }
}

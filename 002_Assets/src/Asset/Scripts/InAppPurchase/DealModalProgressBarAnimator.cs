/*
 * Plays a single pulse on a progress bar: the transform scales up to targetPulseScale and then
 * back to 1. Calls made while a pulse is running are ignored, not queued. The stored sequence is
 * the only state, and its completion callback clears it.
 */
using DG.Tweening;
using RalneVia;
using UnityEngine;

namespace Asset.Scripts.InAppPurchase
{
    public class DealModalProgressBarAnimator : DJBehaviour
    {
        private Sequence pulseSequence;

        [Header("Tweening"), Space]
        [SerializeField] private Transform progressBarTransform;

        [SerializeField] private float targetPulseScale;
        [SerializeField] private float timeToReachTargetScale;
        [SerializeField] private float timeToNormalize;

        private void OnEnable()
        {
            // Clearing the sequence on enable lets AttemptPulse start again even if an earlier
            // sequence never reached OnComplete.
            pulseSequence = null;
        }

        public void AttemptPulse()
        {
            if (pulseSequence == null)
            {
                pulseSequence =
                    DOTween.Sequence()
                        .Append(progressBarTransform.DOScale(targetPulseScale, timeToReachTargetScale))
                        .Append(progressBarTransform.DOScale(1, timeToNormalize))
                        .OnComplete(() => pulseSequence = null);
            }
        }
    }
}

/*
 * Animates the upgrade card: a punch-in entrance that triggers the title animation, a
 * squash-and-slide sideways, then a pulse that runs until Reset or another pulse replaces it.
 * pulseSequence is the only tween kept, because it loops with no end and has to be killed
 * explicitly. AnimateIn and SlideOver return their sequences so callers can wait on them.
 */
using DG.Tweening;
using RalneVia;
using UnityEngine;

namespace Assets.Scripts.UI.UpgradeInfoModal
{
    public class UpgradeInfoCardAnimator : DJBehaviour
    {
        [SerializeField, Space, Header("Pulse Related"), Header("Tweening")]
        private float targetPunchUpScale;
        [SerializeField]
        private float tweenTime;
        [SerializeField]
        private float timeBeforePulsing;

        [SerializeField, Space, Header("Slide Related")]
        private float targetXPos;
        [SerializeField]
        private float timeToReachTargetXPos;
        [SerializeField]
        private float timeToReturnToNormal;
        [SerializeField]
        private float targetEntrancePunchUpScale;
        [SerializeField]
        private float timeToReachEntranceScale;
        [SerializeField]
        private float timeToNormalize;

        [SerializeField, Space, Header("UI References")]
        private Transform targetTransform;
        [SerializeField]
        private Vector3 startingPosition;

        [ComponentRef]
        private UpgradeInfoTitleTextAnimator titleAnimator;

        Sequence pulseSequence;
        [SerializeField]
        float squashedXScale = 0.75f;
        [SerializeField]
        float timeToSquashX = 0.05f;

        public Sequence AnimateIn()
        {
            // Starts from the stored world position at zero scale, grows to
            // targetEntrancePunchUpScale, fires the title animation at that peak, and settles to
            // 1.
            targetTransform.position = startingPosition;
            targetTransform.localScale = Vector3.zero;
            return DOTween.Sequence()
                .Append(
                    targetTransform.DOScale(targetEntrancePunchUpScale, timeToReachEntranceScale)
                ).AppendCallback(
                    () => { titleAnimator.Animate(); }
                ).Append(
                    targetTransform.DOScale(1f, timeToNormalize)
                );
        }

        public void AnimatePulse()
        {
            targetTransform.localScale = Vector3.one;
            if (pulseSequence != null)
            {
                pulseSequence.Kill(); //Cancels the pulse if it is in progress.
                pulseSequence = null;
            }
            // A Yoyo loop with -1 loops bounces between 1 and targetPunchUpScale, each half taking
            // tweenTime, until it is killed.
            pulseSequence = DOTween.Sequence()
                .Append(
                    targetTransform.DOScale(targetPunchUpScale, tweenTime)
                )
                .SetLoops(-1, LoopType.Yoyo);
        }

        public Sequence SlideOver()
        {
            targetTransform.localScale = Vector3.one;
            // Squashes X, then restores X while the joined local X move runs alongside the restore
            // rather than the squash; the pulse starts once the longer of those two ends.
            return DOTween.Sequence()
                .Append(
                    targetTransform.DOScaleX(squashedXScale, timeToSquashX)
                    .SetEase(Ease.Linear)
                ).Append(
                    targetTransform.DOScaleX(1f, timeToReturnToNormal)
                    .SetEase(Ease.Linear)
                ).Join(
                    targetTransform.DOLocalMoveX(targetXPos, timeToReachTargetXPos)
                ).OnComplete(
                    () => { AnimatePulse(); }
                );
        }

        public void Reset()
        {
            // Without killing the pulse, its endless loop would keep scaling the card over the
            // zeroed scale.
            targetTransform.position = startingPosition;
            targetTransform.localScale = Vector3.zero;
            if (pulseSequence != null)
            {
                pulseSequence.Kill();
                pulseSequence = null;
            }
        }
    }
}

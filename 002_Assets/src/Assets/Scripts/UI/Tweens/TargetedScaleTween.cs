/*
 * Scale animations for one referenced transform: punch-and-settle, hide to zero, and show to 1 or
 * a given scale. Each call builds a new DOTween sequence that is not stored, so a call made while
 * another is running tweens the same transform at the same time.
 */
using DG.Tweening;
using RalneVia;
using UnityEngine;

namespace Assets.Scripts.UI.Tweens
{
    public class TargetedScaleTween : DJBehaviour
    {
        [SerializeField, Space, Header("Tweening")]
        private float targetScaleUpScale;
        [SerializeField]
        private float timeToReachScaleUpScale;
        [SerializeField]
        private float timeToReachNormalScale;
        [SerializeField]
        private float timeToHide;

        [SerializeField, Space, Header("Target Reference")]
        private Transform targetTransform;

        /// <summary>
        /// With zeroOut the punch starts from nothing; without it, from the current scale. Both
        /// steps use timeToReachNormalScale.
        /// </summary>
        public void PunchUpAndDown(bool zeroOut = true)
        {
            if (zeroOut)
                ZeroOut();
            DOTween.Sequence()
                .Append(targetTransform.DOScale(targetScaleUpScale, timeToReachNormalScale))
                .Append(targetTransform.DOScale(1, timeToReachNormalScale));
        }

        /// <summary>
        /// Same punch with values from the caller, e.g. (1.2, 1, 0.1, 0.2) grows to 1.2 over 0.1 s
        /// and then settles at 1 over 0.2 s.
        /// </summary>
        public void PunchUpAndDown(float punchScale, float normalScale, float punchTime, float normalTime, bool zeroOut = true)
        {
            if (zeroOut)
                ZeroOut();
            DOTween.Sequence()
                .Append(targetTransform.DOScale(punchScale, punchTime))
                .Append(targetTransform.DOScale(normalScale, normalTime));
        }

        public void ZeroOut()
        {
            targetTransform.localScale = Vector3.zero;
        }

        /// <summary>
        /// Shrinks to zero over timeToHide; the overloads below take the time, and optionally the
        /// end scale, from the caller.
        /// </summary>
        public void Hide()
        {
            DOTween.Sequence()
                .Append(targetTransform.DOScale(0f, timeToHide));
        }

        public void Hide(float time)
        {
            DOTween.Sequence()
                .Append(targetTransform.DOScale(0f, time));
        }

        public void Show()
        {
            DOTween.Sequence()
                .Append(targetTransform.DOScale(1f, timeToReachNormalScale));
        }

        public void Show(float time)
        {
            DOTween.Sequence()
                .Append(targetTransform.DOScale(1f, time));
        }

        public void Show(float time, float scale)
        {
            DOTween.Sequence()
                .Append(targetTransform.DOScale(scale, time));
        }

        public void SetToTargetScale(float scale, float time)
        {
            DOTween.Sequence()
            .Append(targetTransform.DOScale(scale, time));
        }
    }
}

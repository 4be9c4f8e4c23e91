/*
 * Pops a title text in by scaling it from zero up to targetScaleUpScale and then back to 1, as two
 * consecutive tweens.
 */
using DG.Tweening;
using RalneVia;
using UnityEngine;
namespace Assets.Scripts.UI.UpgradeInfoModal {
    public class UpgradeInfoTitleTextAnimator : DJBehaviour {
        [Header("Tweening"), Space]
        [SerializeField]
        private float targetScaleUpScale;
        [SerializeField]
        private float timeToReachScaleUpScale;
        [SerializeField]
        private float timeToReachNormalScale;

        [Header("UI References"), Space]
        [SerializeField]
        private Transform textTransform;

        public void Animate() {
            textTransform.localScale = Vector3.zero;

            // Both steps are timed with timeToReachNormalScale, so the full pop lasts twice that
            // value.
            DOTween.Sequence()
                .Append(textTransform.DOScale(targetScaleUpScale, timeToReachNormalScale))
                .Append(textTransform.DOScale(1f, timeToReachNormalScale));
        }

        /// <summary>
        /// Hides the text instantly, ready for the next Animate.
        /// </summary>
        public void Reset() {
            textTransform.localScale = Vector3.zero;
        }
    }
}

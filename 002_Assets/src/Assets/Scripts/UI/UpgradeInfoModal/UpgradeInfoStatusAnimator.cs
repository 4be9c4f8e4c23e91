/*
 * Plays a staggered pop-in for four status elements: the icon, the name, the previous value and
 * the upgrade amount. Each element starts at zero scale, grows to the punch scale, settles back to
 * 1 and waits briefly before the next one starts. Animate and Reset both kill any running sequence
 * first, so a restart or reset never leaves an older tween working on the same scales.
 */
using DG.Tweening;
using RalneVia;
using UnityEngine;
namespace Assets.Scripts.UI.UpgradeInfoModal {
    public class UpgradeInfoStatusAnimator : DJBehaviour {
        [SerializeField, Header("UI References"), Space]
        private Transform iconTransform;
        [SerializeField]
        private Transform nameTransform;
        [SerializeField]
        private Transform previousValue;
        [SerializeField]
        private Transform upgradeAmountValue;
        [SerializeField, Space, Header("Tweening")]
        private float targetPunchUpScale = 1.25f;
        [SerializeField]
        private float timeToReachPunchUpScale = 0.2f;
        [SerializeField]
        private float timeToNormalize = 0.1f;
        [SerializeField]
        private float timeInBetween = 0.05f;
        /// <summary>
        /// Holds the running sequence so that it can be killed; OnComplete sets it back to null
        /// once the sequence finishes.
        /// </summary>
        private Sequence showSequences;
        public void Animate() {
            if (showSequences != null)
                showSequences.Kill();

            // Zeroing first means every element begins hidden, even if a previous run was killed
            // partway through.
            iconTransform.localScale = Vector3.zero;
            nameTransform.localScale = Vector3.zero;
            previousValue.localScale = Vector3.zero;
            upgradeAmountValue.localScale = Vector3.zero;

            // With the default values each element takes 0.2 + 0.1 + 0.05 = 0.35 s, so the whole
            // sequence lasts 1.4 s and the last element starts growing at 1.05 s.
            showSequences = DOTween.Sequence()
                .Append(iconTransform.DOScale(targetPunchUpScale, timeToReachPunchUpScale))
                .Append(iconTransform.DOScale(1f, timeToNormalize))
                .AppendInterval(timeInBetween)

                .Append(nameTransform.DOScale(targetPunchUpScale, timeToReachPunchUpScale))
                .Append(nameTransform.DOScale(1f, timeToNormalize))
                .AppendInterval(timeInBetween)

                .Append(previousValue.DOScale(targetPunchUpScale, timeToReachPunchUpScale))
                .Append(previousValue.DOScale(1f, timeToNormalize))
                .AppendInterval(timeInBetween)

                .Append(upgradeAmountValue.DOScale(targetPunchUpScale, timeToReachPunchUpScale))
                .Append(upgradeAmountValue.DOScale(1f, timeToNormalize))
                .AppendInterval(timeInBetween)
                .OnComplete(() => { showSequences = null; });
        }
        /// <summary>
        /// Hides all four elements at once without animating, after stopping any sequence still in
        /// progress.
        /// </summary>
        public void Reset() {
            if (showSequences != null)
                showSequences.Kill();

            iconTransform.localScale = Vector3.zero;
            nameTransform.localScale = Vector3.zero;
            previousValue.localScale = Vector3.zero;
            upgradeAmountValue.localScale = Vector3.zero;
        }
    }
}

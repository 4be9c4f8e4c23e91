using UnityEngine;
using RalneVia;
using DG.Tweening;

namespace Assets.Scripts.Tutorial.MetaGameTutorial
{
    public class MetaGameHandTweening : DJBehaviour
    {
        //Essentially the invisible CONTAINER of the hand - this is to deliminate between the actual hand transform and the visual's container gameobject
        [SerializeField]
        [Space]
        [Header("UI Reference")]
        private Transform handVisualContainer;

        [Space]
        [SerializeField]
        [Header("Tweening")]
        private float targetScaleUp;
        [SerializeField]
        private float scaleUpOvershootTime;
        [SerializeField]
        private float timeToCorrectOvershoot;
        [SerializeField]
        private float scaleDownTime;

        private Sequence handSequence;

        #region Tween methods
        public void ShowHand()
        {
            NewSequence();
            // The hand overshoots, then settles. Example: with targetScaleUp 1.2 it scales to 1.2
            // over scaleUpOvershootTime, then back to 1 over timeToCorrectOvershoot.
            handSequence.Append(handVisualContainer.DOScale(targetScaleUp, scaleUpOvershootTime))
                .Append(handVisualContainer.DOScale(1, timeToCorrectOvershoot));
        }

        public void HideHand()
        {
            NewSequence();
            handSequence.Append(handVisualContainer.DOScale(0, scaleDownTime));
        }

        public void PauseTween()
        {
            // Pause, resume and kill act on the latest sequence. handSequence stays null until the
            // first ShowHand or HideHand.
            handSequence.Pause();
        }

        public void ResumeTween()
        {
            handSequence.Play();
        }

        public void KillTween()
        {
            handSequence.Kill();
        }

        //A sequence plays its tweens one after the other once it starts: each show or hide is a new one, in place of the last
        private void NewSequence()
        {
            // Killing the old sequence stops a half-finished show or hide from fighting the new
            // one over the scale.
            if (handSequence != null)
                handSequence.Kill();
            handSequence = DOTween.Sequence();
        }
        #endregion
    }
}

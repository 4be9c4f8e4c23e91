/*
 * Runs the upgrade reveal as one coroutine. It resets the card, title, XP scale and stat bars,
 * then animates the card in, slides it over, animates the stat bars and punches the XP element.
 */
using Assets.Scripts.UI.Metagame.EntitySelectionMenu.EntitySelectionEntries.WindowComponents;
using Assets.Scripts.UI.Tweens;
using Assets.Scripts.UI.UpgradeInfoModal;
using DG.Tweening;
using RalneVia;
using System.Collections;
using UnityEngine;

namespace Asset.Scripts.UI.UpgradeInfoModal
{
    public class UpgradeInfoAnimatorController : DJBehaviour
    {
        [ComponentRef]
        UpgradeInfoTitleTextAnimator titleTextAnimator;
        [ComponentRef]
        UpgradeInfoCardAnimator cardAnimator;
        [ComponentRef]
        StatBarsDisplay statBarDisplay;
        [ComponentRef]
        TargetedScaleTween xpScaleTweener;

        IEnumerator AnimateCardUpgrade()
        {
            // The resets run first so a restarted animation begins from the hidden state, whatever
            // the previous run left behind.
            cardAnimator.Reset();
            titleTextAnimator.Reset();
            xpScaleTweener.ZeroOut();
            statBarDisplay.ResetTweens();
            yield return new WaitForSeconds(0.5f);
            yield return cardAnimator.AnimateIn().WaitForCompletion();
            yield return new WaitForSeconds(0.5f);
            yield return cardAnimator.SlideOver().WaitForCompletion();
            yield return statBarDisplay.StartAnimatingStatBars();
            xpScaleTweener.PunchUpAndDown(zeroOut: true);
        }

        public void StartAnimationOfUpgrade()
        {
            // Stopping first means a call made mid-animation restarts it instead of running two
            // coroutines at once.
            StopAllCoroutines();
            StartCoroutine(AnimateCardUpgrade());
        }
    }
}

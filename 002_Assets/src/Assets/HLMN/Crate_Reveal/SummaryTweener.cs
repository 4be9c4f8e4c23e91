/*
 * Fades an assigned CanvasGroup fully in or fully out with DOTween, each direction using its own
 * serialized duration.
 */
using DG.Tweening;
using RalneVia;
using UnityEngine;

namespace Asset.Scripts.CrateReveal
{
    public class SummaryTweener : DJBehaviour
    {
        [SerializeField] private CanvasGroup canvasGroup;
        /// <summary>
        /// Durations are in seconds; a duration of zero makes the fade finish at once.
        /// </summary>
        [SerializeField] private float timeToShowCanvasGroup, timeToHideCanvasGroup;

        public SummaryTweener() { }

        public void ShowCanvasGroup()
        {
            canvasGroup.DOFade(1.0f, timeToShowCanvasGroup);
        }

        public void HideCanvasGroup()
        {
            canvasGroup.DOFade(0.0f, timeToHideCanvasGroup);
        }
    }
}

/*
 * Shows one planet either as a static sprite or as a Spine skeleton, chosen in Initialize by
 * whether the planet has skeleton data. SetActive builds a DOTween sequence that scales and fades
 * the image for show or hide. The centred primary planet gets a slower eased scale only, while
 * neighbours get a faster scale plus fade and a Spine trigger. An instant call completes the
 * sequence at once.
 */
using Assets.Scripts.Metagame;
using DG.Tweening;
using RalneVia;
using Spine.Unity;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

namespace Assets.Scripts.UI.BattleCanvas
{
    public class PlanetView : DJBehaviour
    {
        [SerializeField, Header("UI References"), Space]
        private Image planetImage;
        [SerializeField] private SkeletonGraphic skeletonGraphic;
        [SerializeField] private Animator spineAnimator;

        /// <summary>
        /// Container anchoredPosition.x that centres this view, written and read by the scroller.
        /// </summary>
        public float CorrespondingContainerPosition { get; set; }

        private Planet Planet;

        private float primaryAnimationDuration = UISettings.FramesToSeconds(15);
        private float secondaryAnimationDuration = UISettings.FramesToSeconds(10);
        private float fadeDuration = UISettings.FramesToSeconds(4);

        public void Initialize(Planet planet)
        {
            Planet = planet;

            // Without skeleton data, the sprite is shown and the skeleton object hidden; otherwise
            // the reverse.
            if (planet.SkeletonData == null)
            {
                planetImage.sprite = planet.Sprite;
                skeletonGraphic.gameObject.SetActive(false);
            }
            else
            {
                planetImage.gameObject.SetActive(false);
                skeletonGraphic.gameObject.SetActive(true);

                skeletonGraphic.skeletonDataAsset = planet.SkeletonData;
                skeletonGraphic.startingLoop = true;
                skeletonGraphic.startingAnimation = planet.AnimationName;
                // Rebuilds the skeleton graphic, so the new data asset and looping starting
                // animation take effect.
                skeletonGraphic.Initialize(true);
            }
        }

        public void SetActive(bool active, bool primary, bool instant, float delay = 0)
        {
            Sequence tweenSequence = DOTween.Sequence();
            // The delay holds back the whole sequence, letting the scroller stagger neighbours.
            tweenSequence.SetDelay(delay);

            if (active)
            {
                if (primary)
                {
                    // Animate the primary planet (in the center being displayed)
                    tweenSequence.Append(planetImage.transform.DOScale(1, primaryAnimationDuration).SetEase(Ease.InOutBack));
                }
                else
                {
                    // Animate the secondary planet (one to the left or right of center)
                    tweenSequence.Append(planetImage.transform.DOScale(1, secondaryAnimationDuration).SetEase(Ease.OutBack));
                    tweenSequence.Join(planetImage.DOFade(1, fadeDuration));

                    // Spine triggers fire only when the skeleton is the active display.
                    if (skeletonGraphic.gameObject.activeInHierarchy)
                    {
                        spineAnimator.SetTrigger("show");
                    }
                }
            }
            else
            {
                if (primary)
                {
                    // Animate the primary planet (in the center being displayed)
                    tweenSequence.Append(planetImage.transform.DOScale(0.85f, primaryAnimationDuration).SetEase(Ease.InOutBack));
                }
                else
                {
                    // Animate the secondary planet (one to the left or right of center)
                    tweenSequence.Append(planetImage.transform.DOScale(0, secondaryAnimationDuration).SetEase(Ease.InBack));
                    tweenSequence.Join(planetImage.DOFade(0, fadeDuration));

                    if (skeletonGraphic.gameObject.activeInHierarchy)
                    {
                        spineAnimator.SetTrigger("hide");
                    }
                }

            }

            if (instant)
            {
                // Complete jumps every tween to its end value at once. Initialize uses this,
                // leaving neighbours at scale 0 and fully transparent, and the starting planet at
                // 0.85.
                tweenSequence.Complete();
            }
        }
    }
}

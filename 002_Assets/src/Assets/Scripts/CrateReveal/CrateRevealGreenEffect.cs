/*
 * Shows a Spine effect on a SkeletonGraphic by growing it from zero scale to a configured size. It
 * plays a one-shot start animation that hands off to a looping one. Awake hides the effect at zero
 * scale. ShowEffect rebuilds the graphic with the configured skin before playing. Reset shrinks it
 * back to zero, and OnDisable calls Reset, so the effect is hidden again whenever the object is
 * disabled.
 */
using HeliumMetagame.DataModels.Entities;
using DG.Tweening;
using RalneVia;
using Spine;
using Spine.Unity;
using UnityEngine;

namespace Assets.Scripts.CrateReveal
{
    public class CrateRevealGreenEffect : DJBehaviour
    {
        #region Inspector Exposed


        [Space]
        [Header("Spine Related")]
        [SerializeField] private SkeletonDataAsset effectSpineAsset;
        [SerializeField] private SkeletonGraphic animationGraphic;

        /// <summary>
        /// Cached AnimationState of animationGraphic; it is read again after every Initialize call.
        /// </summary>
        private global::Spine.AnimationState animationState;

        [SerializeField, SpineAnimation(dataField = "effectSpineAsset")]
        private string startAnimation = "CardEffectStart";

        [SerializeField, SpineAnimation(dataField = "effectSpineAsset")]
        private string loopAnimation = "CardEffectLoop";

        [SerializeField, SpineSkin(dataField = "effectSpineAsset")]
        private string skin = "CardEffect_RevealUnlocked";

        [Space]
        [Header("Misc")]
        [SerializeField] private float normalScale = 2f;

        #endregion
        #region Overrides
        protected override void Awake()
        {
            base.Awake();

            // Zero scale keeps the effect invisible until ShowEffect sets normalScale.
            animationGraphic.gameObject.transform.localScale = Vector3.zero;
            animationState = animationGraphic.AnimationState;
        }
        #endregion
        #region Event Handling
        public void ShowEffect()
        {
            animationGraphic.initialSkinName = skin;
            animationGraphic.startingAnimation = startAnimation;
            // Reinitializing applies the new skin and starting animation, so the state is fetched
            // again on the next line.
            animationGraphic.Initialize(true);
            animationState = animationGraphic.AnimationState;

            animationGraphic.gameObject.transform.localScale = new Vector3(normalScale, normalScale, normalScale);
    
            // SetAnimation replaces whatever track 0 plays, and the loop queued with zero delay
            // begins when the start animation ends.
            animationState.SetAnimation(0, startAnimation, false);
            animationState.AddAnimation(0, loopAnimation, true, 0f);
        }

        public void Reset()
        {
            animationGraphic.gameObject.transform.localScale = Vector3.zero;
        }

        private void OnDisable()
        {
            Reset();
        }
        #endregion
    }
}

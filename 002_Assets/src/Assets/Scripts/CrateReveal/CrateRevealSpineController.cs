/*
 * Drives a crate SkeletonGraphic through enter, closed idle, open, open idle and jump animations,
 * all on track 0. ShowCrate finds the crate's PlayfabItem by a name match. It can swap in that
 * item's skeleton data, then applies the item's skin and rebuilds the graphic starting on the
 * enter animation. The remaining public methods work on the cached AnimationState, so they should
 * follow ShowCrate. Each one-shot animation they set is followed by a looping idle queued with
 * zero delay.
 */
using RalneVia;
using Spine;
using Spine.Unity;
using UnityEngine;

namespace Assets.Scripts.CrateReveal
{
    public class CrateRevealSpineController : DJBehaviour
    {
        #region Inspector Exposed
        [Space]
        [SerializeField]
        [Header("Spine Related")]
        private SkeletonDataAsset crateSpineAsset;
        [SerializeField] private SkeletonGraphic crateAnimation;
        /// <summary>
        /// Refreshed after each Initialize, since rebuilding the graphic may give it a new
        /// AnimationState.
        /// </summary>
        private global::Spine.AnimationState crateAnimationState;

        [Space]
        [Header("Crate Data")]
        [SerializeField] private PlayfabItemList playfabItemList;

        [SerializeField, SpineAnimation(dataField = "crateSpineAsset")]
        private string enterAnimation = "Setup";

        [SerializeField, SpineAnimation(dataField = "crateSpineAsset")]
        private string openAnimation = "Open";

        [SerializeField, SpineAnimation(dataField = "crateSpineAsset")]
        private string idleClosedAnimation = "IdleLoop";

        [SerializeField, SpineAnimation(dataField = "crateSpineAsset")]
        private string idleOpenAnimation = "OpenedLoop";

        [SerializeField, SpineAnimation(dataField = "crateSpineAsset")]
        private string jumpAnimation = "Jump";
        #endregion
        #region Overrides
        protected override void Awake()
        {
            base.Awake();
            crateAnimationState = crateAnimation.AnimationState;
        }
        #endregion
        #region Utility
        /// <summary>
        /// Returns the skin of the first item whose name contains crateId as a substring, so the
        /// list order decides ties. With no match it falls back to the "default" skin.
        /// </summary>
        private string FindSkin(string crateId)
        {
            foreach (PlayfabItem item in playfabItemList.Value)
            {
                if (item.name.Contains(crateId))
                {
                    return item.Skin;
                }
            }

            return "default";
        }

        /// <summary>
        /// Uses the same substring match as FindSkin but returns the whole item, or null when
        /// nothing matches.
        /// </summary>
        private PlayfabItem FindPlayFabItem(string crateId)
        {
            foreach (PlayfabItem item in playfabItemList.Value)
            {
                if (item.name.Contains(crateId))
                {
                    return item;
                }
            }

            return null;
        }
        #endregion
        #region Event Handling
        public void ShowCrate(string crateId, bool findSkeletonData=true)
        {
            //This lets us call ShowCrate from elsewhere without changing the crate anim version
            if (findSkeletonData)
            {
                // Requires crateId to match some item, because FindPlayFabItem returns null
                // otherwise. Passing false keeps the skeleton data the graphic already has, which
                // is how the backing controller is shown.
                crateAnimation.skeletonDataAsset = FindPlayFabItem(crateId).SkeletonDataAsset;
            }

            string skinToUse = FindSkin(crateId);
            crateAnimation.initialSkinName = skinToUse;
            crateAnimation.startingAnimation = enterAnimation;
            // Initialize(true) rebuilds the skeleton with the chosen skin and starts the enter
            // animation.
            crateAnimation.Initialize(true);
            crateAnimationState = crateAnimation.AnimationState;
        }

        public void QueueClosedIdle()
        {
            // Reads the state again so the idle is queued on the instance made by the latest
            // ShowCrate.
            crateAnimationState = crateAnimation.AnimationState;
            // Queued behind the enter animation that ShowCrate started, so the crate plays its
            // entrance once and then loops the closed idle.
            crateAnimationState.AddAnimation(0, idleClosedAnimation, true, 0f);
        }

        public void OpenCrate()
        {
            // SetAnimation interrupts the current entry, so opening cuts the closed idle short;
            // the open idle loop follows.
            crateAnimationState.SetAnimation(0, openAnimation, false);
            crateAnimationState.AddAnimation(0, idleOpenAnimation, true, 0f);
        }

        public void AwardCard()
        {
            // Every call restarts the jump, so awarding several cards in a row replays it from the
            // start each time before the open idle resumes.
            crateAnimationState.SetAnimation(0, jumpAnimation, false);
            crateAnimationState.AddAnimation(0, idleOpenAnimation, true, 0f);
        }

        public void SetBackgroundSequence()
        {
            // Replays the enter animation into the closed idle; CrateRevealer uses this on the
            // backing crate.
            crateAnimationState.SetAnimation(0, enterAnimation, false);
            crateAnimationState.AddAnimation(0, idleClosedAnimation, true, 0f);
        }
        #endregion
    }
}

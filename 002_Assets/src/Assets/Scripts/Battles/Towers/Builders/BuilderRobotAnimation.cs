/*
 * Drives the Spine skeleton of a builder robot. A SetUp overload must run first: it assigns the
 * skeleton data, rebuilds the skeleton, sets render sorting, caches the animation state and picks
 * a friendly or enemy skin. After that, the playback methods switch or queue animations, all on
 * track 0, so each one replaces or follows whatever is playing there.
 */
using RalneVia;
using Spine.Unity;
using Spine;
using UnityEngine;
using Assets.Scripts.Battles.Teams;

namespace Assets.Scripts.Battles.Towers.Builders
{
    public class BuilderRobotAnimation : DJBehaviour
    {
        [SerializeField, Space, Header("Spine Related")]
        private SkeletonDataAsset builderSpineAsset;

        [ComponentRef]
        private SkeletonAnimation skeletonAnimation;

        [ComponentRef]
        private MeshRenderer meshRenderer;

        [SerializeField, SpineSkin(dataField: "builderSpineAsset")]
        private string friendlySkin = "blue";

        [SerializeField, SpineSkin(dataField: "builderSpineAsset")]
        private string enemySkin = "red";

        [SerializeField, SpineAnimation(dataField: "builderSpineAsset")]
        private string moveAnimationState = "move_loop";

        [SerializeField, SpineAnimation(dataField: "builderSpineAsset")]
        private string stopAnimationState = "stop";

        [SerializeField, SpineAnimation(dataField: "builderSpineAsset")]
        private string capsuleMove = "capsule_move_loop";

        [SerializeField, SpineAnimation(dataField: "builderSpineAsset")]
        private string capsuleOpen = "capsule_open";

        [SerializeField]
        private bool startAnimation = true;

        [SerializeField]
        private bool loopAnimation = true;

        [SerializeField]
        private string sortingLayer = "UI";

        [SerializeField]
        private int orderInLayer = 10;

        /// <summary>
        /// Cached in InitializeSpine; the playback methods use it, so calling them before SetUp
        /// fails on a null reference.
        /// </summary>
        private global::Spine.AnimationState spineAnimationState;

        /// <summary>
        /// Picks friendlySkin when mine is true, otherwise enemySkin.
        /// </summary>
        public void SetUp(bool mine)
        {
            skeletonAnimation.skeletonDataAsset = builderSpineAsset;

            InitializeSpine();

            if(mine)
            {
                skeletonAnimation.Skeleton.SetSkin(friendlySkin); 
            }
            else
            {
                skeletonAnimation.Skeleton.SetSkin(enemySkin);
            }
        }

        /// <summary>
        /// Team-based variant: only TeamOne gets friendlySkin, and every other TeamID gets
        /// enemySkin.
        /// </summary>
        public void SetUp(TeamID teamId)
        {
            skeletonAnimation.skeletonDataAsset = builderSpineAsset;

            InitializeSpine();

            if(teamId == TeamID.TeamOne)
            {
                skeletonAnimation.Skeleton.SetSkin(friendlySkin); 
            }
            else
            {
                skeletonAnimation.Skeleton.SetSkin(enemySkin);
            }
        }

        private void InitializeSpine()
        {
            // Rebuilds the skeleton with overwrite so the data asset assigned just before is used;
            // the skeleton and animation state read below exist only after this.
            skeletonAnimation.Initialize(true);
            meshRenderer.sortingLayerName = sortingLayer;
            meshRenderer.sortingOrder = orderInLayer;

            spineAnimationState = skeletonAnimation.AnimationState;
            if(startAnimation)
            {
                // With startAnimation on, the capsule travel loop begins immediately, looping if
                // loopAnimation is set.
                spineAnimationState.SetAnimation(0, capsuleMove, loopAnimation);
            }
        }

        public void Stop(bool loop = false)
        {
            // SetAnimation drops whatever is on track 0 and plays the new state at once.
            spineAnimationState.SetAnimation(0, stopAnimationState, loop);
        }

        public void Move(bool loop = true)
        {
            spineAnimationState.SetAnimation(0, moveAnimationState, loop);
        }

        public void OpenCapsule(bool loop = false)
        {
            spineAnimationState.SetAnimation(0, capsuleOpen, loop);
        }

        public void MoveCapsule(bool loop = true)
        {
            spineAnimationState.SetAnimation(0, capsuleMove, loop);
        }

        public void QueueState(string state, bool loop = false)
        {
            // Appends after the current entry on track 0 with zero delay, so the state starts when
            // the current one ends; OpenCapsule followed by QueueState("IdleLoop", true) plays the
            // opening once, then loops the idle.
            spineAnimationState.AddAnimation(0, state, loop, 0f);
        }

        public void Flip(bool flip)
        {
            skeletonAnimation.skeleton.FlipX = flip;
        }

        public void SetAnimation(string state, bool loop = false)
        {
            // Queues rather than replaces, exactly like QueueState.
            spineAnimationState.AddAnimation(0, state, loop, 0f);
        }
    }
}

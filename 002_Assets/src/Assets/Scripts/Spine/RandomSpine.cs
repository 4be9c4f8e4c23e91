/*
 * On Awake, starts a randomly chosen looping animation on track 0 and applies a randomly chosen
 * skin to the object's Spine skeleton.
 */
using Spine;
using Spine.Unity;
using UnityEngine;
using RalneVia;

namespace Assets.Scripts.Spine
{
    public class RandomSpine : DJBehaviour
    {
        [SpineAnimation, SerializeField] private string[] animationStates = null;
        [SpineSkin, SerializeField] private string[] animationSkins = null;
        [ComponentRef] private SkeletonAnimation skelAnim = null;
        
        private global::Spine.AnimationState spineAnimationState = null;


        

        protected override void Awake()
        {

            base.Awake();

            skelAnim.Initialize(true);

            // Assign AnimationState once outside OnUpdate
            spineAnimationState = skelAnim.AnimationState;

            // The int overload of Random.Range excludes its maximum, so with three names the index
            // is 0, 1 or 2; both arrays need at least one entry.
            int randomAnimationIndex = Random.Range(0, animationStates.Length);
            spineAnimationState.SetAnimation(0, animationStates[randomAnimationIndex], true);
            randomAnimationIndex = Random.Range(0, animationSkins.Length);
            skelAnim.Skeleton.SetSkin(animationSkins[randomAnimationIndex]);

        }
    }
}

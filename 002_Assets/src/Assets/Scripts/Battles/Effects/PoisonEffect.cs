/*
 * Plays one of the listed Spine animations at random on track 0, without looping, after a random
 * wait between minWait and maxWait seconds, and repeats for as long as the component runs.
 */
using System.Collections;
using RalneVia;
using Spine;
using Spine.Unity;
using UnityEngine;

namespace Assets.Scripts.Battles.Effects
{
    public class PoisonEffect : DJBehaviour
    {
        [SpineAnimation("", "builderSpineAsset", true)] [SerializeField]
        private string[] animationNames;

        private global::Spine.AnimationState spineAnimationState;

        [SerializeField]
        private float minWait;

        [SerializeField]
        private float maxWait;

        private IEnumerator Start()
        {
            spineAnimationState = GetComponent<SkeletonAnimation>().AnimationState;
            while (true)
            {
                float t = Random.Range(minWait, maxWait);
                yield return new WaitForSeconds(t);
                // The integer overload excludes the upper bound, so every array index can be
                // picked.
                int animationIndex = Random.Range(0, animationNames.Length);
                spineAnimationState.SetAnimation(0, animationNames[animationIndex], false);
            }
        }
    }
}

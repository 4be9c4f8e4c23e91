/*
 * Unity Animator helpers that look up clip lengths or clips by name, plus coroutines that wait for
 * the current state's length before optionally deactivating the animator's GameObject.
 */
using System.Collections;
using RalneVia;
using UnityEngine;

namespace Assets.Scripts.Utilities
{
    public static class AnimatorUtil
    {
        /// <summary>
        /// Every clip is scanned and the last name match wins, so with duplicate names the later
        /// clip's length is returned; with no match the result is 1 second.
        /// </summary>
        public static float GetAnimationLength(this Animator anim, string animClip)
        {
            float length = 1f;
            RuntimeAnimatorController ac = anim.runtimeAnimatorController; //Get Animator controller

            for (int i = 0; i < ac.animationClips.Length; i++)
            {
                if (ac.animationClips[i].name == animClip)
                {
                    length = ac.animationClips[i].length;
                }
            }

            return length;
        }

        /// <summary>
        /// The wait length is read once, from the state current on the layer when the coroutine
        /// starts; a later state change does not extend it.
        /// </summary>
        public static IEnumerator WaitAnimationLength(Animator anim, int layer = 0)
        {
            yield return new WaitForSeconds(anim.GetCurrentAnimatorStateInfo(layer).length);
        }

        public static IEnumerator WaitAnimationLengthAndDeactivate(Animator anim, int layer = 0)
        {
            yield return new WaitForSeconds(anim.GetCurrentAnimatorStateInfo(layer).length);
            anim.gameObject.SetActive(false);
        }

        /// <summary>
        /// The delay is added after the state length, so a 2 second state with a delay of 0.5
        /// deactivates the object after 2.5 seconds.
        /// </summary>
        public static IEnumerator WaitAnimationLengthAndDeactivateDelayed(Animator anim, int layer, float delay)
        {
            yield return new WaitForSeconds(anim.GetCurrentAnimatorStateInfo(layer).length);
            yield return new WaitForSeconds(delay);
            anim.gameObject.SetActive(false);
        }

        /// <summary>
        /// Returns the first clip with that name, or null for a missing animator or no match,
        /// unlike GetAnimationLength, which falls back to 1.
        /// </summary>
        public static AnimationClip GetAnimationClipFromAnimator(Animator anim, string name)
        {
            if (!anim) return null;

            var allAnimations = anim.runtimeAnimatorController.animationClips;

            foreach (var animationClip in allAnimations)
            {
                if (animationClip.name == name)
                    return animationClip;
            }

            return null;
        }
    }
}

/*
 * Wraps a Spine SkeletonAnimation for client-side playback; every call is ignored unless a network
 * client is active. Animations are set or queued by name on track 0, either singly or from a
 * SpineAnimationState holding an immediate sequence and queued follow-ups. A skin is chosen by
 * whether the owner is friendly or an enemy. The sequence methods work on any track and return the
 * created track entry.
 */
using Assets.Scripts.Spine;
using RalneVia;
using Spine;
using Spine.Unity;
using UnityEngine;
using UnityEngine.Networking;

namespace Assets.Scripts.Battles.Towers {
    public class SpinePlayer : DJBehaviour {

        [ComponentRef]
        SkeletonAnimation skeletonAnimation;
        global::Spine.AnimationState spineAnimationState;

        [SerializeField]
        [SpineSkin]
        string friendlySkin;

        [SpineSkin]
        [SerializeField]
        string enemySkin;

        protected override void Awake () {
            // Forces the skeleton to initialize so that its AnimationState exists to be cached.
            base.Awake ();
            skeletonAnimation.Initialize (true);
            spineAnimationState = skeletonAnimation.AnimationState;
        }

        public global::Spine.AnimationState SpineAnimationState {
            get {
                return spineAnimationState;
            }
        }

        public void PlayAnimation (string state, bool loopable) {
            if (NetworkClient.active) {
                // Unknown animation names are skipped silently rather than passed to SetAnimation.
                if (spineAnimationState.Data.SkeletonData.FindAnimation (state) != null) {
                    spineAnimationState.SetAnimation (0, state, loopable);
                }
            }
        }

        public void QueueAnimation (string state, bool loopable) {
            if (NetworkClient.active) {
                if (spineAnimationState.Data.SkeletonData.FindAnimation (state) != null) {
                    // Appended after whatever is already queued on track 0, with no extra delay.
                    spineAnimationState.AddAnimation (0, state, loopable, 0);
                }
            }
        }

        public void SetAnimation (SpineAnimationState state) {
            if (NetworkClient.active) {
                // The immediate sequence replaces track 0, then each queued sequence is appended
                // in array order.
                var firstSequence = state.ImmediateSequence;
                PlayAnimation (firstSequence.AnimationName, firstSequence.Loopable);

                for (int i = 0; i < state.QeuedSequences.Length; i++) {
                    var nextSequence = state.QeuedSequences[i];
                    QueueAnimation (nextSequence.AnimationName, nextSequence.Loopable);
                }
            }
        }

        /// <summary>
        /// Unlike PlayAnimation, makes no name check. Returns null when no client is active, so
        /// callers must check the entry before using it.
        /// </summary>
        public TrackEntry SetAnimationSequence (int trackIndex, string state, bool loopable) {
            if (NetworkClient.active) {
                return spineAnimationState.SetAnimation (trackIndex, state, loopable);
            } else {
                return null;
            }
        }

        public TrackEntry QueueAnimationSequence (int trackIndex, string state, bool loopable, float delay) {
            if (NetworkClient.active) {
                return spineAnimationState.AddAnimation (trackIndex, state, loopable, delay);
            } else {
                return null;
            }
        }

        public void SetTeamBasedSkin (bool friendly) {
            if (NetworkClient.active) {
                if (friendly) {
                    skeletonAnimation.Skeleton.SetSkin (friendlySkin);
                } else {
                    skeletonAnimation.Skeleton.SetSkin (enemySkin);
                }
            }
        }
    }
}

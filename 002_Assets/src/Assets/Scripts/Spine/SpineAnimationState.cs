/*
 * Data assets describing one animation state for SpineController: sound clips played on entry, a
 * sequence set immediately, sequences queued after it, and flags that decide whether the state may
 * be interrupted or entered again while current. Each SpineSequence names an animation and whether
 * it loops.
 */
using Assets.Scripts.Audio;
using Assets.Scripts.Utilities;

using UnityEngine;

namespace Assets.Scripts.Spine
{
    [System.Serializable]
    public class SpineSequence
    {
        [SerializeField] private string animationName = null;
        public string AnimationName { get { return animationName; } }
        [SerializeField] private bool loopable = false;
        public bool Loopable { get { return loopable; } }
    }

    [CreateAssetMenu(fileName = "AnimSequence", menuName = "Data/AnimationSequence")]
    public class SpineAnimationState : DJScriptableObject
    {
        public PlayableAudioClip[] AudioClips;
        [SerializeField] private SpineSequence immediateSequence;
        public SpineSequence ImmediateSequence { get { return immediateSequence; } }
        [SerializeField] private SpineSequence[] qeuedSequences;
        public SpineSequence[] QeuedSequences { get { return qeuedSequences; } }
        [SerializeField] private bool repeatable = false;
        public bool Repeatable { get { return repeatable; } }
        /// <summary>
        /// Defaults to true, so a new state can be replaced unless this is cleared.
        /// </summary>
        [SerializeField] private bool interuptable = true;
        public bool Interuptable { get { return interuptable; } }
    }
}

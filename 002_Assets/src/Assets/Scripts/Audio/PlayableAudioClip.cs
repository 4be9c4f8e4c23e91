/*
 * Asset describing how TurretSoundEffectRelay plays one clip: which of its sources, mixer group,
 * one-shot or normal play, delay, looping and optional fade-in.
 */
using UnityEngine;
using UnityEngine.Audio;
using Assets.Scripts.Utilities;
using DG.Tweening;

namespace Assets.Scripts.Audio{
    [CreateAssetMenu(fileName = "PlayableAudioClip", menuName = "Data/PlayableAudioClip/PlayableAudioClip")]
    public class PlayableAudioClip : DJScriptableObject{
        /// <summary>
        /// Cast to int, this becomes the key into the relay's per-id source dictionary.
        /// </summary>
        public AudioSourceId SourceId;
        public AudioClip Clip;
        public AudioMixerGroup Group;
        public bool PlayAsOneShot;
        public float Delay;
        public bool Loopable;
        public bool FadeIn;
        public float FadeDuration;
    }
}

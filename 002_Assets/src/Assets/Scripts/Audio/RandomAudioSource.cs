/*
 * Picks a clip from a weighted list and plays it on an AudioSource, either the serialized override
 * or the one on this object, by default each time the component is enabled.
 */
using UnityEngine;
using UnityEngine.Networking;
using RalneVia;

namespace Assets.Scripts.Audio{
    [RequireComponent(typeof(AudioSource))]
    public class RandomAudioSource : DJBehaviour{

        public bool playOnEnable = true;
        public WeightedAudioList clips;

        [SerializeField]
        AudioSource sourceOverride;

        [ComponentRef]
        AudioSource source;

        [SingletonRef]
        AudioManager audioManager;

        void OnEnable(){
            if(sourceOverride != null){
                source = sourceOverride;
            }

            // On a network server the source is disabled, and PlayRandomClip returns before
            // playing anything.
            if(NetworkServer.active){
                source.enabled = false;
            }

            if(playOnEnable){
                PlayRandomClip();
            }
        }

        public void PlayRandomClip(){
            // Nothing plays on a server or while the AudioManager singleton reports sound effects
            // muted.
            if(NetworkServer.active || audioManager.IsSFXMuted()){
                return;
            }

            AudioClip clip = clips.WeightedSelection();

            source.clip = clip;
            source.Play();
        }
    }
}

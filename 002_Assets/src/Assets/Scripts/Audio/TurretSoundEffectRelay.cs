/*
 * Gives an object one AudioSource per AudioSourceId value, so sounds of different kinds can play,
 * stop and be replaced independently. Awake creates those sources on a new child object, but
 * creates none on a network server. PlaySound configures the source chosen by a PlayableAudioClip
 * and starts it. StopSounds stops every source, and ClearChargeSounds stops only the two charge
 * sources.
 */
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Networking;
using System;
using System.Collections.Generic;
using DG.Tweening;
using RalneVia;

namespace Assets.Scripts.Audio{
    public class TurretSoundEffectRelay : DJBehaviour{

        [SingletonRef] AudioManager audioManager;

        /// <summary>
        /// Keys run from 0 to numSources - 1 and are compared against AudioSourceId values cast to
        /// int; the dictionary stays empty on a server.
        /// </summary>
        Dictionary<int, AudioSource> audioSourceDictionary = new Dictionary<int, AudioSource>();
        int numSources;

        protected override void Awake(){
            base.Awake();

            GameObject obj;
            if(NetworkServer.active){
            	return;
            }
            

            obj = new GameObject();
            obj.transform.parent = gameObject.transform;

            // One source per enum name, keyed 0, 1, 2 and so on; these keys match the enum values
            // only while those values run consecutively from 0.
            numSources = System.Enum.GetNames(typeof(AudioSourceId)).Length;

            for(int i = 0; i < numSources; i++){
                AudioSource tempSource = obj.AddComponent<AudioSource>();
                tempSource.playOnAwake = false;

                audioSourceDictionary.Add(i, tempSource);
            }
        }

        public void PlaySound(PlayableAudioClip clip){
            if(NetworkServer.active || audioManager.IsSFXMuted()){
                return;
            }

            AudioSource source = null;
            audioSourceDictionary.TryGetValue((int)clip.SourceId, out source);

            // An id with no matching key leaves source null, so the request is logged and dropped.
            if(source == null){
                Debug.Log("Could not get you an audio source, check");
                return;
            }

            source.clip = clip.Clip;
            source.outputAudioMixerGroup = clip.Group;
            source.loop = clip.Loopable;

            // Fade-in sets the volume to 0 and tweens it to 1 over FadeDuration, starting before
            // playback.
            if(clip.FadeIn){
                source.volume = 0f;
                source.DOFade(1f, clip.FadeDuration);
            }

            // PlayOneShot layers the clip over whatever the source is already playing and ignores
            // Delay. Otherwise the source's assigned clip restarts, after Delay seconds when Delay
            // is positive.
            if(clip.PlayAsOneShot){
                source.PlayOneShot(clip.Clip);
            }else{
                if(clip.Delay > 0f){
                    source.PlayDelayed(clip.Delay);
                }else{
                    source.Play();  
                }
            }
        }

        public void StopSounds(){
            if(NetworkServer.active){
                return;
            }

            foreach(var pair in audioSourceDictionary){
                AudioSource source = pair.Value;
                source.Stop();
            }
        }

        public void ClearChargeSounds(){
            if(NetworkServer.active){
                return;
            }

            // Only these two sources are stopped; sounds on the other sources keep playing.
            AudioSource chargeSource = audioSourceDictionary[(int)AudioSourceId.Charge];
            AudioSource unreloadedChargeSource = audioSourceDictionary[(int)AudioSourceId.UnreloadedCharge];

            chargeSource.Stop();
            unreloadedChargeSource.Stop();
        }
    }
}

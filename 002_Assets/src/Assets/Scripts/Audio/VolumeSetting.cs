/*
 * Controls one exposed AudioMixer volume parameter, with muting, clamped levels and persistence to
 * PlayerPrefs. SetUp has to run first: it restores the saved level, defaulting to maxVolume, and
 * derives IsMuted from it. Every change then reads the parameter back from the mixer and stores
 * that value under playerPrefKey.
 */
using UnityEngine;
using UnityEngine.Audio;
using Assets.Scripts.Utilities;

namespace Assets.Scripts.Audio{
    [CreateAssetMenu(fileName = "VolumeSetting", menuName = "Data/VolumeSetting/VolumeSetting")]
    public class VolumeSetting : DJScriptableObject{
        
        [SerializeField] float maxVolume;
        [SerializeField] float muteVolume;

        [SerializeField] AudioMixer mixer;
        [SerializeField] string volumeParameter;
        [SerializeField] string playerPrefKey;

        [HideInInspector]
        public bool IsMuted = false;

        public void Mute(){
            IsMuted = true;
            mixer.SetFloat(volumeParameter, muteVolume);
            SaveAudioLevel();
        }

        public void UnMute(){
            IsMuted = false;            
            mixer.SetFloat(volumeParameter, maxVolume);
            SaveAudioLevel();
        }

        public void SetVolumeLevel(float level){
            // Example: with muteVolume -80 and maxVolume 0, a request of 5 becomes 0 and a request
            // of -100 becomes -80.
            level = Mathf.Clamp(level, muteVolume, maxVolume);

            mixer.SetFloat(volumeParameter, level);

            IsMuted = IsVolumeMuted();            
            SaveAudioLevel();
        }

        void SaveAudioLevel(){
            float level = 0.0f;

            // Stores the value the mixer actually holds after the change, not the value that was
            // requested.
            mixer.GetFloat(volumeParameter, out level);
            PlayerPrefs.SetFloat(playerPrefKey, level);
        }

        bool approximateEquality(float a, float b, float tolerence){
            return Mathf.Abs(a - b) < tolerence;
        }

        /// <summary>
        /// Counts as muted when the mixer value is within 0.1 of muteVolume, for example -79.95
        /// against -80. In that case it also calls Mute, which snaps the parameter to muteVolume,
        /// sets IsMuted and saves, so this query changes state.
        /// </summary>
        public bool IsVolumeMuted(){
            bool retVal = false;
            float volume = 0f;

            mixer.GetFloat(volumeParameter, out volume);

            if(approximateEquality(volume, muteVolume, 0.1f)){
                retVal = true;
                Mute();
            }
            
            return retVal;
        }

        public void SetUp(){
            float savedLevel = PlayerPrefs.GetFloat(playerPrefKey, maxVolume);
            mixer.SetFloat(volumeParameter, savedLevel);

            IsMuted = IsVolumeMuted();
        }

    }
}

/*
 * Connects the music and sound-effect VolumeSettings to game configuration settings and to UI
 * actions. Once the GameConfiguration singleton is available, each group's current choice is
 * applied and a subscription keeps it in step with later changes. The remaining public methods
 * mute, unmute, toggle or set levels on the same two settings directly.
 */
using UnityEngine;
using UnityEngine.Audio;
using RalneVia;
using Assets.Scripts.Settings;

namespace Assets.Scripts.Audio{
	public class VolumeSettingController : DJBehaviour{

        public VolumeSetting musicVolumeSetting;
        public VolumeSetting sfxVolumeSetting;

        [SerializeField]
        Setting musicSetting;

        [SerializeField]
        SettingChoice musicOn;

        [SerializeField]
        SettingChoice musicOff;

        [SerializeField]
        Setting sfxSetting;

        [SerializeField]
        SettingChoice sfxOn;

        [SerializeField]
        SettingChoice sfxOff;

        void Awake(){
            base.Awake();
            // Current choices are applied before subscribing, so the mixers match the
            // configuration from the start and then follow its changes.
            Singletons.Depend<GameConfiguration>(configuration => {
                SetMusicOnOff(configuration.GetConfiguration(musicSetting));
                configuration.Subscribe(musicSetting, SetMusicOnOff);

                SetSfxOnOff(configuration.GetConfiguration(sfxSetting));
                configuration.Subscribe(sfxSetting, SetSfxOnOff);
            });
        }

        #region Music Settings
        public void SetMusicOnOff(SettingChoice choice){
            // A choice that is neither musicOn nor musicOff leaves the music group unchanged.
            if(choice == musicOn){
                UnMuteMusicGroup();
            }else if(choice == musicOff){
                MuteMusicGroup();
            }
        }

        public void MuteMusicGroup(){
            musicVolumeSetting.Mute();
        }

        public void UnMuteMusicGroup(){
            musicVolumeSetting.UnMute();
        }

        /// <summary>
        /// Decides from the IsMuted flag, which SetUp, Mute, UnMute and SetVolumeLevel keep in line
        /// with the mixer.
        /// </summary>
        public void ToggleMusicGroup(){
            if(musicVolumeSetting.IsMuted)
                musicVolumeSetting.UnMute();
            else
                musicVolumeSetting.Mute();
                   
        }

        /// <summary>
        /// The level is clamped to the setting's range, and a level within 0.1 of the mute value
        /// also marks the group muted.
        /// </summary>
        public void SetMusicLevel(float musicLevel){
            musicVolumeSetting.SetVolumeLevel(musicLevel);
        }

        #endregion
        #region SFX Settings
        public void SetSfxOnOff(SettingChoice choice){
            // A choice that is neither sfxOn nor sfxOff leaves the sound-effect group unchanged.
            if(choice == sfxOn){
                UnMuteSoundEffectGroup();
            }else if(choice == sfxOff){
                MuteSoundEffectGroup();
            }
        }

        public void MuteSoundEffectGroup(){
            sfxVolumeSetting.Mute();
        }

        public void UnMuteSoundEffectGroup(){
            sfxVolumeSetting.UnMute();
        }

        public void ToggleSoundEffectGroup(){
            if(sfxVolumeSetting.IsMuted)
                sfxVolumeSetting.UnMute();
            else
                sfxVolumeSetting.Mute();
        }

        /// <summary>
        /// Clamped the same way as the music level, and saved to preferences on each call.
        /// </summary>
        public void SetSfxLevel(float sfxLevel){
            sfxVolumeSetting.SetVolumeLevel(sfxLevel);
        }
        #endregion
    }
}

/*
 * Plays menu or battle music on its own AudioSource according to the scene just loaded, and
 * answers mute queries from its VolumeSetting assets. Awake registers the instance as a singleton.
 * Start restores each VolumeSetting from saved preferences. The scene-loaded handler is attached
 * only while the component is enabled. Clip changes are cross-faded with DOTween, and nothing is
 * played while a network server is active.
 */
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using RalneVia;
using DG.Tweening;

namespace Assets.Scripts.Audio{
    [RequireComponent(typeof(AudioSource))]
    public class AudioManager : DJBehaviour, RalneVia.SingletonSystem.Singleton{

        /// <summary>
        /// Order matters: IsMusicMuted reads index 0 and IsSFXMuted reads index 1, so the music
        /// setting must come first and the sound-effect setting second.
        /// </summary>
        [SerializeField] VolumeSetting[] volumeSettings;

        [ComponentRef] AudioSource musicSource;
        [SerializeField] AudioClip menuMusicClip;
        [SerializeField] AudioClip battleMusicClip;
        [SerializeField] string battleSceneName;
        [SerializeField] string menuSceneName;
        [SerializeField] float fadeDuration = 1f;

        protected override void Awake(){
            base.Awake();

            Singletons.Register<AudioManager>(this);
        }

        void Start(){
            SetUpSettings();
        }

        void OnEnable(){
            SceneManager.sceneLoaded += OnSceneLoaded;
        }

        /// <summary>
        /// With no clip yet, the scene's clip starts at volume 0 and fades to 1. With a different
        /// clip, the current one fades to 0 and the new clip is swapped in only in the fade's
        /// completion callback, then faded back up. If the same clip is already set, nothing
        /// happens, so music carries on across scenes that share it. Clips are compared by name,
        /// and scenes matching neither name leave the music as it is.
        /// </summary>
        void OnSceneLoaded(Scene scene, LoadSceneMode mode){
            if(NetworkServer.active){
                return;
            }

            if(scene.name == menuSceneName){
                if(musicSource.clip == null){
                    musicSource.clip = menuMusicClip;
                    musicSource.volume = 0f;
                    musicSource.Play();
                    musicSource.DOFade(1f, fadeDuration);
                }else if(musicSource.clip.name != menuMusicClip.name){
                    musicSource.DOFade(0f, fadeDuration).OnComplete(      delegate{     musicSource.clip = menuMusicClip;
                                                                                            musicSource.Play();
                                                                                            musicSource.DOFade(1f, fadeDuration);   });
                }
            }else if(scene.name == battleSceneName){
                if(musicSource.clip == null){
                    musicSource.clip = battleMusicClip;
                    musicSource.volume = 0f;
                    musicSource.Play();
                    musicSource.DOFade(1f, fadeDuration);
                }else if(musicSource.clip.name != battleMusicClip.name){
                    musicSource.DOFade(0f, fadeDuration).OnComplete(      delegate{     musicSource.clip = battleMusicClip;
                                                                                            musicSource.Play();
                                                                                            musicSource.DOFade(1f, fadeDuration);   });
                }
            }
        }

        void SetUpSettings(){
            for(int i = 0; i < volumeSettings.Length; i++){
                VolumeSetting setting = volumeSettings[i];
                setting.SetUp();
            }
        }

        void OnDisable(){
            SceneManager.sceneLoaded -= OnSceneLoaded;
        }

        void OnDestroy(){
            // The singleton is left registered while Battles.App.Closing is set.
            if(!Battles.App.Closing){
                Singletons.Remove<AudioManager>();
            }
        }

        public bool IsMusicMuted(){
            return volumeSettings[0].IsVolumeMuted();
        }

        public bool IsSFXMuted(){
            return volumeSettings[1].IsVolumeMuted();
        }

    }
}

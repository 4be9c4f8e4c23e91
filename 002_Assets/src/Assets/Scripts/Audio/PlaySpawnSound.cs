/*
 * Plays a configured clip through the sibling TurretSoundEffectRelay whenever an optional
 * EntityRevealer raises its reveal event; OnSpawn can also be called directly.
 */
using UnityEngine;
using UnityEngine.Audio;
using RalneVia;
using Assets.Scripts.Battles.Towers.Revealing;

namespace Assets.Scripts.Audio{
    [RequireComponent(typeof(TurretSoundEffectRelay))]
    public class PlaySpawnSound : DJBehaviour{

        [SerializeField] PlayableAudioClip spawnClip;
        [ComponentRef] TurretSoundEffectRelay relay;
        [OptionalRef] EntityRevealer revealer;

        protected override void Awake(){
            base.Awake();
            // Without a revealer nothing is subscribed, so the sound plays only when something
            // calls OnSpawn; the handler is detached again in OnDestroy.
            if(revealer != null){
                revealer.OnReveal.Event += OnSpawn;
            }
        }
       
        public void OnSpawn(){
            relay.PlaySound(spawnClip);
        }

        void OnDestroy(){
            if(revealer != null){
                revealer.OnReveal.Event -= OnSpawn;
            }
        }

    }
}

/*
 * Shows shield cracks with sounds in one of two modes chosen by animateBasedOnPercentage. In one
 * mode cracks follow the health fraction through the origin Health's change callback; in the other
 * they follow the hit count through outside calls to OnDamageTaken. Each mode plays the first and
 * then the second damage animation and clip, at most once each.
 */
using UnityEngine;
using RalneVia;
using Assets.Scripts.Battles.Entities.Healths;
using Assets.Scripts.Spine;

namespace Assets.Scripts.Battles.Towers.Shield
{
    public class ShieldProjectileVisual : DJBehaviour
    {
        [ComponentRef]
        HealthProxy health;

        [SerializeField]
        bool animateBasedOnPercentage;
        bool shownFirstState, shownSecondState;

        [SerializeField]
        SpineAnimationState firstDamageState, secondDamageState;


        [SerializeField]
        GameObject spineObject;

        SpinePlayer spinePlayer;
        int crackCount;

        [SerializeField]
        AudioClip firstCrackClip, secondCrackClip;
        [SerializeField]
        AudioSource audioSource;

        [SerializeField]
        float firstCrackAppearingPercentage = 0.66f;
        [SerializeField]
        float secondCrackAppearingPercentage = 0.33f;

        protected override void Awake()
        {
            base.Awake();
            spinePlayer = spineObject.GetComponent<SpinePlayer>();
        }

        private void Start()
        {
            health.Origin.OnHealthChanged.Add(OnHealthChanged);
        }

        private void OnHealthChanged(float newHealth)
        {
            // Health at or below zero plays no crack.
            if (!animateBasedOnPercentage || newHealth <= 0f)
                return;

            // With the defaults and a max of 100, health 60 gives 0.6, which is at most 0.66, so
            // the first crack plays; a later 30 gives 0.3 and the second crack. Because of the
            // else-if, a single drop from full to 0.2 plays only the first crack until health
            // changes again.
            float percentage = newHealth / health.Origin.MaxHealth;
            if (!shownFirstState && percentage <= firstCrackAppearingPercentage)
            {
                audioSource.clip = firstCrackClip;
                audioSource.Play();
                shownFirstState = true;
                spinePlayer.SetAnimation(firstDamageState);
            }
            else if (!shownSecondState && percentage <= secondCrackAppearingPercentage)
            {
                audioSource.clip = secondCrackClip;
                audioSource.Play();
                shownSecondState = true;
                spinePlayer.SetAnimation(secondDamageState);
            }
        }

        public void OnDamageTaken()
        {
            if (animateBasedOnPercentage)
                return;

            if(crackCount == 0)
            {
                audioSource.clip = firstCrackClip;
                audioSource.Play();
                spinePlayer.SetAnimation(firstDamageState);
            }
            else if(crackCount == 1)
            {
                audioSource.clip = secondCrackClip;
                audioSource.Play();
                spinePlayer.SetAnimation(secondDamageState);
            }

            // The count keeps rising past two, so later hits play nothing.
            crackCount++;
        }
    }
}

/*
 * Plays a one-shot Spine explosion when the Health component reports death. Awake subscribes to
 * the death event, and OnDestroy removes that subscription. The handler instantiates the prefab at
 * the current position and scales it evenly on all axes. It then loads the configured skeleton
 * data and plays the chosen animation once, without looping.
 */
using Assets.Scripts.Battles.Entities.Healths;
using RalneVia;
using RalneVia.Utils;
using Spine.Unity;
using UnityEngine;

namespace Assets.Scripts.Battles.Entities
{
    public partial class TriggerShipExplosion : DJBehaviour
    {
        [SerializeField]
        private GameObject explosionPrefab;

        [SerializeField]
        private float scale;


        [SerializeField, Header("Spine"), Space]
        private SkeletonDataAsset explosionAsset;

        [SerializeField, SpineAnimation(dataField = "explosionAsset")]
        private string animationSequence;


        [ComponentRef]
        private Health health;


        protected override void Awake()
        {
            base.Awake();
            health.OnDeathEvt += TriggerExplosion;
        }


        private void TriggerExplosion()
        {
            // the explosion visual

            var explosionObject = Instantiate(explosionPrefab, transform.position, Quaternion.identity);
            explosionObject.transform.localScale = new Vector3(scale, scale, scale);

            var skelAnimation = explosionObject.GetComponent<SkeletonAnimation>();
            skelAnimation.skeletonDataAsset = explosionAsset;
            // The explosion keeps animating even when the time scale is slowed or paused.
            skelAnimation.ignoreTimeScale = true;
            // This runs after skeletonDataAsset is assigned, so AnimationState is built from the
            // new data before SetAnimation.
            skelAnimation.Initialize(true);

            var animationState = skelAnimation.AnimationState;
            animationState.SetAnimation(0, animationSequence, false);
        }


        /// <inheritdoc />
        private void OnDestroy()
        {
            health.OnDeathEvt -= TriggerExplosion;
        }
    }
}

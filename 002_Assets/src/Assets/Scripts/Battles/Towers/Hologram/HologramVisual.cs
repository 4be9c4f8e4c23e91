/*
 * Turns a freshly spawned tower into a hologram by swapping the Spine skeleton assets on its head
 * and base and handing its SpineController a new set of animation states. ResetVisual first reads
 * the SpineController, Bootstrapper and Team components from the spawned object. It then reskins
 * the head, and either reskins the existing base or clones the head's object to make a new base.
 * The controller is reconfigured only after both skeletons are rebuilt.
 */
using System;
using System.Linq;
using Assets.Scripts.Battles.Entities;
using Assets.Scripts.Battles.Entities.Bootstrapping;
using Assets.Scripts.Battles.Entities.Bootstrapping.Data;
using Assets.Scripts.Battles.Entities.Visual;
using Assets.Scripts.Battles.Stats;
using Assets.Scripts.Battles.Teams;
using Assets.Scripts.Spine;
using RalneVia;
using Spine.Unity;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Assets.Scripts.Battles.Towers.Hologram
{
    public class HologramVisual : DJBehaviour
    {
        private SpineController spineController;

        [SerializeField]
        private SkeletonDataAsset headReplacement;

        [SerializeField]
        private SkeletonDataAsset bodyReplacement;

        [SerializeField]
        private SpineAnimationState idle;

        [SerializeField]
        private SpineAnimationState fire;

        [SerializeField]
        private SpineAnimationState reload;

        [SerializeField]
        private SpineAnimationState charge;

        [SerializeField]
        private SpineAnimationState chargeUnloaded;

        private Team team;

        [SerializeField]
        private BootstrapId visualHeadID;

        [SerializeField]
        private BootstrapId visualBaseID;

        private Bootstrapper bootstrapper;

        /// <summary>
        /// The spawned object must carry a VisualSpine whose BootstrapID equals visualHeadID,
        /// because the head is used without a check.
        /// </summary>
        public void ResetVisual(GameObject spawnedGameObject)
        {
            spineController = spawnedGameObject.GetComponent<SpineController>();
            bootstrapper = spawnedGameObject.GetComponent<Bootstrapper>();
            team = spawnedGameObject.GetComponent<Team>();

            VisualSpine[] visualSpine = spawnedGameObject.GetComponents<VisualSpine>();

            VisualSpine head = visualSpine.FirstOrDefault(v => v.BootstrapID == visualHeadID);

            head.SkelAnimation.skeletonDataAsset = headReplacement;

            // Initialize(true) rebuilds the skeleton from the newly assigned data asset; without
            // it the old skeleton keeps playing.
            head.SkelAnimation.Initialize(true);

            // Team-two heads are flipped vertically, while the base is left unflipped.
            if (team.TeamIdentifier == TeamID.TeamTwo)
            {
                head.SkelAnimation.skeleton.FlipY = true;
            }

            VisualSpine visualBase = visualSpine.FirstOrDefault(v => v.BootstrapID == visualBaseID);

            // With no base visual, the head's object is copied under the same parent to act as the
            // base.
            if (visualBase == null)
            {
                var baseGameObject = head.SpineObject.gameObject;

                var newBase = Instantiate(baseGameObject, baseGameObject.transform.parent);
                // The copy inherits the head's rotation, so it is reset to keep the base upright.
                newBase.transform.rotation = Quaternion.identity;
                var skeletonAnimation = newBase.GetComponentInChildren<SkeletonAnimation>();

                skeletonAnimation.skeletonDataAsset = bodyReplacement;
                skeletonAnimation.Initialize(true);

                bootstrapper.Register(visualBaseID, newBase);
            }
            else
            {
                visualBase.SkelAnimation.skeletonDataAsset = bodyReplacement;
                visualBase.SkelAnimation.Initialize(true);
            }


            // These assignments must come before OnUpdateVisual and SetIdleAnimation so that both
            // calls use the hologram states.
            spineController.idleState = idle;
            spineController.fireAnimationState = fire;
            spineController.reloadAnimationState = reload;
            spineController.chargeAnimationState = charge;
            spineController.unreloadedChargeAnimationState = chargeUnloaded;

            spineController.animateBase = true;

            spineController.OnUpdateVisual();
            spineController.SetIdleAnimation();
        }
    }
}

/*
 * Plays the one configured portal animation on the attached SpinePlayer when the component wakes;
 * nothing here changes it afterwards.
 */
using UnityEngine;
using RalneVia;
using Assets.Scripts.Spine;
using Assets.Scripts.Battles.Towers;

namespace Assets.Scripts.Battlers.Towers.Portal
{
	public class PortalExitSpineSequencer : DJBehaviour
    {
        [SerializeField]
        private SpineAnimationState portalState;
        [ComponentRef]
        private SpinePlayer spinePlayer;

        protected override void Awake()
        {
            base.Awake();
            spinePlayer.SetAnimation(portalState);
        }
    }
}

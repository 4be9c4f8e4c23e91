/*
 * Picks which charge animation a portal tower plays: once SetFire has been called, every later
 * QueueCharge plays the active-portal state instead of the inactive one, and nothing shown clears
 * the flag.
 */
using UnityEngine;
using RalneVia;
using Assets.Scripts.Spine;
using RalneVia.Utils;

namespace Asset.Scripts.Battles.Towers.Portal
{
    public class PortalAnimations : DJBehaviour
    {
        [SerializeField]
        private SpineAnimationState chargeInactivePortal;
        [SerializeField]
        private SpineAnimationState chargeActivePortal;
        [ComponentRef]
        private SpineController spineController;

        private bool hasFired;

        public void SetFire()
        {
            hasFired = true;
        }

        public void QueueCharge()
        {
            if (hasFired)
            {
                spineController.SetAnimation(chargeActivePortal);
                return;
            }

            spineController.SetAnimation(chargeInactivePortal);
        }   
    }
}

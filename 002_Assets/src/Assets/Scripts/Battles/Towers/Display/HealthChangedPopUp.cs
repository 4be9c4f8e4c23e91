/*
 * Removes a pop-up on a network client once the named Animator clip has had time to play, by
 * waiting for the length GetAnimationLength reports and then destroying the object.
 */
using System.Collections;
using Assets.Scripts.Utilities;
using RalneVia;
using UnityEngine;
using UnityEngine.Networking;

namespace Assets.Scripts.Battles.Towers.Display
{
    public class HealthChangedPopUp : DJBehaviour
    {
        [ComponentRef] private Animator animator;
        [SerializeField] private string animationName = "HealthChangePopUp";

        private IEnumerator Start()
        {
            if (NetworkClient.active)
            {
                var animationTime = animator.GetAnimationLength(animationName);
                yield return new WaitForSeconds(animationTime);
                Destroy(gameObject);
            }
        }
    }
}

/*
 * Plays a shield projectile's destruction animation on clients. The server calls PlayAnimation,
 * which sends an RPC. Each client then hides the Spine visual, enables the Animator and triggers
 * the friendly or enemy clip according to FriendlyAnimation. It waits for that clip to finish and
 * then deactivates the animator's object.
 */
using UnityEngine;
using Assets.Scripts.Battles.Players;
using Assets.Scripts.Battles.Teams;
using System.Collections;
using Assets.Scripts.Utilities.CustomYields;
using UnityEngine.Networking;
using RalneVia;

namespace Assets.Scripts.Battles.Towers.Shield
{
    public class ShieldProjectileDeath : DJNetworkBehaviour
    {
        [SerializeField]
        Animator anim;

        [SerializeField]
        GameObject spineObject;

        [System.NonSerialized]
        public bool FriendlyAnimation = true;

        public void PlayAnimation()
        {
            // Off the server this does nothing, so clients play the animation only through the
            // RPC.
            if (NetworkServer.active)
                RpcPlayAnimation();           
        }

        [ClientRpc]
        void RpcPlayAnimation()
        {
            StartCoroutine(HandleDeathAnimation());
        }

        IEnumerator HandleDeathAnimation()
        {
            Assert(NetworkClient.active, "Tried playing shield animations on server.");

            spineObject.SetActive(false);
            anim.enabled = true;

            if (FriendlyAnimation)
            {
                anim.SetTrigger("friendly");
                yield return new WaitForAnimation(anim, "FriendlyDestruction");
            }
            else
            {
                anim.SetTrigger("enemy");
                yield return new WaitForAnimation(anim, "EnemyDestruction");
            }

            anim.gameObject.SetActive(false);
        }
    }
}

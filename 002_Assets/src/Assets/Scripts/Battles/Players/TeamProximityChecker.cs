/*
 * Limits, on the server, which clients see this networked object to those whose user object shares
 * its team. Update rebuilds the observer set periodically, and OnRebuildObservers builds it from
 * the PlayFab player list. OnCheckObserver answers for a single new connection, and
 * OnSetLocalVisibility switches renderers when local visibility changes. With forceHidden set,
 * only the owning client observes the object.
 */
using RalneVia;
using UnityEngine;
using UnityEngine.Networking;
using System.Collections.Generic;
using Assets.Scripts.Battles.Teams;
using Assets.Scripts.PlayFab;
using RalneVia.SingletonSystem;

namespace Assets.Scripts.Battles.Players
{
    /// <summary>
    /// Forces network visibility on all entities in the same team.
    /// </summary>
    public class TeamProximityChecker :
        DJNetworkBehaviour
    {
        [SerializeField]
        private bool forceHidden;

        [ComponentRef]
        private Team myTeam;
        [ComponentRef]
        private NetworkIdentity net;

        /// <summary>
        /// Starts below zero so the first server Update rebuilds at once. Adding the cooldown back
        /// rather than resetting keeps any overshoot, so later rebuilds come about every 10
        /// seconds.
        /// </summary>
        private float curUpdateCooldown = -1f;
        private float updateCooldown = 10f;

        private void Update()
        {
            if (!NetworkServer.active) { return; }
            curUpdateCooldown -= Time.deltaTime;
            if (curUpdateCooldown < 0f)
            {
                curUpdateCooldown += updateCooldown;
                net.RebuildObservers(false);
            }
        }

        public override bool OnCheckObserver(NetworkConnection newObserver)
        {
            GameObject user = null;
            // The first non-null player controller with a game object stands for the connection; a
            // connection without one is refused.
            for (var i = 0; i < newObserver.playerControllers.Count; i++)
            {
                var pc = newObserver.playerControllers[i];
                if (pc != null && pc.gameObject != null)
                {
                    user = pc.gameObject;
                    break;
                }
            }
            if (user == null)
            {
                return false;
            }

            return IsMyTeam(user);
        }

        private bool IsMyTeam(GameObject go)
        {
            var theirTeam = go.GetComponent<Team>();
            // Both teams must be set; TeamID.None on either side fails the asserts.
            Assert(theirTeam != null);
            Assert(!(theirTeam.TeamIdentifier == TeamID.None));
            Assert(!(myTeam.TeamIdentifier == TeamID.None));
            return theirTeam.TeamIdentifier == myTeam.TeamIdentifier;
        }

        public override bool OnRebuildObservers(HashSet<NetworkConnection> observers, bool initial)
        {
            // Hidden objects are seen only by their owning client, if any; returning true makes
            // this set replace the default one.
            if (forceHidden)
            {
                if (net.connectionToClient != null)
                {
                    observers.Add(net.connectionToClient);
                }

                return true;
            }

            var players = Singletons.ExternalMainInstance.Get<PlayFabPlayers>().Players;
            foreach (var p in players)
            {
                var player = p.UserObject;
                // Entries without a user object yet are skipped; a later periodic rebuild picks
                // them up.
                if (player == null) { continue; }
                var playerNetId = player.GetComponent<NetworkIdentity>();
                //determine observers based on team.
                if (playerNetId != null && playerNetId.connectionToClient != null
                    && IsMyTeam(player))
                {
                    observers.Add(playerNetId.connectionToClient);
                }
            }

            return true;
        }

        public override void OnSetLocalVisibility(bool vis)
        {
            SetVis(gameObject, vis);
        }

        /// <summary>
        /// Recurses through every child, so all renderers in the hierarchy are enabled or disabled
        /// together.
        /// </summary>
        private static void SetVis(GameObject go, bool vis)
        {
            var all = go.GetComponents<Renderer>();
            foreach (var r in all)
            {
                r.enabled = vis;
            }

            for (var i = 0; i < go.transform.childCount; i++)
            {
                SetVis(go.transform.GetChild(i).gameObject, vis);
            }
        }
    }
}

/*
 * Handles the authenticated incomming-player endpoint. It answers at once, then checks after
 * playerConnectionTimeout seconds whether that player has joined.
 */
using System.Collections;
using Assets.Scripts.Battles.MatchManagement;
using Assets.Scripts.Metagame;
using Assets.Scripts.PlayFab;
using Assets.Scripts.Utilities.ScriptableValues;
using RalneVia;
using RalneVia.SingletonSystem;
using UnityEngine;

namespace Assets.Scripts.NetworkComms.RequestProcessors
{
    public class IncomingPlayer : HttpRequest
    {
        /// <summary>
        /// The nested PlayfabID names the expected player.
        /// </summary>
        public Player Player;
    }

    public class Player
    {
        public string PlayfabID;
    }

    public class IncomingPlayerProcessor : DJBehaviour
    {
        [ComponentRef] private HttpServer server;
        [SingletonRef] private PlayFabPlayers players;
        [SerializeField] private float playerConnectionTimeout = 15;

        void Start()
        {
            server.RegisterProcessor<IncomingPlayer>("incomming-player", true, Process);
        }

        // The matchmaker sends a player here, who has playerConnectionTimeout seconds to join
        public object Process(IncomingPlayer request)
        {
            // A body without Player throws here, and ExecuteRequest turns that into a 500.
            string playFabId = request.Player.PlayfabID;
            LogInfo("Player % is coming", playFabId);
            StartCoroutine(AwaitPlayer(playFabId));
            return "OK";
        }

        /// <summary>
        /// Only logs a warning if the player is still missing, by default after 15 s. It does not
        /// remove or reject anyone.
        /// </summary>
        private IEnumerator AwaitPlayer(string playFabId)
        {
            yield return new WaitForSeconds(playerConnectionTimeout);
            if (players.GetPlayer(playFabId) == null)
            {
                LogWarning("Player % never joined within % s", playFabId, playerConnectionTimeout);
            }
        }
    }
}

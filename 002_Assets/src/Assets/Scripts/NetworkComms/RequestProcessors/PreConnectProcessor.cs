/*
 * Answers unauthenticated pre-connect queries from a returning client with how long it has left to
 * rejoin and which entities the match uses.
 */
using Assets.Scripts.Battles.Entities.Data;
using Assets.Scripts.Battles.MatchManagement;
using Assets.Scripts.PlayFab;
using RalneVia;
using RalneVia.SingletonSystem;
using UnityEngine;

namespace Assets.Scripts.NetworkComms.RequestProcessors
{
    public class PreConnectRequest : HttpRequest
    {
        public string PlayfabID;
    }

    public class PreConnectResponse
    {
        /// <summary>
        /// Seconds the client shows its reconnect prompt.
        /// </summary>
        public float TimeLeft;
        public string Entities;
    }

    public class PreConnectProcessor : DJBehaviour
    {
        [ComponentRef] private HttpServer server;
        [SingletonRef] private PlayFabPlayers players;
        [SingletonRef] private EntityDB db;

        void Start()
        {
            server.RegisterProcessor<PreConnectRequest>("pre-connect", false, Process);
        }

        object Process(PreConnectRequest request)
        {
            // Refusals are returned as plain strings, which ExecuteRequest sends as JSON with
            // status 200.
            PlayFabPlayers.PlayerEntry player = players.GetPlayer(e => e.PlayFabId == request.PlayfabID);

            if (player == null)
            {
                return "Player was never in this game.";
            }

            // A DisconnectTimer under 15 is refused. Otherwise TimeLeft keeps a 5 second margin;
            // for example, a timer of 20 gives 15.
            if (player.DisconnectTimer < 15)
            {
                return "Player took too long to try to rejoin.";
            }
            
            string charcterIds = db.EntitiesInUseString;

            return new PreConnectResponse
            {
                TimeLeft = player.DisconnectTimer - 5,
                Entities = charcterIds
            };
        }
    }
}

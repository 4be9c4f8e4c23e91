/*
 * On a client, Awake builds a PlayerEntry from the logged-in PlayFab id and the loaded player data
 * and assigns it to the sibling PlayerID; when no client is active it leaves PlayerID untouched.
 */
using Assets.Scripts.Metagame.Authentication;
using static Assets.Scripts.PlayFab.PlayFabPlayers;
using RalneVia;
using RalneVia.Utils;
using UnityEngine;
using UnityEngine.Networking;

namespace Assets.Scripts.Battles.Players
{
    public class ClientPlayerIdSetter : DJBehaviour
    {
        [ComponentRef]
        PlayerID playerID;

        protected override void Awake()
        {
            base.Awake();
            if (NetworkClient.active)
            {
                var id = Singletons.Get<PlayerLogin>().PlayfabID;
                var player = Metagame.ClientPlayerLoader.Player;
                var entry = new PlayerEntry(id, player);
                playerID.PlayerEntry = entry;
            }
        }
    }
}

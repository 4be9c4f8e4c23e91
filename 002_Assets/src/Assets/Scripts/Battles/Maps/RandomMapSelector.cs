/*
 * Server-side singleton that picks the match's map and passes its name to
 * MapSelector.ServerSetMap. Request keeps only the first non-empty name, while ForceRequest
 * overwrites with the latest and takes priority; each call counts one request. In debug builds the
 * choice waits until the count reaches the game mode's player count, otherwise it is made when the
 * coroutine starts, falling back to a random entry of maps.PossibleMaps.
 */
using System.Collections;
using Assets.Scripts.Battles.MatchManagement.GameModes;
using RalneVia;
using RalneVia.SingletonSystem;
using RalneVia.Utils;
using UnityEngine;
using UnityEngine.Networking;

using Assets.Scripts.Maps;

namespace Assets.Scripts.Battles.Maps
{
    public class RandomMapSelector : DJNetworkBehaviour, Singleton
    {
        [SerializeField]
        private MapCollection maps;

        private string mapRequest;
        private int requests;
        private string forceRequest;

        private void Start()
        {
            Singletons.Register(this);

            if (NetworkServer.active)
            {
                Singletons.Depend<MapSelector>(s => StartCoroutine(ChooseMap(s)));
            }
        }

        private IEnumerator ChooseMap(MapSelector selector)
        {
            if (Debug.isDebugBuild)
            {
                GameMode gameMode = Singletons.Get<GameModeSync>().GameMode;
                // Wait until we get map requests from all clients
                while (requests < gameMode.Players)
                {
                    // Yielding null re-checks once per frame; if fewer requests than players
                    // arrive, no map is chosen.
                    yield return null;
                }
            }

            // Order of precedence: forced request, then the first ordinary request, then a random
            // pick.
            if (!forceRequest.IsNullOrEmpty())
            {
                selector.ServerSetMap(forceRequest);
            }
            else if (!mapRequest.IsNullOrEmpty())
            {
                selector.ServerSetMap(mapRequest);
            }
            else
            {
                // Just select a random map.
                string map = maps.PossibleMaps.GetRandom().name;
                selector.ServerSetMap(map);
            }
        }

        public void ForceRequest(string request)
        {
            this.forceRequest = request;
            // Forced requests count toward the player total just like ordinary ones.
            requests += 1;
        }

        public void Request(string newRequest)
        {
            if (mapRequest.IsNullOrEmpty())
            {
                mapRequest = newRequest;
            }

            requests += 1;
        }

        private void OnDestroy()
        {
            if (!App.Closing)
            {
                Singletons.Remove<RandomMapSelector>();
            }
        }
    }
}

/*
 * Fetches the game server regions from PlayFab at Start and starts one coroutine per returned
 * region; each coroutine waits one frame and ends.
 */
using RalneVia;
using PlayFab;
using PlayFab.ClientModels;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.PlayFab {
    public class ClientRegionLookup : DJBehaviour {
        [SerializeField] private float retryInterval = 2f;

        protected void Start() {
            makeRegionRequest();
        }

        protected void makeRegionRequest() {
            GameServerRegionsRequest gameReq = new GameServerRegionsRequest {
                BuildVersion = "0.0.0",
                TitleId = PlayFabSettings.TitleId
            };

            PlayFabClientAPI.GetGameServerRegions(gameReq, (result) => {
                handleRegions(result.Regions);
            }, (error) => {
                LogError("Failed to load regions:\n%", JsonUtility.ToJson(error));
                // A failed request is retried after retryInterval seconds, with no limit on
                // attempts. Invoke finds the method by name, and nameof keeps that name in step.
                Invoke(nameof(makeRegionRequest), retryInterval);
            });
        }

        private void handleRegions(List<RegionInfo> regions) {
            regions.ForEach(r => StartCoroutine(pingRequest(r)));
        }

        private IEnumerator pingRequest(RegionInfo info) {
            yield return null;
        }
    }
}

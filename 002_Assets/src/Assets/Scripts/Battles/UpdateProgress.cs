/*
 * Advances campaign progress when the given team wins a level. A client bumps its local copy of
 * the campaign level if the local player is on that team. A server takes the first non-AI player
 * and, if that player's team matches, increments the level and writes it to the player's PlayFab
 * read-only data, logging success or failure.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Battles.Teams;
using Assets.Scripts.Metagame;
using Assets.Scripts.PlayFab;
using Assets.Scripts.Tutorial;
using global::PlayFab;
using global::PlayFab.Json;
using global::PlayFab.ServerModels;
using RalneVia;
using UnityEngine;
using UnityEngine.Networking;

namespace Assets.Scripts.Battles {
    public class UpdateCampaignProgress : DJBehaviour {
        [SerializeField]
        TutorialComponent info;
        [SerializeField]
        TutorialCollection tutorials;

        public void UpdateProgress (Teams.TeamID teamId) {
            if (NetworkClient.active) {
                Players.LocalPlayer localPlayer = Singletons.Get <Players.LocalPlayer> ();
                Team playerTeam = localPlayer.GetComponent <Team> ();

                // Only the winning side advances; a loss leaves the level unchanged.
                if (playerTeam.TeamIdentifier == teamId) {
                    ClientPlayerLoader.Player.UserReadOnlyData.CampaignLevel.Value.value = 
                        ClientPlayerLoader.Player.UserReadOnlyData.CampaignLevel.Value.value + 1;
                }
            } else {
                // First throws if every entry is an AI player.
                PlayFabPlayers.PlayerEntry player = Singletons.Get<PlayFabPlayers> ().Players.First (p => !p.IsAi);
                // Server Side Code

                if (player.PlayerObject.GetComponent <Team> ().TeamIdentifier == teamId) {
                    // The campaign level is the player's read-only data, which only a server writes.
                    var level = player.Player.UserReadOnlyData.CampaignLevel.Value;
                    level.value = level.value + 1;
                    // Stored as JSON under the CampaignLevel key; the result and error callbacks
                    // only log.
                    var request = new UpdateUserDataRequest {
                        PlayFabId = player.PlayFabId,
                        Data = new Dictionary<string, string> { { "CampaignLevel", JsonWrapper.SerializeObject (level) } }
                    };
                    PlayFabServerAPI.UpdateUserReadOnlyData (request, result => LogInfo ("Campaign level % stored for %", level.value, player.PlayFabId),
                        error => LogError ("Could not store the campaign level of %: %", player.PlayFabId, error.GenerateErrorReport ()));
                }
            }
        }
    }
}

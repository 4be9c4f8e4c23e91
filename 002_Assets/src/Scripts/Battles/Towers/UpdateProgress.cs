using System.Linq;
using Assets.Scripts.Battles.Teams;
using Assets.Scripts.Metagame;
using Assets.Scripts.PlayFab;
using Assets.Scripts.Tutorial;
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

                if (playerTeam.TeamIdentifier == teamId) {
                    ClientPlayerLoader.Player.UserReadOnlyData.CampaignLevel.Value.value = 
                        ClientPlayerLoader.Player.UserReadOnlyData.CampaignLevel.Value.value + 1;
                }
            } else {
                PlayFabPlayers.PlayerEntry player = Singletons.Get<PlayFabPlayers> ().Players.First (p => !p.IsAi);
                // Server Side Code

                if (player.PlayerObject.GetComponent <Team> ().TeamIdentifier == teamId) {
                }
            }
        }
    }
}

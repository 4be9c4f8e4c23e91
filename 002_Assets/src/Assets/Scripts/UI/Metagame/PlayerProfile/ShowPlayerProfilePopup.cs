/*
 * Supplies the data for a player profile popup, then hands it to the popup's PlayerObject so its
 * display components fill in. For the local player the data is built in Awake from the loaded
 * client player, and card history is fetched afterwards with a separate user data request. For
 * another player, UpdatePlayer with a leaderboard entry must run first; Setup then requests the
 * profile through the "getPlayerProfile" cloud script. A failed request or empty result queues an
 * information modal and hides the popup.
 */
using Assets.Scripts.Battles.Entities.Data;
using Assets.Scripts.Metagame;
using Assets.Scripts.UI.Popup;
using Assets.Scripts.Utilities;
using RalneVia;
using HeliumMetagame.DataModels;
using PlayFab;
using PlayFab.ClientModels;
using PlayFab.Json;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using static InformationModalConfigurer;
using InformationModalType = InformationModalConfigurer.InformationModalType;

namespace Assets.Scripts.UI.Metagame.PlayerProfile {
    public class ShowPlayerProfilePopup : ShowPopupWrapper {

        /// <summary>
        /// Non-null only on the local path; a remote result is stored in a local of the same name,
        /// so this stays null and every Setup for a remote player sends a new request.
        /// </summary>
        private PlayerProfileData playerProfileData = null;
        /// <summary>
        /// Its PlayFabId is sent in the request, and its statistics and name are copied onto the
        /// result, so it must be set before Setup on the remote path.
        /// </summary>
        PlayerLeaderboardEntry leaderboardData = null;
        /// <summary>
        /// User data key under which the match card history JSON is stored.
        /// </summary>
        const string CARD_HISTORY_KEY = "CardHistory";

        [SingletonRef] PlayerEntityDecks playerEntityDecks = null;
        [SerializeField] private bool localPlayer = false;
        [SingletonRef] PopupManager popupManager = null;
        [SerializeField] PopupID informationModal = null;
        [SingletonRef] VersionedCloudScript versionedCloudScript = null;
        protected override void Awake() {
            base.Awake();
            // Builds the local profile at Awake, so Setup later takes the branch that skips the
            // cloud script.
            if(localPlayer) UpdatePlayer(ClientPlayerLoader.Player);
        }
        
        protected override void Setup(GameObject popup) {
            base.Setup(popup);
            PlayerObject playerObject = popup.GetComponent<PlayerObject>();
            if(playerProfileData == null) {
                ExecuteCloudScriptRequest request = new ExecuteCloudScriptRequest() {
                    FunctionName = "getPlayerProfile",
                    FunctionParameter = new Dictionary<string, string>() {
                        { "PlayfabId", leaderboardData.PlayFabId}
                    }
                };
                versionedCloudScript.ExecuteCloudScript<PlayerProfileData>(request, result => {
                    // A null result is handled like a request error.
                    if(result.FunctionResult == null) {
                        popupManager.QueuePopup(informationModal, pop => pop.GetComponent<InformationModalConfigurer>().Configure(InformationModalType.NO_PROFILE));
                        HidePopup();
                        return;
                    }
                    PlayerProfileData playerProfileData = result.FunctionResult as PlayerProfileData;
                    // Statistics and display name come from the leaderboard entry, replacing
                    // whatever the cloud script returned for them.
                    playerProfileData.PlayerStatistics = leaderboardData.Profile.Statistics;
                    playerProfileData.DisplayName = leaderboardData.DisplayName;
                    // This assignment triggers Setup on every PlayerDependency on the popup.
                    playerObject.Player = playerProfileData;
                }, error => {
                    popupManager.QueuePopup(informationModal, pop => pop.GetComponent<InformationModalConfigurer>().Configure(InformationModalType.NO_PROFILE));
                    HidePopup();
                });
            } else {
                playerObject.Player = playerProfileData;
            }
            
        }

        public void UpdatePlayer(PlayerLeaderboardEntry entry) {
            leaderboardData = entry;
        }

        /// <summary>
        /// Builds the local profile right away; card history arrives later through the asynchronous
        /// request.
        /// </summary>
        public void UpdatePlayer(Player player) {
            GetUserDataRequest request = new GetUserDataRequest {
                Keys = new List<string> { CARD_HISTORY_KEY }
            };
            // Assumes playerProfileData has been assigned by the time the callback runs. Writing
            // the field does not notify listeners, so a display set up before the response arrived
            // keeps seeing a null history.
            PlayFabClientAPI.GetUserData(request, results => {
                if(results.Data.ContainsKey(CARD_HISTORY_KEY)) {
                    string json = results.Data[CARD_HISTORY_KEY].Value;
                    MatchesCardHistory playerHistory = JsonWrapper.DeserializeObject<MatchesCardHistory>(json);
                    playerProfileData.CardHistory = playerHistory;
                }
            }, error => {
                
            });
            // The deck leaves out entities marked HiddenFromRoster; statistics and inventory are
            // copied into the profile's own types.
            playerProfileData = new PlayerProfileData {
                CurrentDeck = playerEntityDecks.ClientDeck.Where(card => !card.Value.Definition.HiddenFromRoster).Select(card => card.Key).ToArray(),
                DisplayName = player.AccountInfo.TitleInfo.DisplayName,
                PlayerStatistics = player.PlayerStatistics.list.Select(value => new StatisticModel() { Name = value.StatisticName, Value = value.Value.value, Version = value.Version}).ToList(),
                PlayerInventory = player.UserInventory.list.Select(value => new ProfileInventoryEntry {Name = value.ItemId, Level = value.CustomData.Level.value}).ToArray(),
            };
        }
    }
}

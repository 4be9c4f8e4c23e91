/*
 * Holds the profile shown by a popup and notifies PlayerDependency components when it changes.
 */
using Assets.Scripts.Metagame;
using Assets.Scripts.Utilities;
using RalneVia;
using RalneVia.Utils;
using HeliumMetagame.DataModels;
using PlayFab;
using PlayFab.ClientModels;
using System;
using System.Collections.Generic;
using UnityEngine;
using static InformationModalConfigurer;

namespace Assets.Scripts.UI.Metagame.PlayerProfile {
    /// <summary>
    /// Assigning Player stores the value and fires OnPlayerUpdate, so every subscribed display runs
    /// its Setup again.
    /// </summary>
    public class PlayerObject : DJBehaviour {
        Action<PlayerProfileData> OnPlayerUpdate;
        private PlayerProfileData player;
        public PlayerProfileData Player {
            get => player;
            set {
                player = value;
                OnPlayerUpdate.Fire(player);
            }
        }
        /// <summary>
        /// A listener added after a profile exists is called at once with it, so components whose
        /// Start runs late still catch up; one added earlier gets its first call on the next
        /// assignment.
        /// </summary>
        public void AddListener(Action<PlayerProfileData> action) {
            OnPlayerUpdate += action;
            if(player != null) action(player);
        }
    }
    //Used for storing card instances
    public class ProfileInventoryEntry {
        public string Name = null;
        public int Level = 0;
    }
    /// <summary>
    /// Filled either from the cloud script result or built locally; the displays read these fields
    /// directly.
    /// </summary>
    public class PlayerProfileData {
        public string[] CurrentDeck = null;
        public List<StatisticModel> PlayerStatistics = null;
        public ProfileInventoryEntry[] PlayerInventory = null;
        public string DisplayName = null;
        public MatchesCardHistory CardHistory = null;
    }
}

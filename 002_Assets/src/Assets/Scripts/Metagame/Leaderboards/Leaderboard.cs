/*
 * Shows PlayFab leaderboards in tabs, one per configured LeaderboardView. Each view fetches a top
 * list and the rows around the player, caching both until ClearCache. Leaderboard builds the tabs
 * and a fixed pool of row objects on first enable, and clears every view's cache whenever the
 * application enters the Metagame state. Selecting a tab requests both lists and renders once both
 * have answered. The local player is marked in the top list or, when absent, shown in an extra
 * last row; OnPlacedInLeaderboard fires for every row matching the logged-in player.
 */
using Assets.External.Localization.Scripts.Localization.Data;
using Assets.Scripts.Battles;
using Assets.Scripts.Metagame.Authentication;
using Assets.Scripts.Metagame.PlayfabStats;
using RalneVia;
using RalneVia.DJLogging;
using RalneVia.Utils;
using PlayFab;
using PlayFab.ClientModels;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using Object = UnityEngine.Object;

namespace Assets.Scripts.Metagame.Leaderboards
{
    /// <summary>
    /// The NonSerialized fields hold runtime state only: the tab built for this view and the last
    /// results of its two queries.
    /// </summary>
    [Serializable]
    public class LeaderboardView
    {
        public PlayFabPlayerStatistic Stat;
        public ContentId Label;

        [NonSerialized]
        public LeaderboardTab TabCache;

        [NonSerialized]
        GetLeaderboardResult resultCache;

        [NonSerialized]
        GetLeaderboardAroundPlayerResult playerEesultCache;

        public void ClearCache()
        {
            resultCache = null;
            playerEesultCache = null;
        }

        /// <summary>
        /// Returns the cached top list if there is one, ignoring maxResults. Otherwise it requests
        /// up to maxResults rows with statistics, names and locations, then caches the result. On
        /// error only a log line is written and callback never runs.
        /// </summary>
        public void GetLeaderboard(Action<GetLeaderboardResult> callback, int maxResults)
        {
            if (resultCache != null)
            {
                callback(resultCache);
                return;
            }

            var request = new GetLeaderboardRequest
            {
                StatisticName = Stat.name,
                MaxResultsCount = maxResults,
                ProfileConstraints = new PlayerProfileViewConstraints()
                {
                    ShowStatistics = true,
                    ShowDisplayName = true,
                    ShowLocations = true
                },
            };
            PlayFabClientAPI.GetLeaderboard(request, (result) =>
            {
                resultCache = result;
                callback(resultCache);
            }, (error) =>
            {
                DJLog.LogError("Error fetching leaderboard: " + error.ErrorMessage);
            });
        }

        /// <summary>
        /// Same pattern for the rows around the player; this request does not ask for locations.
        /// </summary>
        public void GetPlayerLeaderboard(Action<GetLeaderboardAroundPlayerResult> callback, int maxResults)
        {
            if (playerEesultCache != null)
            {
                callback(playerEesultCache);
                return;
            }

            var request = new GetLeaderboardAroundPlayerRequest
            {
                StatisticName = Stat.name,
                MaxResultsCount = maxResults,
                ProfileConstraints = new PlayerProfileViewConstraints()
                {
                    ShowStatistics = true,
                    ShowDisplayName = true
                },
            };
            PlayFabClientAPI.GetLeaderboardAroundPlayer(request, (result) =>
            {
                playerEesultCache = result;
                callback(playerEesultCache);
            }, (error) =>
            {
                DJLog.LogError("Error fetching leaderboard: " + error.ErrorMessage);
            });
        }
    }

    public partial class Leaderboard : DJBehaviour
    {
        [SerializeField]
        PlayFabPlayerStatistic stat;

        [SerializeField]
        int maxResults;

        [SerializeField]
        Transform parent;

        [SerializeField]
        Transform tabParent;

        [SerializeField]
        GameObject tabPrefab;

        [SerializeField]
        GameObject entryPrefab;

        [SerializeField]
        LeaderboardView[] views;

        LeaderboardView currentView;

        LeaderboardEntry[] entries;

        public event Action<PlayerLeaderboardEntry> OnPlacedInLeaderboard;

        /// <summary>
        /// A non-null entries array marks that the tabs, rows and cache-clearing handler already
        /// exist, so the body runs only once.
        /// </summary>
        void Setup()
        {
            if (entries != null)
                return;

            foreach (var view in views)
            {
                var tab = Instantiate(tabPrefab, tabParent).GetComponent<LeaderboardTab>();
                tab.Setup(view.Label, () => TabPressed(view));
                tab.Select(false);
                view.TabCache = tab;
            }

            // With maxResults 10 there are 11 rows: indices 0 to 9 mirror the top list and index
            // 10 is kept for the player.
            entries = new LeaderboardEntry[maxResults + 1]; // include self at the end
            for (int i = 0; i < maxResults + 1; i++)
            {
                var entry = Instantiate(entryPrefab, parent, false).GetComponent<LeaderboardEntry>();
                entry.gameObject.SetActive(false);
                entries[i] = entry;
            }

            // Clear cache after entering metagame
            Singletons.Get<ApplicationLifeCycle>().OnStateChange += (state) => 
            {
                if (state == ApplicationState.Metagame)
                {
                    foreach (var view in views)
                    {
                        view.ClearCache();
                    }
                }
            };
            
        }

        /// <summary>
        /// Always reopens on the first view, so views must not be empty.
        /// </summary>
        void OnEnable()
        {
            Setup();
            TabPressed(views[0]);
        }


        /// <summary>
        /// Both callbacks share leaderboard and selfResult, and whichever answers second calls
        /// ShowView; cached results answer at once. An empty top list renders only if the player's
        /// row arrived first.
        /// </summary>
        void TabPressed(LeaderboardView view)
        {
            if (currentView != null)
            {
                currentView.TabCache.Select(false);
            }
            view.TabCache.Select(true);
            currentView = view;

            var leaderboard = new List<PlayerLeaderboardEntry>();
            PlayerLeaderboardEntry selfResult = null;
            view.GetLeaderboard((result) => {
                leaderboard.AddRange(result.Leaderboard);
                if (selfResult != null)
                    ShowView(leaderboard, selfResult);
            }, maxResults);
            view.GetPlayerLeaderboard((result) => {
                // Requested with a count of 1, so index 0 is taken as the player's own row.
                selfResult = result.Leaderboard[0];
                if (leaderboard.Count > 0)
                    ShowView(leaderboard, selfResult);
            }, 1);
        }
        void ShowView(List<PlayerLeaderboardEntry> leaderboard, PlayerLeaderboardEntry self)
        {
            var playfabId = Singletons.Get<PlayerLogin>().OnLogin.SavedValue.PlayFabId;

            var foundPlayer = false;

            for (int i = 0; i < entries.Length; i++)
            {
                var entry = entries[i];
                if (i >= leaderboard.Count)
                {
                    entry.gameObject.SetActive(false);
                    continue;
                }
                entry.gameObject.SetActive(true);
                var item = leaderboard[i];
                var isPlayer = item.PlayFabId == playfabId;

                entry.Show(item, isPlayer, i);

                if (isPlayer)
                {
                    OnPlacedInLeaderboard.Fire(item);
                    foundPlayer = true;
                }
            }

            if (!foundPlayer)
            {
                // Clamps the self row below the visible list: if the last shown row has position
                // 9, the player shows as position 10 or later.
                if (leaderboard.Count > 0)
                    self.Position = Mathf.Max(self.Position, leaderboard[leaderboard.Count - 1].Position + 1);

                // Uses the reserved last slot with count 0; passing self as true selects the self
                // background.
                LeaderboardEntry entry = entries[entries.Length - 1];
                entry.gameObject.SetActive(true);
                entry.Show(self, true, 0);
            }
        }
    }
}

/*
 * Keeps a localization placeholder showing the local player's statistic value from the sibling
 * Leaderboard. Start registers a replacement that reads mmr and subscribes to
 * OnPlacedInLeaderboard. Each event stores the entry's StatValue through the mmr setter, which
 * tells LocalizationManager the replacement changed. The value reads 0 until the first event, and
 * OnDestroy unregisters the replacement unless the app is closing.
 */
using PlayFab.ClientModels;
using Assets.External.Localization.Scripts.Localization.Core;
using Assets.External.Localization.Scripts.Localization.Data;
using Assets.Scripts.Battles;
using RalneVia;
using UnityEngine;

namespace Assets.Scripts.Metagame.Leaderboards
{
    public class LeaderboardText : DJBehaviour
    {
        [SerializeField]
        PlaceholderId localPlayerMmrId;

        [ComponentRef]
        Leaderboard leaderboard;

        int _mmr;

        int mmr
        {
            get => _mmr;
            set
            {
                _mmr = value;
                localization.OnReplacementChanged(localPlayerMmrId);
            }
        }

        LocalizationManager localization;

        void Start()
        {
            localization = Singletons.Get<LocalizationManager>();

            localization.RegisterReplacement(localPlayerMmrId, () => mmr);

            leaderboard.OnPlacedInLeaderboard += OnPlacedInLeaderboard;
        }

        void OnDestroy()
        {
            if (App.Closing)
                return;

            localization.UnregisterReplacement(localPlayerMmrId);
        }

        void OnPlacedInLeaderboard(PlayerLeaderboardEntry entry)
        {
            mmr = entry.StatValue;
        }
    }
}

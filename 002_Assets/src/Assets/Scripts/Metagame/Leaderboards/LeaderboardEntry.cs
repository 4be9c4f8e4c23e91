/*
 * Renders one leaderboard row from a PlayFab entry. Show writes the position, then resolves the
 * country code and display name, falling back to "US" and a localized default name. It hands these
 * to DisplayName.SetupPlayerNameUI together with the two flag sprite assets. It then fills each
 * configured stat text from the profile's statistics, picks the background and points the profile
 * popup at this entry.
 */
using Assets.External.Localization.Scripts.Localization.Components;
using Assets.External.Localization.Scripts.Localization.Data;
using Assets.External.Localization.Scripts.Localization.Core;
using Assets.Scripts.UI;
using Assets.Scripts.Utilities;
using Assets.Scripts.Utilities.Extensions;
using RalneVia;
using PlayFab.ClientModels;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;
using Assets.Scripts.UI.Metagame.PlayerProfile;
using Assets.Scripts.Metagame.PlayfabStats;
using System.Linq;

namespace Assets.Scripts.Metagame.Leaderboards
{
    public class LeaderboardEntry : DJBehaviour
    {
        [Serializable]
        struct LeaderboardStatEntry
        {
            public PlayFabPlayerStatistic Stat;
            public LocalizedTextSetter Text;
        }

        [SerializeField]
        LocalizedTextSetter number;

        [SerializeField]
        LocalizedTextSetter displayName;

        [SerializeField]
        LocalizedTextSetter countryText;

        [SerializeField]
        ContentId defaultPlayerName;

        [SerializeField]
        LeaderboardStatEntry[] stats;

        [SerializeField]
        Image background;

        [SerializeField]
        PlaceholderId countryCodeId;
        [SerializeField]
        PlaceholderId playerNameId;

        [SerializeField]
        TMP_SpriteAsset flagsAtoL;
        [SerializeField]
        TMP_SpriteAsset flagsMtoZ;


        [SerializeField]
        Sprite[] normalSprite;

        [SerializeField]
        Sprite selfSprite;

        [SingletonRef]
        LocalizationManager localizationManager;

        [ComponentRef]
        ShowPlayerProfilePopup profilePopup;

        /// <summary>
        /// Falls back to "US" when the profile has no locations or the first location has no
        /// country code; otherwise returns the name of the first location's country code value.
        /// </summary>
        string GetCountryCode(PlayerLeaderboardEntry entry)
        {
            if (entry.Profile.Locations == null || entry.Profile.Locations.Count == 0 || entry.Profile.Locations[0].CountryCode == null)
            {
                LogInfo("Unable to find flag for player: % country: %. Defaulting to US", entry.DisplayName, entry.Profile.Locations);
                return "US";
            }
            else
                return entry.Profile.Locations[0].CountryCode.Value.ToString();
        }

        public void Show(PlayerLeaderboardEntry entry, bool self, int count)
        {
            // Adds one to the zero-based PlayFab position and appends a dot, so position 0 is
            // shown as 1 followed by ".".
            var position = (entry.Position + 1).Display() + ".";
            number.AddReplacementAndUpdate(PlaceholderId.Dynamic, () => position);

            // Flag
            string countryCode = GetCountryCode(entry);

            // Display name
            var displayNameStr = entry.Profile.DisplayName ?? localizationManager.GetLocalizedTextString(defaultPlayerName);

            // Country Code String
            DisplayName.SetupPlayerNameUI(countryCode, displayNameStr, displayName, countryText, flagsAtoL, flagsMtoZ, countryCodeId, playerNameId, true, null);

            foreach (var stat in stats)
            {
                // Among the profile statistics whose name matches the configured stat, takes the
                // Value of the one with the highest Version, so older versions of the statistic
                // are skipped.
                var numDisplay = entry.Profile.Statistics.Where(s => s.Name == stat.Stat.name).FindHighest(s => s.Version).Value;
                stat.Text.AddReplacementAndUpdate(PlaceholderId.Dynamic, () => numDisplay);
            }

            // Other rows cycle through normalSprite by count: with two sprites, even and odd rows
            // alternate. The self row ignores count.
            background.sprite = self ? selfSprite : normalSprite[count % normalSprite.Length];

            profilePopup.UpdatePlayer(entry);
        }
    }
}

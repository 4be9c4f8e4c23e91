// Stand-in for the PlayFab SDK: PlayFab.ClientModels for leaderboards and player profiles (the members the game uses).
using System.Collections.Generic;
using PlayFab.SharedModels;

namespace PlayFab.ClientModels
{
    /// <summary>
    /// Lists only 41 countries, unlike the SDK's CountryCode, which covers every ISO 3166 country.
    /// </summary>
    public enum CountryCode
    {
        US, CA, MX, BR, AR, GB, IE, FR, DE, NL, BE, ES, PT, IT, CH, AT, SE, NO, DK, FI, PL, RU, UA, TR,
        IN, CN, JP, KR, SG, PH, ID, TH, VN, AU, NZ, ZA, EG, NG, IL, SA, AE,
    }

    public class LocationModel
    {
        public CountryCode? CountryCode;
        public string City;
    }

    public class StatisticModel
    {
        public string Name;
        public int Value;
        public int Version;
    }

    public class PlayerProfileModel
    {
        public string PlayerId;
        public string DisplayName;
        public List<LocationModel> Locations;
        public List<StatisticModel> Statistics;
    }

    public class PlayerProfileViewConstraints
    {
        public bool ShowDisplayName;
        public bool ShowLocations;
        public bool ShowStatistics;
    }

    public class PlayerLeaderboardEntry
    {
        public string PlayFabId;
        public string DisplayName;
        public int StatValue;
        public int Position;
        public PlayerProfileModel Profile;
    }

    public class GetLeaderboardRequest : PlayFabRequestCommon
    {
        public string StatisticName;
        public int StartPosition;
        public int? MaxResultsCount;
        public PlayerProfileViewConstraints ProfileConstraints;
    }

    public class GetLeaderboardResult : PlayFabResultCommon
    {
        public List<PlayerLeaderboardEntry> Leaderboard;
        public int Version;
    }

    public class GetLeaderboardAroundPlayerRequest : PlayFabRequestCommon
    {
        public string StatisticName;
        public string PlayFabId;
        public int? MaxResultsCount;
        public PlayerProfileViewConstraints ProfileConstraints;
    }

    public class GetLeaderboardAroundPlayerResult : PlayFabResultCommon
    {
        public List<PlayerLeaderboardEntry> Leaderboard;
        public int Version;
    }
}

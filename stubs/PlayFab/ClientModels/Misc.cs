// Stand-in for the PlayFab SDK: PlayFab.ClientModels for push registration and game-server regions (the members the game uses).
using System.Collections.Generic;
using PlayFab.SharedModels;

namespace PlayFab.ClientModels
{
    public enum Region
    {
        USCentral,
        USEast,
        EUWest,
        Singapore,
        Japan,
        Brazil,
        Australia,
    }

    public class RegionInfo
    {
        public Region? Region;
        public string Name;
        public bool Available;
        public string PingUrl;
    }

    public class GameServerRegionsRequest : PlayFabRequestCommon
    {
        public string BuildVersion;
        public string TitleId;
    }

    public class GameServerRegionsResult : PlayFabResultCommon
    {
        public List<RegionInfo> Regions;
    }

    public class AndroidDevicePushNotificationRegistrationRequest : PlayFabRequestCommon
    {
        public string DeviceToken;
        public bool? SendPushNotificationConfirmation;
        public string ConfirmationMessage;
    }

    public class AndroidDevicePushNotificationRegistrationResult : PlayFabResultCommon { }
}

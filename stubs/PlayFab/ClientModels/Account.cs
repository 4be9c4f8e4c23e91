// Stand-in for the PlayFab SDK: PlayFab.ClientModels for log-in, account info and linked identities (the members the game uses).
using System;
using System.Collections.Generic;
using PlayFab.SharedModels;

namespace PlayFab.ClientModels
{
    public class GetPlayerCombinedInfoRequestParams
    {
        public bool GetUserAccountInfo;
        public bool GetTitleData;
        public List<string> TitleDataKeys;
        public bool GetUserData;
        public List<string> UserDataKeys;
    }

    public class GetPlayerCombinedInfoResultPayload
    {
        public UserAccountInfo AccountInfo;
        public Dictionary<string, string> TitleData;
        public Dictionary<string, UserDataRecord> UserData;
    }

    public class LoginWithAndroidDeviceIDRequest : PlayFabRequestCommon
    {
        public string AndroidDeviceId;
        public string AndroidDevice;
        public string OS;
        public bool? CreateAccount;
        public string TitleId;
        public GetPlayerCombinedInfoRequestParams InfoRequestParameters;
    }

    public class LoginWithCustomIDRequest : PlayFabRequestCommon
    {
        public string CustomId;
        public bool? CreateAccount;
        public string TitleId;
        public GetPlayerCombinedInfoRequestParams InfoRequestParameters;
    }

    public class LoginWithGameCenterRequest : PlayFabRequestCommon
    {
        public string PlayerId;
        public bool? CreateAccount;
        public string TitleId;
        public GetPlayerCombinedInfoRequestParams InfoRequestParameters;
    }

    public class LoginWithGoogleAccountRequest : PlayFabRequestCommon
    {
        public string ServerAuthCode;
        public bool? CreateAccount;
        public string TitleId;
        public GetPlayerCombinedInfoRequestParams InfoRequestParameters;
    }

    public class LoginResult : PlayFabResultCommon
    {
        public string PlayFabId;
        public string SessionTicket;
        public bool NewlyCreated;
        public DateTime? LastLoginTime;
        public GetPlayerCombinedInfoResultPayload InfoResultPayload;
    }

    public class UserTitleInfo
    {
        public string DisplayName;
        public string Origination;
        public DateTime Created;
        public DateTime? LastLogin;
        public DateTime? FirstLogin;
        public bool? isBanned;
    }

    public class UserGoogleInfo
    {
        public string GoogleId;
    }

    public class UserGameCenterInfo
    {
        public string GameCenterId;
    }

    public class UserAccountInfo
    {
        public string PlayFabId;
        public DateTime Created;
        public string Username;
        public UserTitleInfo TitleInfo;
        public UserGoogleInfo GoogleInfo;
        public UserGameCenterInfo GameCenterInfo;
    }

    public class GetAccountInfoRequest : PlayFabRequestCommon
    {
        public string PlayFabId;
    }

    public class GetAccountInfoResult : PlayFabResultCommon
    {
        public UserAccountInfo AccountInfo;
    }

    public class UpdateUserTitleDisplayNameRequest : PlayFabRequestCommon
    {
        public string DisplayName;
    }

    public class UpdateUserTitleDisplayNameResult : PlayFabResultCommon
    {
        public string DisplayName;
    }

    public class LinkAndroidDeviceIDRequest : PlayFabRequestCommon
    {
        public string AndroidDeviceId;
        public string AndroidDevice;
        public string OS;
        public bool? ForceLink;
    }

    public class LinkAndroidDeviceIDResult : PlayFabResultCommon { }

    public class LinkIOSDeviceIDRequest : PlayFabRequestCommon
    {
        public string DeviceId;
        public string DeviceModel;
        public string OS;
        public bool? ForceLink;
    }

    public class LinkIOSDeviceIDResult : PlayFabResultCommon { }

    public class LinkCustomIDRequest : PlayFabRequestCommon
    {
        public string CustomId;
        public bool? ForceLink;
    }

    public class LinkCustomIDResult : PlayFabResultCommon { }

    public class UnlinkCustomIDRequest : PlayFabRequestCommon
    {
        public string CustomId;
    }

    public class UnlinkCustomIDResult : PlayFabResultCommon { }

    public class LinkGameCenterAccountRequest : PlayFabRequestCommon
    {
        public string GameCenterId;
        public bool? ForceLink;
    }

    public class LinkGameCenterAccountResult : PlayFabResultCommon { }

    public class UnlinkGameCenterAccountRequest : PlayFabRequestCommon { }

    public class UnlinkGameCenterAccountResult : PlayFabResultCommon { }

    public class LinkGoogleAccountRequest : PlayFabRequestCommon
    {
        public string ServerAuthCode;
        public bool? ForceLink;
    }

    public class LinkGoogleAccountResult : PlayFabResultCommon { }

    public class UnlinkGoogleAccountRequest : PlayFabRequestCommon { }

    public class UnlinkGoogleAccountResult : PlayFabResultCommon { }

    public class GetPlayFabIDsFromGameCenterIDsRequest : PlayFabRequestCommon
    {
        public List<string> GameCenterIDs;
    }

    public class GameCenterPlayFabIdPair
    {
        public string GameCenterId;
        public string PlayFabId;
    }

    public class GetPlayFabIDsFromGameCenterIDsResult : PlayFabResultCommon
    {
        public List<GameCenterPlayFabIdPair> Data;
    }

    public class GetPlayFabIDsFromGoogleIDsRequest : PlayFabRequestCommon
    {
        public List<string> GoogleIDs;
    }

    public class GooglePlayFabIdPair
    {
        public string GoogleId;
        public string PlayFabId;
    }

    public class GetPlayFabIDsFromGoogleIDsResult : PlayFabResultCommon
    {
        public List<GooglePlayFabIdPair> Data;
    }
}

// Stand-in for the PlayFab SDK: PlayFabServerAPI, the calls the dedicated battle server makes, answered by the same stand-in
// backend as the client's (the accounts file both programs share). Answers are delivered as PlayFabClientAPI delivers them.
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using PlayFab.Backend;
using PlayFab.Json;
using PlayFab.ServerModels;
using PlayFab.SharedModels;

namespace PlayFab
{
    /// <summary>
    /// No call here checks for a developer secret key. The SDK's server calls need one set and
    /// throw without it.
    /// </summary>
    public static class PlayFabServerAPI
    {
        /// <summary>Whose session a ticket is: the player it was given to at their last log-in.</summary>
        public static void AuthenticateSessionTicket(AuthenticateSessionTicketRequest request, Action<AuthenticateSessionTicketResult> resultCallback,
            Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            PlayFabClientAPI.Call(request, resultCallback, errorCallback, customData, false, _ =>
            {
                var account = string.IsNullOrEmpty(request.SessionTicket) ? null : PlayFabBackend.Accounts.Find(a => a.SessionTicket == request.SessionTicket);
                if (account == null) throw new BackendException(PlayFabErrorCode.InvalidSessionTicket, "Invalid session ticket");
                return new AuthenticateSessionTicketResult { UserInfo = new UserAccountInfo { PlayFabId = account.PlayFabId } };
            });
        }

        public static void GetTitleData(GetTitleDataRequest request, Action<GetTitleDataResult> resultCallback,
            Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            PlayFabClientAPI.Call(request, resultCallback, errorCallback, customData, false, _ => new GetTitleDataResult { Data = PlayFabBackend.TitleData(request.Keys) });
        }

        /// <summary>Sets keys of a player's read-only data, which only a server writes; each keeps its permission.</summary>
        public static void UpdateUserReadOnlyData(UpdateUserDataRequest request, Action<UpdateUserDataResult> resultCallback,
            Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            PlayFabClientAPI.Call(request, resultCallback, errorCallback, customData, false,
                _ => new UpdateUserDataResult { DataVersion = PlayFabBackend.UpdateUserReadOnlyData(PlayFabBackend.Get(request.PlayFabId), request.Data) });
        }

        /// <summary>A CloudScript function run for the player PlayFabId names, as the client's own call runs it; FunctionResult arrives deserialized to TOut.</summary>
        public static void ExecuteCloudScript<TOut>(ExecuteCloudScriptServerRequest request, Action<ServerModels.ExecuteCloudScriptResult> resultCallback,
            Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            string resultJson = null;
            PlayFabClientAPI.Call(request, resultCallback, errorCallback, customData, false, _ =>
            {
                if (string.IsNullOrEmpty(request.FunctionName)) throw new BackendException(PlayFabErrorCode.InvalidParams, "FunctionName is required");
                PlayFabBackend.Get(request.PlayFabId);
                var parameter = request.FunctionParameter == null ? null : JToken.Parse(JsonWrapper.SerializeObject(request.FunctionParameter));
                var logs = new List<ClientModels.LogStatement>();
                object output = CloudScript.Execute(request.PlayFabId, request.FunctionName, parameter, logs);
                resultJson = output == null ? null : JsonWrapper.SerializeObject(output);
                return new ServerModels.ExecuteCloudScriptResult { FunctionName = request.FunctionName, Logs = logs };
            }, result => result.FunctionResult = resultJson == null ? null : JsonWrapper.DeserializeObject<TOut>(resultJson));
        }
    }
}

namespace PlayFab.ServerModels
{
    public class AuthenticateSessionTicketRequest : PlayFabRequestCommon
    {
        public string SessionTicket;
    }

    public class AuthenticateSessionTicketResult : PlayFabResultCommon
    {
        public UserAccountInfo UserInfo;
    }

    public class UserAccountInfo
    {
        public string PlayFabId;
    }

    public class GetTitleDataRequest : PlayFabRequestCommon
    {
        public List<string> Keys;
    }

    public class GetTitleDataResult : PlayFabResultCommon
    {
        public Dictionary<string, string> Data;
    }

    /// <summary>
    /// Has only PlayFabId and Data. The SDK's request also takes KeysToRemove and Permission.
    /// </summary>
    public class UpdateUserDataRequest : PlayFabRequestCommon
    {
        public string PlayFabId;
        public Dictionary<string, string> Data;
    }

    public class UpdateUserDataResult : PlayFabResultCommon
    {
        public uint DataVersion;
    }

    public class ExecuteCloudScriptServerRequest : PlayFabRequestCommon
    {
        public string PlayFabId;
        public string FunctionName;
        public object FunctionParameter;
    }

    public class ExecuteCloudScriptResult : PlayFabResultCommon
    {
        public string FunctionName;
        public object FunctionResult;
        public List<PlayFab.ClientModels.LogStatement> Logs;
    }
}

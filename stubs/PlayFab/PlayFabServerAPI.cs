// Stand-in for the PlayFab SDK: PlayFabServerAPI, the calls the dedicated battle server makes, answered by the same stand-in
// backend as the client's (the accounts file both programs share). Answers are delivered as PlayFabClientAPI delivers them.
using System;
using System.Collections.Generic;
using PlayFab.Backend;
using PlayFab.ServerModels;
using PlayFab.SharedModels;

namespace PlayFab
{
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
}

// Stand-in for the PlayFab SDK: PlayFabClientAPI, the client calls the game makes, answered in-process by the stand-in
// backend (PlayFab.Backend). No address is called. Each answer travels as JSON, as over the wire, and its callback is
// posted to SynchronizationContext.Current when one is set (the engine's main loop), else called at once.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PlayFab.Backend;
using PlayFab.ClientModels;
using PlayFab.Json;
using PlayFab.SharedModels;

namespace PlayFab
{
    /// <summary>
    /// Every method here ignores extraHeaders, whereas the SDK adds them to the HTTP request it
    /// sends.
    /// </summary>
    public static class PlayFabClientAPI
    {
        static string playFabId;

        public static bool IsClientLoggedIn() => playFabId != null;

        internal static void ForgetSession() => playFabId = null;

        // ------------------------------------------------------------------ log-in

        public static void LoginWithAndroidDeviceID(LoginWithAndroidDeviceIDRequest request, Action<LoginResult> resultCallback,
            Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Login(request, resultCallback, errorCallback, customData, () => PlayFabBackend.Login(
                a => a.AndroidDeviceId == request.AndroidDeviceId, a => a.AndroidDeviceId = request.AndroidDeviceId,
                request.CreateAccount, request.TitleId, "Android", request.InfoRequestParameters), request.AndroidDeviceId);
        }

        public static void LoginWithCustomID(LoginWithCustomIDRequest request, Action<LoginResult> resultCallback,
            Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Login(request, resultCallback, errorCallback, customData, () => PlayFabBackend.Login(
                a => a.CustomIds.Contains(request.CustomId), a => a.CustomIds.Add(request.CustomId),
                request.CreateAccount, request.TitleId, "CustomId", request.InfoRequestParameters), request.CustomId);
        }

        public static void LoginWithGameCenter(LoginWithGameCenterRequest request, Action<LoginResult> resultCallback,
            Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Login(request, resultCallback, errorCallback, customData, () => PlayFabBackend.Login(
                a => a.GameCenterId == request.PlayerId, a => a.GameCenterId = request.PlayerId,
                request.CreateAccount, request.TitleId, "GameCenter", request.InfoRequestParameters), request.PlayerId);
        }

        /// <summary>The stand-in takes the server auth code as the Google identity.</summary>
        public static void LoginWithGoogleAccount(LoginWithGoogleAccountRequest request, Action<LoginResult> resultCallback,
            Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Login(request, resultCallback, errorCallback, customData, () => PlayFabBackend.Login(
                a => a.GoogleId == request.ServerAuthCode, a => a.GoogleId = request.ServerAuthCode,
                request.CreateAccount, request.TitleId, "Google", request.InfoRequestParameters), request.ServerAuthCode);
        }

        static void Login(PlayFabRequestCommon request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback,
            object customData, Func<LoginResult> login, string identity)
        {
            Call(request, resultCallback, errorCallback, customData, false, _ =>
            {
                if (string.IsNullOrEmpty(identity)) throw new BackendException(PlayFabErrorCode.InvalidParams, "Missing identifier");
                return login();
            }, result => playFabId = result.PlayFabId);
        }

        // ------------------------------------------------------------------ account

        public static void GetAccountInfo(GetAccountInfoRequest request, Action<GetAccountInfoResult> resultCallback,
            Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Call(request, resultCallback, errorCallback, customData, true, id => new GetAccountInfoResult
            {
                AccountInfo = PlayFabBackend.AccountInfo(PlayFabBackend.Get(request.PlayFabId ?? id))
            });
        }

        public static void UpdateUserTitleDisplayName(UpdateUserTitleDisplayNameRequest request, Action<UpdateUserTitleDisplayNameResult> resultCallback,
            Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Call(request, resultCallback, errorCallback, customData, true, id => new UpdateUserTitleDisplayNameResult
            {
                DisplayName = PlayFabBackend.SetDisplayName(PlayFabBackend.Get(id), request.DisplayName)
            });
        }

        public static void LinkAndroidDeviceID(LinkAndroidDeviceIDRequest request, Action<LinkAndroidDeviceIDResult> resultCallback,
            Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Call(request, resultCallback, errorCallback, customData, true, id =>
            {
                PlayFabBackend.Link(PlayFabBackend.Get(id), request.AndroidDeviceId, a => a.AndroidDeviceId, (a, v) => a.AndroidDeviceId = v, request.ForceLink);
                return new LinkAndroidDeviceIDResult();
            });
        }

        public static void LinkIOSDeviceID(LinkIOSDeviceIDRequest request, Action<LinkIOSDeviceIDResult> resultCallback,
            Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Call(request, resultCallback, errorCallback, customData, true, id =>
            {
                PlayFabBackend.Link(PlayFabBackend.Get(id), request.DeviceId, a => a.IOSDeviceId, (a, v) => a.IOSDeviceId = v, request.ForceLink);
                return new LinkIOSDeviceIDResult();
            });
        }

        public static void LinkCustomID(LinkCustomIDRequest request, Action<LinkCustomIDResult> resultCallback,
            Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Call(request, resultCallback, errorCallback, customData, true, id =>
            {
                PlayFabBackend.LinkCustomId(PlayFabBackend.Get(id), request.CustomId, request.ForceLink);
                return new LinkCustomIDResult();
            });
        }

        public static void UnlinkCustomID(UnlinkCustomIDRequest request, Action<UnlinkCustomIDResult> resultCallback,
            Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Call(request, resultCallback, errorCallback, customData, true, id =>
            {
                var account = PlayFabBackend.Get(id);
                if (!account.CustomIds.Remove(request.CustomId))
                    throw new BackendException(PlayFabErrorCode.AccountNotLinked, "Custom id not linked");
                PlayFabBackend.Accounts.Save();
                return new UnlinkCustomIDResult();
            });
        }

        public static void LinkGameCenterAccount(LinkGameCenterAccountRequest request, Action<LinkGameCenterAccountResult> resultCallback,
            Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Call(request, resultCallback, errorCallback, customData, true, id =>
            {
                PlayFabBackend.Link(PlayFabBackend.Get(id), request.GameCenterId, a => a.GameCenterId, (a, v) => a.GameCenterId = v, request.ForceLink);
                return new LinkGameCenterAccountResult();
            });
        }

        public static void UnlinkGameCenterAccount(UnlinkGameCenterAccountRequest request, Action<UnlinkGameCenterAccountResult> resultCallback,
            Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Call(request, resultCallback, errorCallback, customData, true, id =>
            {
                PlayFabBackend.Unlink(PlayFabBackend.Get(id), a => a.GameCenterId, (a, v) => a.GameCenterId = v);
                return new UnlinkGameCenterAccountResult();
            });
        }

        /// <summary>The stand-in takes the server auth code as the Google identity.</summary>
        public static void LinkGoogleAccount(LinkGoogleAccountRequest request, Action<LinkGoogleAccountResult> resultCallback,
            Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Call(request, resultCallback, errorCallback, customData, true, id =>
            {
                PlayFabBackend.Link(PlayFabBackend.Get(id), request.ServerAuthCode, a => a.GoogleId, (a, v) => a.GoogleId = v, request.ForceLink);
                return new LinkGoogleAccountResult();
            });
        }

        public static void UnlinkGoogleAccount(UnlinkGoogleAccountRequest request, Action<UnlinkGoogleAccountResult> resultCallback,
            Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Call(request, resultCallback, errorCallback, customData, true, id =>
            {
                PlayFabBackend.Unlink(PlayFabBackend.Get(id), a => a.GoogleId, (a, v) => a.GoogleId = v);
                return new UnlinkGoogleAccountResult();
            });
        }

        public static void GetPlayFabIDsFromGameCenterIDs(GetPlayFabIDsFromGameCenterIDsRequest request, Action<GetPlayFabIDsFromGameCenterIDsResult> resultCallback,
            Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Call(request, resultCallback, errorCallback, customData, true, id => new GetPlayFabIDsFromGameCenterIDsResult
            {
                Data = (request.GameCenterIDs ?? new List<string>()).Select(g => new GameCenterPlayFabIdPair
                {
                    GameCenterId = g,
                    PlayFabId = PlayFabBackend.Accounts.Find(a => a.GameCenterId == g)?.PlayFabId,
                }).ToList()
            });
        }

        public static void GetPlayFabIDsFromGoogleIDs(GetPlayFabIDsFromGoogleIDsRequest request, Action<GetPlayFabIDsFromGoogleIDsResult> resultCallback,
            Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Call(request, resultCallback, errorCallback, customData, true, id => new GetPlayFabIDsFromGoogleIDsResult
            {
                Data = (request.GoogleIDs ?? new List<string>()).Select(g => new GooglePlayFabIdPair
                {
                    GoogleId = g,
                    PlayFabId = PlayFabBackend.Accounts.Find(a => a.GoogleId == g)?.PlayFabId,
                }).ToList()
            });
        }

        public static void AndroidDevicePushNotificationRegistration(AndroidDevicePushNotificationRegistrationRequest request,
            Action<AndroidDevicePushNotificationRegistrationResult> resultCallback, Action<PlayFabError> errorCallback,
            object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Call(request, resultCallback, errorCallback, customData, true, id =>
            {
                if (string.IsNullOrEmpty(request.DeviceToken)) throw new BackendException(PlayFabErrorCode.InvalidParams, "Missing device token");
                PlayFabBackend.Get(id).PushToken = request.DeviceToken;
                PlayFabBackend.Accounts.Save();
                return new AndroidDevicePushNotificationRegistrationResult();
            });
        }

        // ------------------------------------------------------------------ data

        public static void GetTitleData(GetTitleDataRequest request, Action<GetTitleDataResult> resultCallback,
            Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Call(request, resultCallback, errorCallback, customData, true, id => new GetTitleDataResult { Data = PlayFabBackend.TitleData(request.Keys) });
        }

        /// <summary>The player's own data, or another player's public data when PlayFabId names them.</summary>
        public static void GetUserData(GetUserDataRequest request, Action<GetUserDataResult> resultCallback,
            Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Call(request, resultCallback, errorCallback, customData, true, id =>
            {
                var account = PlayFabBackend.Get(request.PlayFabId ?? id);
                return new GetUserDataResult
                {
                    Data = PlayFabBackend.UserData(account, request.Keys, account.PlayFabId != id),
                    DataVersion = account.DataVersion,
                };
            });
        }

        public static void UpdateUserData(UpdateUserDataRequest request, Action<UpdateUserDataResult> resultCallback,
            Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Call(request, resultCallback, errorCallback, customData, true, id => new UpdateUserDataResult
            {
                DataVersion = PlayFabBackend.UpdateUserData(PlayFabBackend.Get(id), request.Data, request.KeysToRemove, request.Permission)
            });
        }

        // ------------------------------------------------------------------ catalog, stores, purchases

        public static void GetCatalogItems(GetCatalogItemsRequest request, Action<GetCatalogItemsResult> resultCallback,
            Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Call(request, resultCallback, errorCallback, customData, true, id => new GetCatalogItemsResult { Catalog = PlayFabBackend.Catalog(request.CatalogVersion) });
        }

        public static void GetStoreItems(GetStoreItemsRequest request, Action<GetStoreItemsResult> resultCallback,
            Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Call(request, resultCallback, errorCallback, customData, true, id => PlayFabBackend.Store(request.CatalogVersion, request.StoreId));
        }

        public static void PurchaseItem(PurchaseItemRequest request, Action<PurchaseItemResult> resultCallback,
            Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Call(request, resultCallback, errorCallback, customData, true, id => PlayFabBackend.Purchase(PlayFabBackend.Get(id), request));
        }

        /// <summary>Real-money receipts are never paid in the stand-in: validation always fails.</summary>
        public static void ValidateGooglePlayPurchase(ValidateGooglePlayPurchaseRequest request, Action<ValidateGooglePlayPurchaseResult> resultCallback,
            Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Call<ValidateGooglePlayPurchaseResult>(request, resultCallback, errorCallback, customData, true,
                id => throw new BackendException(PlayFabErrorCode.InvalidReceipt, "Receipt not paid"));
        }

        /// <summary>Real-money receipts are never paid in the stand-in: validation always fails.</summary>
        public static void ValidateIOSReceipt(ValidateIOSReceiptRequest request, Action<ValidateIOSReceiptResult> resultCallback,
            Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Call<ValidateIOSReceiptResult>(request, resultCallback, errorCallback, customData, true,
                id => throw new BackendException(PlayFabErrorCode.InvalidReceipt, "Receipt not paid"));
        }

        // ------------------------------------------------------------------ leaderboards, regions

        public static void GetLeaderboard(GetLeaderboardRequest request, Action<GetLeaderboardResult> resultCallback,
            Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            // Version is never set and stays 0, whereas PlayFab fills it with the statistic's
            // current version.
            Call(request, resultCallback, errorCallback, customData, true, id => new GetLeaderboardResult
            {
                Leaderboard = PlayFabBackend.Leaderboard(request.StatisticName, request.StartPosition, request.MaxResultsCount, request.ProfileConstraints)
            });
        }

        public static void GetLeaderboardAroundPlayer(GetLeaderboardAroundPlayerRequest request, Action<GetLeaderboardAroundPlayerResult> resultCallback,
            Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            // Version is likewise left at 0 here.
            Call(request, resultCallback, errorCallback, customData, true, id => new GetLeaderboardAroundPlayerResult
            {
                Leaderboard = PlayFabBackend.LeaderboardAround(PlayFabBackend.Get(request.PlayFabId ?? id), request.StatisticName,
                    request.MaxResultsCount, request.ProfileConstraints)
            });
        }

        /// <summary>The regions the game knows, all available; the stand-in has no ping addresses.</summary>
        public static void GetGameServerRegions(GameServerRegionsRequest request, Action<GameServerRegionsResult> resultCallback,
            Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Call(request, resultCallback, errorCallback, customData, true, id => new GameServerRegionsResult
            {
                Regions = Enum.GetValues(typeof(Region)).Cast<Region>()
                              .Select(r => new RegionInfo { Region = r, Name = r.ToString(), Available = true }).ToList()
            });
        }

        // ------------------------------------------------------------------ matchmaking

        /// <summary>PlayFab's matchmaker: a game server for the mode, on this machine (see PlayFabBackend.Matchmake).</summary>
        public static void Matchmake(MatchmakeRequest request, Action<MatchmakeResult> resultCallback,
            Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Call(request, resultCallback, errorCallback, customData, true, id => PlayFabBackend.Matchmake(id, request));
        }

        // ------------------------------------------------------------------ CloudScript

        /// <summary>FunctionResult arrives as plain JSON values (objects as dictionaries, whole numbers as ulong/long).</summary>
        public static void ExecuteCloudScript(ExecuteCloudScriptRequest request, Action<ExecuteCloudScriptResult> resultCallback,
            Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            CloudScriptCall(request, resultCallback, errorCallback, customData, json => JsonWrapper.DeserializeObject(json));
        }

        /// <summary>FunctionResult arrives deserialized to TOut.</summary>
        public static void ExecuteCloudScript<TOut>(ExecuteCloudScriptRequest request, Action<ExecuteCloudScriptResult> resultCallback,
            Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            CloudScriptCall(request, resultCallback, errorCallback, customData, json => JsonWrapper.DeserializeObject<TOut>(json));
        }

        static void CloudScriptCall(ExecuteCloudScriptRequest request, Action<ExecuteCloudScriptResult> resultCallback,
            Action<PlayFabError> errorCallback, object customData, Func<string, object> readResult)
        {
            string resultJson = null;
            Call(request, resultCallback, errorCallback, customData, true, id =>
            {
                if (string.IsNullOrEmpty(request?.FunctionName)) throw new BackendException(PlayFabErrorCode.InvalidParams, "FunctionName is required");
                var parameter = request.FunctionParameter == null ? null
                    : JToken.Parse(JsonWrapper.SerializeObject(request.FunctionParameter));
                var logs = new List<LogStatement>();
                object output;
                try
                {
                    output = CloudScript.Execute(id, request.FunctionName, parameter, logs);
                }
                catch (BackendException)
                {
                    throw;
                }
                catch (Exception e)
                {
                    // A script that throws reaches the error callback here as JavascriptException,
                    // with the logs appended to the message. PlayFab instead answers such a call
                    // successfully and reports the failure in the result's Error field.
                    throw new BackendException(PlayFabErrorCode.JavascriptException,
                        request.FunctionName + " failed: " + e.Message + "\n" + string.Join("\n", logs.Select(l => l.Level + ": " + l.Message)));
                }
                resultJson = output == null ? null : JsonWrapper.SerializeObject(output);
                return new ExecuteCloudScriptResult { FunctionName = request.FunctionName, Logs = logs };
            }, result => result.FunctionResult = resultJson == null ? null : readResult(resultJson));
        }

        // ------------------------------------------------------------------ delivery

        /// <summary>Answers a call: the backend works at once; the answer is copied through JSON, then its callback is
        /// posted to the current SynchronizationContext (or run at once when there is none).</summary>
        internal static void Call<TResult>(PlayFabRequestCommon request, Action<TResult> resultCallback, Action<PlayFabError> errorCallback,
            object customData, bool needsLogin, Func<string, TResult> answer, Action<TResult> onArrival = null)
            where TResult : PlayFabResultCommon
        {
            if (PlayFabBackend.Unresponsive) return;

            TResult result = null;
            PlayFabError error = null;
            try
            {
                if (PlayFabBackend.Offline)
                    throw new BackendException(PlayFabErrorCode.ServiceUnavailable, "Cannot reach PlayFab");
                // Calling without a login reaches the error callback here as NotAuthenticated. The
                // SDK instead throws a PlayFabException with this message from the API method
                // itself.
                if (needsLogin && playFabId == null)
                    throw new BackendException(PlayFabErrorCode.NotAuthenticated, "Must be logged in to call this method");
                var sessionId = playFabId;
                lock (PlayFabBackend.Sync)
                {
                    var answered = answer(sessionId);
                    result = JsonWrapper.DeserializeObject<TResult>(JsonWrapper.SerializeObject(answered));
                }
                result.Request = request;
                result.CustomData = customData;
            }
            catch (BackendException e)
            {
                error = e.ToError(customData);
            }
            catch (Exception e)
            {
                error = new BackendException(PlayFabErrorCode.Unknown, e.GetType().Name + ": " + e.Message).ToError(customData);
            }

            var context = SynchronizationContext.Current;
            Action deliver = () =>
            {
                if (error != null)
                {
                    errorCallback?.Invoke(error);
                    return;
                }
                onArrival?.Invoke(result);
                resultCallback?.Invoke(result);
            };
            // With no SynchronizationContext the callback runs before the API method returns. The
            // SDK only answers later, from its update loop.
            if (context != null) context.Post(_ => deliver(), null);
            else deliver();
        }
    }
}

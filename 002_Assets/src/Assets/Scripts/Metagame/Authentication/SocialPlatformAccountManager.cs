/*
 * Connects the signed-in PlayFab player to a platform social identity (Game Center or Google Play
 * Games) and lets other devices join that player. Start signs in the social user. When PlayerLogin
 * reports a PlayFab login, OnPlayFabLoginSuccess caches the linked identities and starts a
 * coroutine: it waits for social sign-in, asks PlayFab which player owns that social ID, waits
 * until the game is out of matchmaking and battle, and then queues a modal to link or restore. The
 * lookup callbacks and that coroutine share platformEvalInProgress, platformEvalStatus and
 * latestError, and latestError also decides the restart cause. Public methods unlink a platform,
 * create a short token for another device, and redeem such a token.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.External.Localization.Scripts.Localization.Data;
using Assets.Scripts.Battles;
using Assets.Scripts.Developer;
using Assets.Scripts.Loading;
using Assets.Scripts.UI.Popup;
using RalneVia;
using RalneVia.SingletonSystem;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using HeliumMetagame.Util;
using JetBrains.Annotations;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SocialPlatforms;

namespace Assets.Scripts.Metagame.Authentication
{
    /// <summary>
    /// Every PlayFab call here is asynchronous, so results pass between callbacks and coroutines
    /// through member fields rather than return values.
    /// </summary>
    public class SocialPlatformAccountManager : DJBehaviour, Singleton
    {
        /// <summary>
        /// Platforms the manager can target; for NONE, PlatformText returns null.
        /// </summary>
        public enum SocialAccountPlatform
        {
            NONE,
            GAME_CENTER,
            GOOGLE
        }

        /// <summary>
        /// Developer toggle read through Value. It is one of the three conditions of
        /// PlatformAccountLinkingEnabled, so with it off, Start and OnPlayFabLoginSuccess do
        /// nothing.
        /// </summary>
        [SerializeField] private Developer.DeveloperOption enableDeviceLinking;
        /// <summary>
        /// Popup that ShowDialog queues for every prompt. The prefab must carry an
        /// InformationModalConfigurer, since ShowDialog fetches that component from it.
        /// </summary>
        [SerializeField] private PopupID _InformationModalId;
        /// <summary>
        /// One text set per platform; PlatformText picks one from ActivePlatform.
        /// </summary>
        [SerializeField] private SocialPlatformText gameCenterText;
        [SerializeField] private SocialPlatformText googlePlayText;

        /// <summary>
        /// Limit in seconds, compared against Time.time differences in
        /// ExecuteAccountManagementWorkflow. It bounds the wait for social sign-in and the wait for
        /// the PlayFab ID lookup separately, so the default 300 allows up to about ten minutes in
        /// total.
        /// </summary>
        [SerializeField] private int maxPlatformAuthTimeout = 300;

        /// <summary>
        /// Serializable so the per-platform message IDs can be set in the inspector. ShowDialog
        /// overrides the modal text with one of these only when it is not null.
        /// </summary>
        [Serializable]
        public class SocialPlatformText
        {
            public ContentId LinkAccountPrompt;
            public ContentId RestoreExistingAccountPrompt;
            public ContentId AccountLinkFailRetryPrompt;
            public ContentId AccountLinkSuccess;
            public ContentId AccountRestoreSuccessMessage;
            public ContentId LinkDeviceFailureMessage;
            public ContentId SocialAccountLoginFailureRetryPrompt;
        }

        /// <summary>
        /// Time.time when Start called Authenticate; the callback subtracts it to log how long
        /// sign-in took.
        /// </summary>
        private float authStartTime;

        /// <summary>
        /// Set in Start only when linking is enabled. The restore and custom-token methods read
        /// DeviceID and PlayfabID from it, so they depend on Start having run that branch.
        /// </summary>
        private PlayerLogin playerLogin;
        /// <summary>
        /// Linked identities of the signed-in PlayFab player. They are first filled from the login
        /// payload, then replaced by LookupPlayFabAccountInfo. Unlinking sets the matching one to
        /// null.
        /// </summary>
        private UserGoogleInfo googleAccount;
        private UserGameCenterInfo gameCenterAccount;

        /// <summary>
        /// Decides which branch every Link, Restore and Evaluate dispatcher takes, and which text
        /// set PlatformText returns.
        /// </summary>
        private SocialAccountPlatform ActivePlatform
        {
            get
            {
                return SocialAccountPlatform.GOOGLE;
            }
        }

        /// <summary>
        /// Returns null for NONE, so any caller that reads a member from it needs GAME_CENTER or
        /// GOOGLE.
        /// </summary>
        private SocialPlatformText PlatformText
        {
            get
            {
                switch (ActivePlatform)
                {
                    case SocialAccountPlatform.GAME_CENTER:
                        return gameCenterText;
                    case SocialAccountPlatform.GOOGLE:
                        return googlePlayText;
                }
                return null;
            }
        }

        /// <summary>
        /// PlayerPrefs keys. The first stores the time at which the player dismissed the link
        /// prompt. The second, once set to 1 by DisableSocialAccountLinking, makes
        /// PlatformAccountLinkingEnabled false on this device.
        /// </summary>
        private const string PREF_LAST_AUTOLINK_ATTEMPT = "LastAutoLinkAttemptTS";
        private const string PREF_AUTOLINK_DISABLED = "DisableAutoAccountLinking";

        public bool LinkedToGoogle
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// True only when linking is enabled and the cached Game Center info has a non-empty ID.
        /// UnlinkPlatformAccount uses it to decide whether to call PlayFab at all.
        /// </summary>
        public bool LinkedToGameCenter
        {
            get
            {
                return PlatformAccountLinkingEnabled && gameCenterAccount != null &&
                       !string.IsNullOrEmpty(gameCenterAccount.GameCenterId);
            }
        }


        /// <summary>
        /// Needs the developer option on, Game Center as the active platform, and no disable flag
        /// in PlayerPrefs (a missing key reads as 0). It is evaluated on every read, so a disable
        /// takes effect for later checks in the same session.
        /// </summary>
        public bool PlatformAccountLinkingEnabled
        {
            get { return enableDeviceLinking.Value && ActivePlatform == SocialAccountPlatform.GAME_CENTER && PlayerPrefs.GetInt(PREF_AUTOLINK_DISABLED, 0) == 0; }
        }
        
        
        /// <summary>
        /// Registers for lookup through Singletons and survives scene loads, so the coroutines and
        /// callbacks it starts are not lost when the scene changes.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            Singletons.Register(this);
            DontDestroyOnLoad(gameObject);
        }

        /// <summary>
        /// Hooks the PlayFab login event and starts platform sign-in in parallel. The two meet in
        /// ExecuteAccountManagementWorkflow, which polls Social.localUser.authenticated instead of
        /// relying on the Authenticate callback, which only logs.
        /// </summary>
        private void Start()
        {
            
            if (PlatformAccountLinkingEnabled)
            {
               

                playerLogin = Singletons.Get<PlayerLogin>();
                playerLogin.OnLogin.Event += OnPlayFabLoginSuccess;

                // Initialize Google Play
                if (ActivePlatform == SocialAccountPlatform.GOOGLE)
                {
                    // Requests the "profile" OAuth scope and a server auth code without forcing a
                    // refresh. LinkGoogleAccount and RestoreFromGoogleAccount later send that code
                    // to PlayFab.
                    PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder().AddOauthScope("profile").RequestServerAuthCode(false).Build();
                    // InitializeInstance comes before Activate so the configuration applies.
                    // Activate makes Play Games the Social.Active platform, which the casts to
                    // PlayGamesPlatform elsewhere rely on.
                    GooglePlayGames.PlayGamesPlatform.InitializeInstance(config);
                    GooglePlayGames.PlayGamesPlatform.DebugLogEnabled = true;
                    GooglePlayGames.PlayGamesPlatform.Activate();
                }

                authStartTime = Time.time;
                LogInfo("Attempt to authenticate social platform: %", Social.Active.ToString());

                // The result is only logged; neither success nor failure changes any state here.
                Social.localUser.Authenticate((bool success, string err) =>
                {
                    float clock = Time.time - authStartTime;
                    if (success)
                    {
                        LogInfo("Platform auth success. Time %s", clock);
                    }
                    else
                    {
                        LogInfo("Platform auth error: %. Time %s", err, clock);
                    }
                });
            }
        }

        /// <summary>
        /// Handler for PlayerLogin.OnLogin. The linking check is repeated because the disable flag
        /// may have been set since Start.
        /// </summary>
        private void OnPlayFabLoginSuccess(LoginResult result)
        {
            if (PlatformAccountLinkingEnabled)
            {
                LogInfo("Lookup existing user account info");
                // The coroutine runs right away up to its first yield, but its request answers
                // later. So the payload values assigned below come first and are then replaced by
                // the lookup result.
                StartCoroutine(LookupPlayFabAccountInfo());

                // Reads InfoResultPayload.AccountInfo without null checks, so the login result
                // must include account info.
                googleAccount = result.InfoResultPayload.AccountInfo.GoogleInfo;
                gameCenterAccount = result.InfoResultPayload.AccountInfo.GameCenterInfo;

                LogInfo("PlayFab login complete, evaluate social platform stuff");
                // Runs alongside the lookup and does not wait for it.
                StartCoroutine(ExecuteAccountManagementWorkflow());
            }
        }

        /// <summary>
        /// Fetches the signed-in player's account info and refreshes the cached Google and Game
        /// Center identities. The counter starts at 1 and the loop stops before 3, so at most two
        /// requests go out. Each attempt yields until one of its callbacks sets a flag.
        /// </summary>
        private IEnumerator LookupPlayFabAccountInfo()
        {
            int attempt = 1;
            PlayFabError errorOccured = null;
            bool accountInfoLoaded = false;
            while (attempt < 3)
            {
                GetAccountInfoRequest req = new GetAccountInfoRequest();
                LogInfo("DEBUG: Lookup account info for PlayFab account. Attempt = %", attempt);
                PlayFabClientAPI.GetAccountInfo(req, result =>
                {
                    LogInfo("DEBUG: Got user account info for PlayFab account. Google = %,   GameCenter = %",
                        result.AccountInfo.GoogleInfo != null ? result.AccountInfo.GoogleInfo.GoogleId : "n/a",
                        result.AccountInfo.GameCenterInfo != null ? result.AccountInfo.GameCenterInfo.GameCenterId : "n/a");
                    googleAccount = result.AccountInfo.GoogleInfo;
                    gameCenterAccount = result.AccountInfo.GameCenterInfo;
                    accountInfoLoaded = true;
                }, err =>
                {
                    errorOccured = err;
                    LogError("Unable to load account info for active user: %", err.ErrorMessage);
                });

                // Yields one frame at a time until either callback has set its flag.
                while (!accountInfoLoaded && errorOccured == null)
                {
                    yield return null;
                }

                // Success ends the coroutine; after an error, the loop moves on to the next
                // attempt.
                if (accountInfoLoaded)
                {
                    yield break;
                }

                attempt++;
            }
        }

        /// <summary>
        /// Runs the whole decision after login: wait for social sign-in, classify the social ID,
        /// wait for a suitable moment, then prompt. A timeout or lookup error ends it without
        /// showing any dialog.
        /// </summary>
        private IEnumerator ExecuteAccountManagementWorkflow()
        {
            float opStartTime = Time.time;
            // Polled every 0.1 s. With the default 300, a user who never finishes signing in is
            // given up on just after 300 s of Time.time, with a warning and no prompt.
            while (!Social.localUser.authenticated)
            {
                yield return new WaitForSeconds(.1f);

                if (Time.time - opStartTime > maxPlatformAuthTimeout)
                {
                    LogWarning("Failed to authenticate with % within max time limit: % s", Social.Active.ToString(), Time.time - opStartTime);
                    yield break;
                }
            }
            // Created once and reused by both one-second waits below.
            var wait1Second = new WaitForSeconds(1);

            // Reset so the lookup gets its own full timeout window.
            opStartTime = Time.time;
            // Sets platformEvalInProgress synchronously before sending the request, so the loop
            // below cannot read a false left over from an earlier run.
            EvaluateSocialPlatformAccountLinks();
            LogInfo("Waiting for validation of social platform ID");
            while (platformEvalInProgress)
            {
                yield return wait1Second;
                if (Time.time - opStartTime > maxPlatformAuthTimeout)
                {
                    LogWarning("Failed lookup PlayFab account with social ID");
                    yield break;
                }
            }

            // Evaluation cleared latestError before its request, so only a failure of this lookup
            // stops the workflow here.
            if (latestError != null)
            {
                yield break;
            }

            // Holds the modal until the game leaves matchmaking and battle, so it never opens
            // mid-match. This wait has no timeout.
            ApplicationLifeCycle lifeCycle = Singletons.Get<ApplicationLifeCycle>();
            while (lifeCycle.CurrentState == ApplicationState.Matchmaking || lifeCycle.CurrentState == ApplicationState.Battle)
            {
                yield return wait1Second;
            }

            // Unknown, the default, matches none of the branches, and nothing is shown.
            if (platformEvalStatus == AccountStatus.AccountAlreadyLinked)
            {
                LogInfo("Player % is already linked to account %", playerLogin.PlayfabID, Social.localUser.id);
            }
            else if (platformEvalStatus == AccountStatus.SocialAccountUnlinked)
            {
                LogInfo("Prompting player to link social account");
                // Confirm links the current account; cancel records the time of the cancel.
                ShowDialog(InformationModalConfigurer.InformationModalType.ACCOUNT_LINKING_PROMPT, PlatformText.LinkAccountPrompt, LinkSocialAccount, CancelSocialAccountLinking);
            }
            else if (platformEvalStatus == AccountStatus.AccountLinkedToOtherPlayer)
            {
                LogInfo("Prompting player to restore existing account to this device");
                // Confirm logs into the other account and moves this device to it. Cancel sets the
                // PlayerPrefs flag that turns linking off on this device.
                ShowDialog(InformationModalConfigurer.InformationModalType.RESTORE_EXISTING_ACCOUNT_PROMPT, PlatformText.RestoreExistingAccountPrompt,
                    RestoreAccount, DisableSocialAccountLinking);
            }
        }

        #region ACCOUNT LINKING

        /// <summary>
        /// Dispatches on ActivePlatform, and NONE does nothing. It is also the retry action of the
        /// link-error dialog.
        /// </summary>
        private void LinkSocialAccount()
        {
        

            if (ActivePlatform == SocialAccountPlatform.GAME_CENTER)
            {

                LinkGameCenterAccount();
            }
            else if (ActivePlatform == SocialAccountPlatform.GOOGLE)
            {

                LinkGoogleAccount();
            }
        }

        private void LinkGameCenterAccount()
        {
            // With ForceLink false, PlayFab refuses if this Game Center ID already belongs to
            // another player, and that error reaches HandleAccountLinkError.
            LinkGameCenterAccountRequest req = new LinkGameCenterAccountRequest
            {
                ForceLink = false,
                GameCenterId = Social.localUser.id
            };
            LogInfo("Attempting to link playfab account to social platform account %", Social.localUser.id);

            PlayFabClientAPI.LinkGameCenterAccount(req, obj => { HandleAccountLinkSuccess(); }, HandleAccountLinkError);
        }

        private void LinkGoogleAccount()
        {
            string authCode = string.Empty;

            // The cast needs Play Games to be Social.Active, as Start arranges. With any other
            // platform it throws InvalidCastException.
            PlayGamesPlatform googleSignInApi = (PlayGamesPlatform)Social.Active;
            // Server auth code from sign-in, which PlayFab exchanges for the Google identity.
            authCode = googleSignInApi.GetServerAuthCode();

            LogInfo("User ID = %", googleSignInApi.GetUserId());
            LogInfo("Display Name = %", googleSignInApi.GetUserDisplayName());

            LogInfo("Trying to link a google account: ID %", Social.localUser.id);

            // Unlike the Game Center path, ForceLink true takes the Google identity away from any
            // other PlayFab player that holds it.
            LinkGoogleAccountRequest req = new LinkGoogleAccountRequest
            {
                ForceLink = true,
                ServerAuthCode = authCode
            };

            PlayFabClientAPI.LinkGoogleAccount(req, obj => { HandleAccountLinkSuccess(); }, HandleAccountLinkError);
        }

        /// <summary>
        /// Once the success modal is confirmed, account info is fetched again so the cached
        /// identities show the new link.
        /// </summary>
        private void HandleAccountLinkSuccess()
        {
            LogInfo("Platform account linking was successful");
            ShowDialog(InformationModalConfigurer.InformationModalType.ACCOUNT_LINK_SUCCESS, PlatformText.AccountLinkSuccess, () =>
            {
                StartCoroutine(LookupPlayFabAccountInfo());
            });
        }

        /// <summary>
        /// Retry reruns LinkSocialAccount. The empty cancel action still gives the modal a second
        /// action.
        /// </summary>
        private void HandleAccountLinkError(PlayFabError err)
        {
            LogWarning("Error occured while linking social platform account: % - %", err.Error.ToString(), err.ErrorMessage);
            ShowDialog(InformationModalConfigurer.InformationModalType.ACCOUNT_LINK_OP_RETRY, PlatformText.AccountLinkFailRetryPrompt, LinkSocialAccount, () => { });
        }

        /// <summary>
        /// Stores the current TimeUtil time as a string; nothing else changes, so the prompt can
        /// come back after a later login.
        /// </summary>
        private void CancelSocialAccountLinking()
        {
            LogInfo("User cancelled out of account linking");
            PlayerPrefs.SetString(PREF_LAST_AUTOLINK_ATTEMPT, CreateStorageTimestamp());
        }

        /// <summary>
        /// String form of TimeUtil.GetTime(), shared with SetDeviceLinkTimestamp.
        /// </summary>
        private string CreateStorageTimestamp()
        {
            return TimeUtil.GetTime().ToString();
        }

        /// <summary>
        /// Also the retry action after a failed social login.
        /// </summary>
        private void RestoreAccount()
        {
            if (ActivePlatform == SocialAccountPlatform.GAME_CENTER)
            {
                RestoreFromGameCenterAccount();
            }
            else if (ActivePlatform == SocialAccountPlatform.GOOGLE)
            {
                RestoreFromGoogleAccount();
            }
        }

        private void RestoreFromGameCenterAccount()
        {
            LogInfo("User wants to restore an account, fire login using that social platform identity");
            // With CreateAccount false, the call fails rather than creating a new player when no
            // account has this Game Center ID. After success, the client session belongs to the
            // restored player.
            LoginWithGameCenterRequest req = new LoginWithGameCenterRequest
            {
                CreateAccount = false,
                PlayerId = Social.localUser.id,
                TitleId = PlayFabSettings.TitleId
            };
            PlayFabClientAPI.LoginWithGameCenter(req, result =>
            {
                LogInfo("Login with social platform ID was successful, link device ID");

                // ForceLink true moves this device ID from whichever player held it to the
                // restored one.
                LinkIOSDeviceIDRequest linkReq = new LinkIOSDeviceIDRequest
                {
                    DeviceId = playerLogin.DeviceID,
                    DeviceModel = SystemInfo.deviceModel,
                    OS = SystemInfo.operatingSystem,
                    ForceLink = true
                };

                // Both outcomes end in a restart dialog; the error path also sets latestError so
                // the restart counts as a game error.
                PlayFabClientAPI.LinkIOSDeviceID(linkReq, (LinkIOSDeviceIDResult obj) => { RestoreSuccessful(); }, RestoreAccountError);
            }, HandleSocialAccountLoginError);
        }

        private void RestoreFromGoogleAccount()
        {
            LogInfo("User wants to restore an account, fire login using that social platform identity");
            string authCode = string.Empty;

            PlayGamesPlatform googleSignInApi = (PlayGamesPlatform)Social.Active;
            authCode = googleSignInApi.GetServerAuthCode();

            // Same flow as the Game Center restore, using the Google server auth code and the
            // Android device ID.
            LoginWithGoogleAccountRequest loginReq = new LoginWithGoogleAccountRequest {
                CreateAccount = false,
                ServerAuthCode = authCode,
                TitleId = PlayFabSettings.TitleId
            };

            PlayFabClientAPI.LoginWithGoogleAccount(loginReq, result =>
            {
                LogInfo("Login with social platform ID was successful, link device ID");

                LinkAndroidDeviceIDRequest linkReq = new LinkAndroidDeviceIDRequest
                {
                    AndroidDeviceId = playerLogin.DeviceID,
                    AndroidDevice = SystemInfo.deviceModel,
                    OS = SystemInfo.operatingSystem,
                    ForceLink = true
                };

                PlayFabClientAPI.LinkAndroidDeviceID(linkReq, (LinkAndroidDeviceIDResult obj) => { RestoreSuccessful(); }, RestoreAccountError);

            }, HandleSocialAccountLoginError);
        }

        /// <summary>
        /// The only action is RestartGame, so the modal has a single button.
        /// </summary>
        private void RestoreSuccessful()
        {
            LogInfo("Linking device ID was successful");
            ShowDialog(InformationModalConfigurer.InformationModalType.ACCOUNT_RESTORE_RESTART_PROMPT, PlatformText.AccountRestoreSuccessMessage, RestartGame);
        }

        /// <summary>
        /// Last PlayFab error from evaluation or restore, cleared only when a new evaluation
        /// starts. It stops the workflow before prompting and changes RestartGame's cause to
        /// GameError.
        /// </summary>
        PlayFabError latestError = null;

        /// <summary>
        /// The login has already switched the session, so even on failure the player is sent to
        /// restart.
        /// </summary>
        private void RestoreAccountError(PlayFabError err)
        {
            latestError = err;
            LogWarning("Error occured while linking device ID to playfab account: % - %", err.Error.ToString(), err.ErrorMessage);
            ShowDialog(InformationModalConfigurer.InformationModalType.ACCOUNT_RESTORE_RESTART_PROMPT, PlatformText.LinkDeviceFailureMessage, RestartGame);
        }

        /// <summary>
        /// Retry calls RestoreAccount again, with no cancel action offered.
        /// </summary>
        private void HandleSocialAccountLoginError(PlayFabError err)
        {
            latestError = err;
            LogWarning("Error occured while signing into the social platform identity: % - %", err.Error.ToString(), err.ErrorMessage);
            ShowDialog(InformationModalConfigurer.InformationModalType.ACCOUNT_LINK_OP_RETRY, PlatformText.SocialAccountLoginFailureRetryPrompt, RestoreAccount);
        }

        private void DisableSocialAccountLinking()
        {
            LogInfo("User chose to disable social account linking and avoid restoring a linked account");
            PlayerPrefs.SetInt(PREF_AUTOLINK_DISABLED, 1);
        }

        /// <summary>
        /// A restore with no recorded error restarts with cause RestoreAccount; any error set by
        /// evaluation or restore gives GameError.
        /// </summary>
        private void RestartGame()
        {
            GameRestartManager.RestartCause cause = GameRestartManager.RestartCause.RestoreAccount;
            if (latestError != null)
            {
                cause = GameRestartManager.RestartCause.GameError;
            }

            Singletons.Get<GameRestartManager>().InitiateGameRestart(cause);
        }

        /// <summary>
        /// Result of classifying the social ID against PlayFab. Unknown is the default until a
        /// lookup succeeds.
        /// </summary>
        enum AccountStatus
        {
            Unknown,
            AccountAlreadyLinked,
            AccountLinkedToOtherPlayer,
            SocialAccountUnlinked
        }

        private void EvaluateSocialPlatformAccountLinks()
        {
            if (ActivePlatform == SocialAccountPlatform.GAME_CENTER)
            {
                EvaluateGameCenterAccountLinks();
            }
            else if (ActivePlatform == SocialAccountPlatform.GOOGLE)
            {
                EvaluateGoogleAccountLinks();
            }
        }

        /// <summary>
        /// Asks PlayFab which player owns the current Game Center ID. Only one ID is sent, so only
        /// the first entry is read. An empty list or an empty PlayFabId means unlinked; the current
        /// player's ID means already linked; any other ID means linked to another player.
        /// </summary>
        private void EvaluateGameCenterAccountLinks()
        {
            // Cleared and flagged before the request, so ExecuteAccountManagementWorkflow waits
            // for this result and judges only its error.
            latestError = null;
            platformEvalInProgress = true;
            LogInfo("Lookup PlayFab ids for GameCenter ID: %", Social.localUser.id);
            GetPlayFabIDsFromGameCenterIDsRequest req = new GetPlayFabIDsFromGameCenterIDsRequest
            {
                GameCenterIDs = new List<string> { Social.localUser.id }
            };

            PlayFabClientAPI.GetPlayFabIDsFromGameCenterIDs(req,
                obj =>
                {
                    LogInfo("PlayFab ID lookup results: %", obj.Data.Count);
                    if (obj.Data.Count > 0)
                    {
                        LogInfo("Found element: % == %", obj.Data[0].GameCenterId, obj.Data[0].PlayFabId);
                        if (string.IsNullOrEmpty(obj.Data[0].PlayFabId))
                        {
                            LogInfo("Account is unlinked");
                            platformEvalStatus = AccountStatus.SocialAccountUnlinked;
                        }
                        else if (string.Equals(obj.Data[0].PlayFabId, playerLogin.PlayfabID))
                        {
                            LogInfo("Account already linked");
                            platformEvalStatus = AccountStatus.AccountAlreadyLinked;
                        }
                        else
                        {
                            LogInfo("Account linked to another player");
                            platformEvalStatus = AccountStatus.AccountLinkedToOtherPlayer;
                        }
                    }
                    else
                    {
                        LogInfo("Playfab account is currently unlinked to social platform");
                        platformEvalStatus = AccountStatus.SocialAccountUnlinked;
                    }

                    // Both callbacks clear this flag, which releases the wait loop in
                    // ExecuteAccountManagementWorkflow.
                    platformEvalInProgress = false;
                },
                err =>
                {
                    LogError("Failed to load platform IDs from PlayFab: %", err.ErrorMessage);
                    latestError = err;
                    platformEvalInProgress = false;
                });

        }

        /// <summary>
        /// Same classification as the Game Center version, keyed by the Google user ID from
        /// Social.localUser.
        /// </summary>
        private void EvaluateGoogleAccountLinks()
        {
            latestError = null;
            platformEvalInProgress = true;
            LogInfo("Lookup PlayFab ids for Google user ID: %", Social.localUser.id);
            GetPlayFabIDsFromGoogleIDsRequest req = new GetPlayFabIDsFromGoogleIDsRequest
            {
                GoogleIDs = new List<string> { Social.localUser.id }
            };

            PlayFabClientAPI.GetPlayFabIDsFromGoogleIDs(req,
                obj =>
                {
                    LogInfo("PlayFab ID lookup results: %", obj.Data.Count);
                    if (obj.Data.Count > 0)
                    {
                        LogInfo("Found element: % == %", obj.Data[0].GoogleId, obj.Data[0].PlayFabId);
                        if (string.IsNullOrEmpty(obj.Data[0].PlayFabId))
                        {
                            LogInfo("Account is unlinked");
                            platformEvalStatus = AccountStatus.SocialAccountUnlinked;
                        }
                        else if (string.Equals(obj.Data[0].PlayFabId, playerLogin.PlayfabID))
                        {
                            LogInfo("Account already linked");
                            platformEvalStatus = AccountStatus.AccountAlreadyLinked;
                        }
                        else
                        {
                            LogInfo("Account linked to another player");
                            platformEvalStatus = AccountStatus.AccountLinkedToOtherPlayer;
                        }
                    }
                    else
                    {
                        LogInfo("Playfab account is currently unlinked to social platform");
                        platformEvalStatus = AccountStatus.SocialAccountUnlinked;
                    }

                    platformEvalInProgress = false;
                },
                err =>
                {
                    LogError("Failed to load platform IDs from PlayFab: %", err.ErrorMessage);
                    latestError = err;
                    platformEvalInProgress = false;
                });

        }

        /// <summary>
        /// Written by the Evaluate callbacks; ExecuteAccountManagementWorkflow reads it once the
        /// in-progress flag drops.
        /// </summary>
        private AccountStatus platformEvalStatus;
        private bool platformEvalInProgress;

        /// <summary>
        /// Waits through Singletons.Depend for the PopupManager, then queues the information modal
        /// and configures it once the popup object exists. The actions array holds confirm at index
        /// 0 and cancel at index 1 when given. A null confirm becomes a no-op so there is always a
        /// first action. A null message leaves the text that Configure set.
        /// </summary>
        private void ShowDialog([NotNull] InformationModalConfigurer.InformationModalType type, ContentId message, UnityAction confirmAction, UnityAction cancelAction = null)
        {
            Singletons.Depend((PopupManager manager) =>
            {
                manager.QueuePopup(_InformationModalId, (GameObject popup) =>
                {
                    InformationModalConfigurer config = popup.GetComponent<InformationModalConfigurer>();
                    if (confirmAction == null)
                    {
                        confirmAction = () => { };
                    }

                    UnityAction[] actions;
                    if (cancelAction == null)
                    {
                        actions = new UnityAction[] { confirmAction };
                    }
                    else
                    {
                        actions = new UnityAction[] { confirmAction, cancelAction };
                    }

                    config.Configure(type, actions);
                    if (message != null)
                    {
                        LogInfo("using dialog message %", message.name);
                        config.OverrideMessage(message);
                    }
                });
            });
        }

        /// <summary>
        /// Calls resultCallback once. If a request was sent, the PlayFab callback does it;
        /// otherwise it happens synchronously at the end, with false.
        /// </summary>
        public void UnlinkPlatformAccount(SocialAccountPlatform platform, Action<bool> resultCallback)
        {
            bool success = false;
            bool pending = false;
            if (platform == SocialAccountPlatform.GAME_CENTER)
            {
                if (LinkedToGameCenter)
                {
                    pending = true;
                    PlayFabClientAPI.UnlinkGameCenterAccount(new UnlinkGameCenterAccountRequest(), (UnlinkGameCenterAccountResult obj) =>
                    {
                        success = true;
                        gameCenterAccount = null;
                        // Clearing the cache makes LinkedToGameCenter false afterwards.
                        if (resultCallback != null) resultCallback(success);
                    }, err =>
                    {
                        LogError("Problem unlinking GameCenter account: %", err.ErrorMessage);
                        // AccountNotLinked means PlayFab holds no link either, so it is reported
                        // as success. The cached info is not cleared in that case.
                        if (err.Error == PlayFabErrorCode.AccountNotLinked)
                        {
                            // Account is considered unlinked...
                            success = true;
                        }
                        if (resultCallback != null) resultCallback(success);
                    });
                }
            }
            else if (platform == SocialAccountPlatform.GOOGLE)
            {
                if (LinkedToGoogle && LinkedToGoogle)
                {
                    pending = true;
                    PlayFabClientAPI.UnlinkGoogleAccount(new UnlinkGoogleAccountRequest(), (UnlinkGoogleAccountResult obj) =>
                    {
                        success = true;
                        googleAccount = null;
                        if (resultCallback != null) resultCallback(success);
                    }, err =>
                    {
                        LogError("Problem unlinking Google account: %", err.ErrorMessage);
                        if (err.Error == PlayFabErrorCode.AccountNotLinked)
                        {
                            // Account is considered unlinked...
                            success = true;
                        }
                        if (resultCallback != null) resultCallback(success);
                    });
                }
            }

            // No request was sent, because of the platform or because nothing was linked, so false
            // is reported right away.
            if (resultCallback != null && !pending)
            {
                resultCallback(success);
            }
        }

        #endregion

        /// <summary>
        /// Links a fresh token to the current account as a PlayFab custom ID; another device
        /// redeems it with LinkWithCustomLinkingToken. The callback gets (true, token) or (false,
        /// PlayFab error message). ForceLink true takes the ID from any other account that holds
        /// it.
        /// </summary>
        public void GenerateLinkingTokenForAccount([NotNull] Action<bool, string> resultCallback)
        {
            if (resultCallback == null)
            {
                return;
            }

            // 8 character code
            string token = Guid.NewGuid().ToString("N").Substring(0, 8).ToLower();
            // The Guid "N" format gives 32 hex digits without hyphens. Keeping the first 8 gives
            // 16^8, about 4.29 billion, possible tokens.
            LinkCustomIDRequest req = new LinkCustomIDRequest
            {
                CustomId = token,
                ForceLink = true
            };

            PlayFabClientAPI.LinkCustomID(req,
                 (LinkCustomIDResult result) =>
                 {
                     LogInfo("Account successful linked to token");
                     // Writes the creation time to the player's user data. A failure there is only
                     // logged and does not change the callback result.
                     SetDeviceLinkTimestamp();
                     resultCallback(true, token);
                 }, err =>
                 {
                     LogError("Failed to link customId to account: % - %", err.Error.ToString(), err.ErrorMessage);
                     resultCallback(false, err.ErrorMessage);
                 });
        }

        /// <summary>
        /// Outcomes of redeeming a token. DISABLED means linking is off. ERROR means the token
        /// login failed. ERROR_REQUIRE_RESTART means the login worked but the device link failed.
        /// SUCCESS_RESTART means the device is now on the token's account.
        /// </summary>
        public enum CustomLinkingResult
        {
            DISABLED,
            ERROR,
            ERROR_REQUIRE_RESTART,
            SUCCESS_RESTART
        }

        /// <summary>
        /// Order matters. The custom ID login switches the client to the token's account, so the
        /// device link that follows puts this Android device ID on that account, and the unlink
        /// then removes the token from it.
        /// </summary>
        public void LinkWithCustomLinkingToken(string token, [NotNull] Action<CustomLinkingResult> resultCallback)
        {
            if (resultCallback == null)
            {
                return;
            }

            if (!PlatformAccountLinkingEnabled)
            {
                resultCallback(CustomLinkingResult.DISABLED);
                return;
            }

            // With CreateAccount false, an unknown token fails instead of creating a new player.
            LoginWithCustomIDRequest req = new LoginWithCustomIDRequest
            {
                CustomId = token,
                CreateAccount = false,
                TitleId = PlayFabSettings.TitleId
            };

            PlayFabClientAPI.LoginWithCustomID(req, obj =>
            {
                
                Action HandleSuccessfulLink = () =>
                {
                    // Removing the custom ID makes the token single-use. Success is reported even
                    // if the removal fails, because the device link has already happened.
                    UnlinkCustomIDRequest unlinkCustomDevice = new UnlinkCustomIDRequest
                    {
                        CustomId = token
                    };
                    PlayFabClientAPI.UnlinkCustomID(unlinkCustomDevice, (result) =>
                        {
                            ClearDeviceLinkTimestamp();
                            resultCallback(CustomLinkingResult.SUCCESS_RESTART);
                        },
                        err =>
                        {
                            LogError("Failed to remove linking token from PlayFab account: % - %", err.Error.ToString(), err.ErrorMessage);
                            resultCallback(CustomLinkingResult.SUCCESS_RESTART);
                        });
                };

                // Runs after the session has switched accounts but the device could not be moved,
                // hence the restart result.
                Action<PlayFabError> linkToNewAccountRollback = err =>
                {
                    LogError("Failed to link device to new playfab account: % - %", err.Error.ToString(), err.ErrorMessage);
                    resultCallback(CustomLinkingResult.ERROR_REQUIRE_RESTART);
                };

                // Always the Android device request, whatever ActivePlatform is. ForceLink true
                // takes the device ID from the account it was on.
                LinkAndroidDeviceIDRequest linkAndroid = new LinkAndroidDeviceIDRequest
                {
                    AndroidDeviceId = playerLogin.DeviceID,
                    AndroidDevice = SystemInfo.deviceModel,
                    OS = SystemInfo.operatingSystem,
                    ForceLink = true
                };
                
                PlayFabClientAPI.LinkAndroidDeviceID(linkAndroid, linkResult =>
                {
                    HandleSuccessfulLink();
                }, linkToNewAccountRollback);

            }, err =>
            {
                LogError("Unable to log into playfab with custom id: % - %", err.Error.ToString(), err.ErrorMessage);
                resultCallback(CustomLinkingResult.ERROR);
            });
        }

        /// <summary>
        /// User-data key written by SetDeviceLinkTimestamp and removed by ClearDeviceLinkTimestamp
        /// after a redeem.
        /// </summary>
        private const string CUSTOM_LINK_TIMESTAMP = "CustomLinkTokenTS";
 
        /// <summary>
        /// Fire-and-forget: success is ignored and errors are only logged.
        /// </summary>
        private void SetDeviceLinkTimestamp()
        {
            string expiryTimestamp = CreateStorageTimestamp();
            UpdateUserDataRequest req = new UpdateUserDataRequest
            {
                Data = new Dictionary<string, string>
                {
                    {CUSTOM_LINK_TIMESTAMP, expiryTimestamp}
                }
            };
            PlayFabClientAPI.UpdateUserData(req, obj => { }, err =>
            {
                LogError("Failed to add linking token expiry: % - %", err.Error.ToString(), err.ErrorMessage);
            });
        }

        /// <summary>
        /// Runs while signed in as the token's account, so it clears the key on the account that
        /// generated the token.
        /// </summary>
        private void ClearDeviceLinkTimestamp()
        {
            UpdateUserDataRequest req = new UpdateUserDataRequest
            {
                KeysToRemove = new List<string>
                {
                    CUSTOM_LINK_TIMESTAMP
                }
            };

            PlayFabClientAPI.UpdateUserData(req, updateResult => { }, err =>
            {
                LogError("Failed to remove linking token expiry: % - %", err.Error.ToString(), err.ErrorMessage);
            });
        }
    }
}

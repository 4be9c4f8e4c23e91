/*
 * Logs the player into PlayFab with a device ID and publishes the result to the rest of the game.
 * Start launches the AuthenticateWithPlayFab coroutine, which picks the device ID and then calls
 * StartLoginProcess. StartLoginProcess hands LoginToPlayfab to the loading process. Each attempt
 * gets a short token that the success and failure callbacks must match. A per-attempt watcher
 * retries silently on timeout until the retry limit, then asks for a restart. An explicit PlayFab
 * error shows a retry popup instead. A successful login fires the login events, records analytics
 * and releases the loading blocker.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Assets.External.Localization.Scripts.Localization.Data;
using Assets.Scripts.Developer;
using Assets.Scripts.Developer.DebugDisplay;
using Assets.Scripts.Loading;
using Assets.Scripts.Utilities;
using Assets.Scripts.Utilities.Activating;
using RalneVia.SingletonSystem;
using RalneVia.Utils;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using Assets.External.Localization.Scripts.Localization.Components;
using Assets.Scripts.UI.Popup;
using UnityEngine.Events;

namespace Assets.Scripts.Metagame.Authentication
{
    public class PlayerLogin : LoadingBlocker, Singleton
    {
        /// <summary>
        /// PlayerPrefs key. When its stored value is non-empty, that value is appended to the
        /// device ID, so PlayFab sees an unseen ID and creates a fresh account.
        /// </summary>
        private const string PLAYER_RESET_DEVICE_SUFFIX = "player-reset-devid-suffix";

        [SerializeField] [Tooltip("When logins fail, this is how many times the game will try to silently retry logins before giving up and notifying the user that there was a problem")]
        private int maxAutoLoginRetryAttempts = 3;
        [SerializeField] [Tooltip("How long, in seconds, to wait for PlayFab to complete the login process before abandoning the attempt and potentially retrying")]
        private float loginTimeoutThreshold = 20;
        [SerializeField] private DeveloperOption useAutoLogin;
        [SerializeField] private DeveloperOption newUserEveryTime;
        [SerializeField]
        [Tooltip("The name of the json file containing auto login data ")]
        private string autofillFile;
        [SerializeField] private ContentId debugOverrideWarning;
        [SerializeField] private Object[] disableWhileProcessing;
        [SerializeField] PlayFabLocalizedErrorEntry[] localizedErrors;
        [SerializeField] private LocalizedTextSetter debugStatusMessage;
        [SerializeField] PopupID _InformationModalId;
        [SerializeField] LoadingProcess loginLoadingProcess;

        /// <summary>
        /// Set when an attempt is sent and cleared on success, failure or timeout. LoginToPlayfab
        /// uses it to refuse a second concurrent attempt, and the debug wait loop watches it.
        /// </summary>
        private bool authenticationInProgress;
        /// <summary>
        /// Counts every attempt in the session, including player-requested retries, and is never
        /// reset here. So the timeout retry limit applies to the running total, not to a fresh
        /// sequence.
        /// </summary>
        private int loginAttemptCount = 0;
        /// <summary>
        /// Identifies the current attempt. Callbacks or watchers carrying any other token are
        /// ignored. It is set to null after the final timeout so no late response is accepted.
        /// </summary>
        private string activeLoginAttemptToken;
        public string PlayfabID { get; private set; }
        public string DeviceID { get; private set; }
        public bool NewlyCreated { get; private set; }
        public UnityEvent onPlayerLogin;

        [Tooltip("An event triggered when the login process completes the first time")]
        public OneTimeEvent<LoginResult> OnLogin = new OneTimeEvent<LoginResult>();
        [Tooltip("An event triggered when the player login process with PlayFab is initiated")]
        public EmptyEvent OnLoginStart;
        [Tooltip("An event triggered when the player login process has failed with an error.  The parameter will be the error message")]
        public StringEvent onLoginFailed;

        private float activeLoginStartTime;
        /// <summary>
        /// Set by StartLoginProcess. The coroutine checks it on entry and again after the debug
        /// wait, so only one path starts the login.
        /// </summary>
        private bool startedLogin = false;
        /// <summary>
        /// Handle to the AuthenticateWithPlayFab coroutine, kept so an external StartLoginProcess
        /// call can stop it while it is still waiting.
        /// </summary>
        private Coroutine developerLogin;

        protected override void Awake()
        {
            base.Awake();
            Singletons.Register<PlayerLogin>(this);
            // The object survives scene loads, so PlayfabID and the events stay reachable after
            // the initial scene.
            DontDestroyOnLoad(gameObject);
            if (OnLogin.Fired)
                LogWarning("Already loaded the PlayFabData");
        }

        private void Start()
        {
            Singletons.Get<BIManager>().RecordGameInitStepStart("PlayFabLogin");
            developerLogin = StartCoroutine(AuthenticateWithPlayFab());
        }

        IEnumerator AuthenticateWithPlayFab()
        {
            if (startedLogin == true)
            {
                yield break;
            }

            StartTimer();
            string deviceId = SystemInfo.deviceUniqueIdentifier;
            LogInfo("Starting PlayFab login");

            // Only in debug builds can the device ID come from a local file, or can login be held
            // while debug tools are open.
            if (Debug.isDebugBuild)
            {
                if (useAutoLogin != null && useAutoLogin.Value)
                {
                    DevLoginDefinition loginDefinition = LoadAutoLoginDefinition();
                    if (loginDefinition != null && !string.IsNullOrEmpty(loginDefinition.Username))
                    {
                        LogInfo("autologin enabled - switching to custom device ID");
                        // The username from the autofill JSON is used as the device ID, so a
                        // developer can log into a chosen account.
                        deviceId = loginDefinition.Username;
                    }
                }
                else {
                    if (debugStatusMessage != null && debugOverrideWarning != null)
                        debugStatusMessage.ContentId = debugOverrideWarning;
                    var dbgMgr = Singletons.Get<DebugManager>();
                    // Polls once per second until no debug objects are active and no
                    // authentication is running. This gives a debug login the chance to call
                    // StartLoginProcess first.
                    while (dbgMgr.CheckOnActiveDebugObjects() || authenticationInProgress)
                    {
                        yield return new WaitForSeconds(1);
                    }

                    // If a debug login already began while waiting, this coroutine must not start
                    // a second one.
                    if (startedLogin == true || authenticationInProgress == true)
                    {
                        LogInfo("debug login triggered - exiting auth workflow");
                        yield break;
                    }
                }
            }

            if (OnLoginStart != null)
            {
                OnLoginStart.Invoke();
            }

            Activator.Request(this, disableWhileProcessing, false);
            // Cleared before StartLoginProcess so it does not stop the coroutine that is calling
            // it.
            developerLogin = null;

            if (newUserEveryTime.Value)
            {
                // A random GUID gives a device ID PlayFab has never seen, so with CreateAccount
                // every launch produces a new player.
                deviceId = System.Guid.NewGuid().ToString();
            }

            // Adding a suffix onto the DeviceID can force a new account to be created in a live environment
            // This is useful for testing things like purchases and such by using a fresh account
            if (PlayerPrefs.HasKey(PLAYER_RESET_DEVICE_SUFFIX) && !PlayerPrefs.GetString(PLAYER_RESET_DEVICE_SUFFIX).IsNullOrEmpty())
            {
                LogInfo("Appending the reset player suffix to deviceID. This will cause you to have a new player");
                deviceId += PlayerPrefs.GetString(PLAYER_RESET_DEVICE_SUFFIX);
            }

            StartLoginProcess(deviceId);
        }

        public void StartLoginProcess(string deviceId)
        {
            // Public entry point, also reachable from outside. Marks login as started and stops a
            // still-waiting AuthenticateWithPlayFab so it cannot log in again.
            startedLogin = true;
            if (developerLogin != null)
            {
                StopCoroutine(developerLogin);
            }

            // The actual PlayFab call runs through the loading process as a callback rather than
            // immediately.
            loginLoadingProcess.StartProcess(() => LoginToPlayfab(deviceId));
        }

        private void LoginToPlayfab(string deviceId)
        {
            if (authenticationInProgress == true)
            {
                return;
            }
            authenticationInProgress = true;

            var deviceModel = SystemInfo.deviceModel;
            // With CreateAccount true, an unknown device ID gets a new account instead of failing.
            // That case is reported back through NewlyCreated.
            var createAccount = true;
            var titleId = PlayFabSettings.TitleId;
            // Extra player data requested alongside the login, so it arrives in the LoginResult
            // without further calls: the EntityStats title data, the Entities user data and
            // account info.
            var infoParams = new GetPlayerCombinedInfoRequestParams()
            {
                GetTitleData = true,
                TitleDataKeys = new List<string>() { "EntityStats" },
                GetUserData = true,
                UserDataKeys = new List<string>() { "Entities" },
                GetUserAccountInfo =  true
            };

            // 10 hex characters taken from the dash-free GUID format, unique enough to tell this
            // session's attempts apart.
            activeLoginAttemptToken = System.Guid.NewGuid().ToString("N").Substring(0, 10);
            DeviceID = deviceId;
            loginAttemptCount++;
            LogInfo("PlayFab login with deviceID: %, Attempt % - %", deviceId, loginAttemptCount, activeLoginAttemptToken);
            Singletons.Get<BIManager>().RecordLoginEvent(LoginEventType.Attempt, loginAttemptCount);

            // Each attempt gets its own watcher bound to its token. After a retry, the older
            // watcher sees a different active token and does nothing.
            StartCoroutine(loginTimeoutWatcher(activeLoginAttemptToken));
            activeLoginStartTime = Time.time;

            var request = new LoginWithAndroidDeviceIDRequest
            {
                AndroidDeviceId = deviceId,
                AndroidDevice = deviceModel,
                CreateAccount = createAccount,
                TitleId = titleId,
                InfoRequestParameters = infoParams
            };

            // The token is passed as PlayFab's customData, which comes back as CustomData on both
            // the result and the error. That is what the callbacks compare against.
            PlayFabClientAPI.LoginWithAndroidDeviceID(request, OnPlayFabLoginSuccess, OnPlayFabLoginFailed, activeLoginAttemptToken);
        }

        private void OnPlayFabLoginSuccess(LoginResult result)
        {
            // Once a login has succeeded, any further success callbacks are ignored.
            if (!string.IsNullOrEmpty(PlayfabID))
                return;

            string checkToken = result.CustomData != null ? (string)result.CustomData : null;
            // A response from a superseded attempt, for example one that arrived after a timeout
            // retry, is logged and dropped.
            if (!string.Equals(checkToken, activeLoginAttemptToken))
            {
                checkToken = (string)result.CustomData;
                LogError("Playfab login callback received but it is for the wrong login attempt: % vs % ", checkToken, activeLoginAttemptToken);
                return;
            }
            LogInfo("PlayFab Login Success (%):\n%", checkToken, JsonUtility.ToJson(result));
            Singletons.Get<BIManager>().RecordLoginEvent(LoginEventType.Success, loginAttemptCount);
            PlayfabID = result.PlayFabId;
            NewlyCreated = result.NewlyCreated;
            // Completion is deferred to a coroutine. It is called here without a delay.
            StartCoroutine(ReportLoginComplete(result));
        }

        private IEnumerator ReportLoginComplete(LoginResult result, float delay = 0)
        {
            if (delay > 0)
            {
                LogInfo("Waiting for new user delay before completing login workflow");
            }
            yield return new WaitForSeconds(delay);

            // Measured from the start of the latest attempt, so time spent in earlier timed-out
            // attempts is not included.
            float loginDuration = Time.time - activeLoginStartTime;
            // Cleared before the events fire, so listeners see the login as finished.
            authenticationInProgress = false;
            OnLogin.Fire(result);
            onPlayerLogin.Invoke();
            Singletons.Get<BIManager>().RecordLoadingTime("PlayFabLogin", loginDuration);
            Singletons.Get<BIManager>().SetPlayerID(PlayfabID);
            Singletons.Get<BIManager>().RecordGameInitStepEnd("PlayFabLogin");
            // Releases this LoadingBlocker so loading can continue past login.
            Ready();
        }

        IEnumerator loginTimeoutWatcher(string attemptToken)
        {
            float startTime = Time.time;
            float delta = 0;
            // Checked every frame until login succeeds or loginTimeoutThreshold seconds pass. With
            // the default of 20, a stalled attempt is abandoned after about 20 seconds.
            while ((string.IsNullOrEmpty(PlayfabID)) && (delta < loginTimeoutThreshold))
            {
                yield return null;
                delta = Time.time - startTime;
            }
            // Acts only if no login succeeded and this watcher's attempt is still the current one.
            if (string.IsNullOrEmpty(PlayfabID) && attemptToken == activeLoginAttemptToken)
            {
                LogInfo("PlayFab login attempt % has timed out after % seconds", attemptToken, delta);
                Singletons.Get<BIManager>().RecordLoginEvent(LoginEventType.Timeout, loginAttemptCount);
                authenticationInProgress = false;
                // With the default limit of 3, timeouts on attempts 1 and 2 retry silently. A
                // timeout on attempt 3 shows the restart popup.
                if (loginAttemptCount < maxAutoLoginRetryAttempts)
                {
                    // authenticationInProgress was cleared just above so this retry is not
                    // rejected by the reentry guard.
                    LoginToPlayfab(DeviceID);
                }
                else {
                    activeLoginAttemptToken = null;
                    Singletons.Depend<PopupManager>(delegate (PopupManager manager)
                    {
                        manager.QueuePopup(this._InformationModalId, delegate (GameObject popup)
                        {
                            InformationModalConfigurer component = popup.GetComponent<InformationModalConfigurer>();
                            component.Configure(InformationModalConfigurer.InformationModalType.LOGIN_FAILURE_RESTART, new UnityAction[]
                            {
                new UnityAction(this.OnRestartGameRequest)
                            });
                        });
                    });
                }
            }
        }

        /// <summary>
        /// Unlike a timeout, an error from PlayFab never retries automatically. The player chooses
        /// to retry through the popup.
        /// </summary>
        private void OnPlayFabLoginFailed(PlayFabError error)
        {
            if (!string.IsNullOrEmpty(PlayfabID))
                return;

            string checkToken = error.CustomData != null ? (string)error.CustomData : null;
            // Errors from stale attempts are logged with their details but otherwise ignored.
            if (!string.Equals(checkToken, activeLoginAttemptToken))
            {
                checkToken = (string)error.CustomData;
                LogError("Playfab login FAIL callback received but it is for the wrong login attempt token: % vs % ", checkToken, activeLoginAttemptToken);
                LogError("PlayFab Login Failure (%):\n%", checkToken, JsonUtility.ToJson(error));
                return;
            }

            float delta = Time.time - activeLoginStartTime;
            Singletons.Get<BIManager>().RecordLoginEvent(LoginEventType.Error, loginAttemptCount);
            Singletons.Get<BIManager>().RecordLoadingTime("PlayFabLogin", delta);
            Singletons.Get<BIManager>().RecordGameInitStepEnd("PlayFabLogin");
            LogError("PlayFab Login Failure (%):\n%", checkToken, JsonUtility.ToJson(error));
            // Ends the Activator request made when login began.
            Activator.EndRequest(this, disableWhileProcessing);
            authenticationInProgress = false;
            ContentId errorContent = null;
            if (localizedErrors != null)
            {
                // The first entry whose PlayFab error code matches supplies the message. If none
                // matches, errorContent stays null and the popup keeps its default text.
                foreach (var localizedError in localizedErrors)
                {
                    if (localizedError.Error == error.Error)
                    {
                        errorContent = localizedError.ContentId;
                        break;
                    }
                }
            }
            // The popup is queued once a PopupManager is available. Its button calls
            // OnRetryLoginRequest.
            Singletons.Depend<PopupManager>(delegate (PopupManager manager)
            {
                manager.QueuePopup(this._InformationModalId, delegate (GameObject popup)
                {
                    InformationModalConfigurer component = popup.GetComponent<InformationModalConfigurer>();
                    component.Configure(InformationModalConfigurer.InformationModalType.LOGIN_ERROR_RETRY, new UnityAction[]
                    {
                new UnityAction(OnRetryLoginRequest)
                    });
                    if (errorContent != null)
                    {
                        component.OverrideMessage(errorContent);
                    }
                });
            });
        }

        void OnRestartGameRequest()
        {
            LogWarning("Player requested to restart the game to clear login error");
            Singletons.Get<GameRestartManager>().InitiateGameRestart(GameRestartManager.RestartCause.GameError);
        }

        /// <summary>
        /// Retries with the same device ID. This increments loginAttemptCount and starts a new
        /// timeout watcher.
        /// </summary>
        void OnRetryLoginRequest() { LoginToPlayfab(DeviceID); }

        private DevLoginDefinition LoadAutoLoginDefinition()
        {
            // The file is looked up in the folder above Application.dataPath. If the file is
            // absent, the method returns null and the caller keeps the hardware device ID.
            string filePath = Directory.GetParent(Application.dataPath) + "/" + autofillFile;
            DevLoginDefinition result = null;
            if (File.Exists(filePath))
            {
                string dataAsJson = File.ReadAllText(filePath);
                result = JsonUtility.FromJson<DevLoginDefinition>(dataAsJson);
            }
            return result;
        }
    }
}

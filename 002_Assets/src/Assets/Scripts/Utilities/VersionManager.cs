/*
 * Holds loading back until each login's version check has passed. Start subscribes to PlayerLogin,
 * and each OnLogin calls LoadVersions, which starts the blocker's timer and fetches the title
 * data. Missing data goes on with the live CloudScript, and a failed request shows a modal that
 * retries. Parsed data goes to CheckVersion, which records the revision before it calls Ready or
 * shows an upgrade modal.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Loading;
using Assets.Scripts.Metagame.Authentication;
using Assets.Scripts.UI.Popup;
using RalneVia;
using RalneVia.SingletonSystem;
using PlayFab;
using PlayFab.ClientModels;
using PlayFab.Json;
using UnityEngine;
using UnityEngine.Events;

namespace Assets.Scripts.Utilities
{
    /// <summary>
    /// After login, checks this client's version against the title data "ClientVersions"
    /// ({ "Minimum": "1.0", "Latest": "1.2", "CloudScriptRevisions": { "1.0": 12 } }) and picks the CloudScript
    /// revision the client was built for (Live when it is not listed). OnReady fires once the client may go on.
    /// </summary>
    public class VersionManager : LoadingBlocker, Singleton
    {
        private const string VERSIONS_KEY = "ClientVersions";

        /// <summary>
        /// The popup queued for every modal shown here, configured through its
        /// InformationModalConfigurer.
        /// </summary>
        [SerializeField] private PopupID informationModalId;
        [SerializeField] private string storeUrl;

        /// <summary>The CloudScript revision to run, or null for the live revision.</summary>
        public int? CloudScriptRevision { get; private set; }

        protected override void Awake()
        {
            base.Awake();
            Singletons.Register<VersionManager>(this);
            DontDestroyOnLoad(gameObject);
        }

        private void Start()
        {
            // The handler stays subscribed, so every login, not only the first, runs the check
            // again.
            Singletons.Depend<PlayerLogin>(login => login.OnLogin.Event += result => LoadVersions());
        }

        private void OnDestroy()
        {
            Singletons.Remove<VersionManager>();
        }

        private void LoadVersions()
        {
            StartTimer();
            PlayFabClientAPI.GetTitleData(new GetTitleDataRequest { Keys = new List<string> { VERSIONS_KEY } },
                result =>
                {
                    string json;
                    // No data, no key or an empty value all count as no version rules.
                    if (result.Data == null || !result.Data.TryGetValue(VERSIONS_KEY, out json) || string.IsNullOrEmpty(json))
                    {
                        LogInfo("No client versions in title data, using the live CloudScript");
                        Ready();
                        return;
                    }
                    CheckVersion(JsonWrapper.DeserializeObject<ClientVersions>(json));
                },
                error =>
                {
                    LogError("Could not load the client versions: %", error.GenerateErrorReport());
                    // The modal's one action retries the whole load, timer included.
                    ShowModal(InformationModalConfigurer.InformationModalType.VERSION_DATA_LOAD_FAILURE, LoadVersions);
                });
        }

        private void CheckVersion(ClientVersions versions)
        {
            string version = Application.version;
            int revision;
            // Keys match Application.version as exact strings, so "1.0.0" does not find a "1.0"
            // entry and the revision stays as it was.
            if (versions.CloudScriptRevisions != null && versions.CloudScriptRevisions.TryGetValue(version, out revision))
                CloudScriptRevision = revision;
            LogInfo("Client version %, CloudScript revision %", version, CloudScriptRevision.HasValue ? CloudScriptRevision.ToString() : "live");

            // Below Minimum the only action opens the store and Ready is never called, so loading
            // stays blocked. Below Latest the modal also gets Ready, so the player may go on.
            // Otherwise Ready is called at once.
            if (IsOlder(version, versions.Minimum))
            {
                LogWarning("Client version % is below the minimum %", version, versions.Minimum);
                ShowModal(InformationModalConfigurer.InformationModalType.FORCE_CLIENT_UPGRADE, OpenStore);
            }
            else if (IsOlder(version, versions.Latest))
                ShowModal(InformationModalConfigurer.InformationModalType.CLIENT_UPGRADE_AVAILABLE, OpenStore, Ready);
            else
                Ready();
        }

        /// <summary>
        /// False when other is empty or either string fails Version.TryParse, which needs at least
        /// major.minor. Parts compare as numbers: "1.2" is older than "1.10", and "1.0" is older
        /// than "1.0.0", since a missing build counts as -1.
        /// </summary>
        private static bool IsOlder(string version, string other)
        {
            Version a, b;
            return !string.IsNullOrEmpty(other) && Version.TryParse(version, out a) && Version.TryParse(other, out b) && a < b;
        }

        private void OpenStore()
        {
            Application.OpenURL(storeUrl);
        }

        /// <summary>
        /// Waits for the PopupManager and queues the information popup. Once the popup is built, it
        /// is configured with the type and with the actions turned into UnityActions, in the same
        /// order.
        /// </summary>
        private void ShowModal(InformationModalConfigurer.InformationModalType type, params Action[] actions)
        {
            Singletons.Depend<PopupManager>(manager => manager.QueuePopup(informationModalId, popup =>
                popup.GetComponent<InformationModalConfigurer>().Configure(type, Array.ConvertAll(actions, a => new UnityAction(a)))));
        }

        /// <summary>
        /// Shape of the ClientVersions JSON; fields absent from it stay null.
        /// </summary>
        private class ClientVersions
        {
            public string Minimum;
            public string Latest;
            public Dictionary<string, int> CloudScriptRevisions;
        }
    }
}

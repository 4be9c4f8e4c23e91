/*
 * Wraps PlayFab's ExecuteCloudScript so that each call waits on the VersionManager's OnReady. It
 * then stamps the chosen revision onto the request before sending it. Both overloads share
 * WhenReady and differ only in how PlayFab hands back FunctionResult.
 */
using System;
using RalneVia;
using RalneVia.SingletonSystem;
using PlayFab;
using PlayFab.ClientModels;

namespace Assets.Scripts.Utilities
{
    /// <summary>
    /// Runs CloudScript functions on the revision the VersionManager chose for this client.
    /// Calls made before the VersionManager is ready wait for it.
    /// </summary>
    public class VersionedCloudScript : DJBehaviour, Singleton
    {
        protected override void Awake()
        {
            base.Awake();
            Singletons.Register<VersionedCloudScript>(this);
            DontDestroyOnLoad(gameObject);
        }

        private void OnDestroy()
        {
            Singletons.Remove<VersionedCloudScript>();
        }

        /// <summary>FunctionResult arrives as plain JSON values.</summary>
        public void ExecuteCloudScript(ExecuteCloudScriptRequest request, Action<ExecuteCloudScriptResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            WhenReady(request, () => PlayFabClientAPI.ExecuteCloudScript(request, resultCallback, errorCallback));
        }

        /// <summary>FunctionResult arrives deserialized as T.</summary>
        public void ExecuteCloudScript<T>(ExecuteCloudScriptRequest request, Action<ExecuteCloudScriptResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            WhenReady(request, () => PlayFabClientAPI.ExecuteCloudScript<T>(request, resultCallback, errorCallback));
        }

        /// <summary>
        /// The caller's request object itself is changed, so a caller that reuses it gets the
        /// revision fields set here.
        /// </summary>
        private void WhenReady(ExecuteCloudScriptRequest request, Action execute)
        {
            Singletons.Depend<VersionManager>(manager => manager.OnReady.Event += () =>
            {
                int? revision = manager.CloudScriptRevision;
                // A chosen revision, say 12, gives Specific with SpecificRevision 12. None gives
                // Live, with SpecificRevision null.
                request.RevisionSelection = revision.HasValue ? CloudScriptRevisionOption.Specific : CloudScriptRevisionOption.Live;
                request.SpecificRevision = revision;
                LogDebug("CloudScript % (revision %)", request.FunctionName, revision.HasValue ? revision.ToString() : "live");
                execute();
            });
        }
    }
}

/*
 * Acts as a singleton loading blocker that makes game assets available. In the editor it calls
 * Ready at once and loads entity prefabs from Resources only when they are asked for. In player
 * builds it downloads a per-platform manifest bundle, then every bundle listed in it, then
 * preloads the entity assets found in the shared bundle. Downloaded bundles are kept in allBundles
 * by short name, and later requests go through caches keyed by name. StartAwake must register the
 * singleton and wait for the bundle cache before any download starts. Every bundle that fails is
 * recorded and reported in a popup whose button restarts the game.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using RalneVia.DJLogging;
using RalneVia.SingletonSystem;
using RalneVia.Utils;
using Assets.Scripts.Battles;
using Assets.Scripts.Battles.Entities;
using Assets.Scripts.Battles.Entities.Data;
using Assets.Scripts.Developer;
using Assets.Scripts.Loading;
using Assets.Scripts.SpriteAtlasses;
using Assets.Scripts.UI.Popup;
using Assets.Scripts.Utilities;
using Assets.Scripts.Utilities.Extensions;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.Serialization;
using UnityEngine.U2D;
using HeliumMetagame;
using Object = UnityEngine.Object;
using Assets.External.Localization.Scripts.Localization.Data;

namespace Assets.Scripts.AssetBundles
{
    public class AssetManager : LoadingBlocker, Singleton
    {
        /// <summary>
        /// Pairs a bundle's full manifest name with the short name and version parsed from it.
        /// Bundle stays null until its download callback sets it, and StreamingAssetsPath is empty
        /// for downloaded bundles.
        /// </summary>
        private class AssetBundleDefinition
        {
            public string StreamingAssetsPath;
            public string FullName;
            public string ShortName;
            public Hash128 Version;

            public AssetBundle Bundle;

            public AssetBundleDefinition(string streamingAssetsPath, string fullName, string shortName, Hash128 version, AssetBundle bundle)
            {
                StreamingAssetsPath = streamingAssetsPath;
                FullName = fullName;
                ShortName = shortName;
                Version = version;
                Bundle = bundle;
            }
        }

        [SerializeField]                    private string realAssetBundleServerPath;
        [SerializeField]                    private string debugAssetBundleServerPath = "http://localhost/AssetBundles/";
        [SerializeField]
        [FormerlySerializedAs("useLocalBundles")]
                                            private DeveloperOption useLocalBundleServer;
        /// <summary>
        /// Seconds a request may go without any change in download progress before that attempt
        /// counts as failed.
        /// </summary>
        [SerializeField]                    private float noDownloadProgressTimeout = 5f;

        /// <summary>
        /// Keyed by short name, which is the part of the manifest name before the first underscore,
        /// such as "shared".
        /// </summary>
        private Dictionary<string, AssetBundleDefinition> allBundles = new Dictionary<string, AssetBundleDefinition>();
        private Dictionary<string, GameObject> entityIdToPrefabMap = new Dictionary<string, GameObject>();
        /// <summary>
        /// Entity ids whose prefab is being fetched right now. A second request for the same id
        /// waits until the first one releases its lock.
        /// </summary>
        private HashSet<string> idLocks = new HashSet<string>();

        /// <summary>
        /// Holds the short names of bundles that failed every download try. A failed manifest
        /// download is reported straight away and is not added here.
        /// </summary>
        private readonly List<string> failedAssets = new List<string>();
        public List<string> FailedAssets { get { return failedAssets; } }

        private AssetBundleDefinition commonBundleDefn;
        private AssetBundleDefinition sharedBundleDefn;

        /// <summary>
        /// Loaded assets are cached per bundle name and then per asset name.
        /// </summary>
        private Dictionary<string, Dictionary<string, Object>> cachedBundleAssets = new Dictionary<string, Dictionary<string, Object>>();
        private Dictionary<string, Sprite> spriteMap = new Dictionary<string, Sprite>();

        private AtlasManager atlasManager;

        /// <summary>
        /// Falls back to the registered AtlasManager when the field was not set during startup.
        /// </summary>
        public Sprite GetSpriteFromAtlas(string atlasName, string spriteName)
        {
            if (atlasManager == null)
            {
                LogWarning("atlasManager was null when a sprite (%, %) was requested.", atlasName, spriteName);
                atlasManager = Singletons.Get<AtlasManager>();
            }
            Sprite sprite;
            // The cache key is the sprite name alone. If two atlases have a sprite with the same
            // name, the second request gets whichever sprite was cached first. A null result from
            // GetSprite is cached as well.
            if (!spriteMap.TryGetValue(spriteName, out sprite))
            {
                SpriteAtlas atlas = atlasManager.GetAtlas(atlasName);
                if (!atlas)
                {
                    LogError("Couldn't find sprite (%, %).", atlasName, spriteName);
                    return null;
                }

                sprite = atlas.GetSprite(spriteName);
                spriteMap[spriteName] = sprite;
            }
            return sprite;
        }

        /// <summary>
        /// Loads an asset once and serves it from the cache afterwards. The cache key does not
        /// include T, so requesting the same name with a different type returns the first object
        /// loaded, and the cast can then throw.
        /// </summary>
        public T GetBundleAsset<T>(string bundleName, string assetName) where T : Object
        {
            Dictionary<string, Object> assets;
            Object asset;
            if (!cachedBundleAssets.TryGetValue(bundleName, out assets))
            {
                assets = new Dictionary<string, Object>();
                cachedBundleAssets[bundleName] = assets;
            }
            if (!assets.TryGetValue(assetName, out asset))
            {
                AssetBundle bundle = allBundles.VGet(bundleName).Bundle;
                asset = bundle.LoadAsset<T>(assetName);
                assets[assetName] = asset;
            }
            return (T)asset;
        }

        public bool DoneLoading { get; private set; }
        public bool SuccessfullyDoneLoading { get; private set; }

        private void ABLog(string fmt, params object[] replaces)
        {
            Debug.Log("[AssetBundles] " + LogFormatter.Format(fmt, replaces));
        }

        /// <summary>
        /// Stopping all coroutines ends any pending prefab fetches without calling their callbacks.
        /// That is why the locks are cleared here. The sprite cache and the downloaded bundles are
        /// left as they are.
        /// </summary>
        public void CleanUp()
        {
            StopAllCoroutines();
            idLocks.Clear();
            entityIdToPrefabMap.Clear();
            Singletons.Get<EntityDB>().ClearAllEntityPrefabs();
            cachedBundleAssets.Clear();
            GC.Collect();
        }

        public void GetEntityPrefab(EntityId entityId, Action<GameObject> callback)
        {
            StartCoroutine(StartGetEntityPrefab(entityId.name, callback));
        }

        /// <summary>
        /// Makes up to 5 attempts. Each attempt first waits for the id's lock, then takes the lock,
        /// and then either finds the prefab in the map or loads it. Every failure path releases the
        /// lock before the next attempt.
        /// </summary>
        private IEnumerator StartGetEntityPrefab(string entityId, Action<GameObject> callback)
        {
            GameObject prefab = null;

            for (int i = 0; i < 5; i++)
            {
                if (idLocks.Contains(entityId))
                {
                    ABLog("StartGetEntityPrefab(): Waiting for '%' lock to be free.", entityId);
                    // This does not give up after the deadline. It only logs every 5 seconds while
                    // it keeps waiting.
                    var timeout = Time.time + 5f;
                    while (idLocks.Contains(entityId))
                    {
                        if (Time.time > timeout)
                        {
                            timeout = Time.time + 5f;
                            LogInfo("Still waiting for % lock", entityId);
                        }
                        yield return null;
                    }
                }

                idLocks.Add(entityId);

                if (entityIdToPrefabMap.TryGetValue(entityId, out prefab))
                {
                    ABLog("StartGetEntityPrefab(): Grabbing '%' from map.", entityId);
                    // The loop exits while still holding the lock, and the lock is released after
                    // the loop.
                    break;
                }

                if (Application.isEditor)
                {
                    ABLog("StartGetEntityPrefab(): Loading '%' from resources in editor.", entityId);
                    Entity entity = Singletons.Get<EntityDB>().All.VGet(entityId);
                    // The editor loads the prefab from the Resources path stored in the entity's
                    // definition, not from a bundle.
                    GameObject newPrefab = Resources.Load<GameObject>(entity.Definition.Asset.Link);
                    if (newPrefab == null)
                    {
                        Debug.LogError("Prefab was null for " + entityId + "! The path to the prefab could be incorrect: " +
                               entity.Definition.Asset.Link);
                        idLocks.Remove(entityId);
                        continue;
                    }
                    ABLog("StartGetEntityPrefab(): Done loading '%' from resources in editor.", entityId);
                    prefab = newPrefab;
                }
                else if (IsStreamingAssetsPlatform())
                {
                    var asRequest = sharedBundleDefn.Bundle.LoadAssetAsync<GameObject>(entityId);
                    var timeout = Time.time + 5f;
                    while (!asRequest.isDone)
                    {
                        if (Time.time > timeout)
                        {
                            timeout = Time.time + 5f;
                            LogInfo("Still waiting for LoadAssetAsync() for %", entityId);
                        }
                        yield return null;
                    }

                    var newPrefab =  ((GameObject)asRequest.asset);
                    if (newPrefab == null)
                    {
                        LogError("Prefab was null for '%'!", entityId);
                        idLocks.Remove(entityId);
                        continue;
                    }
                    ABLog("StartGetEntityPrefab(): Done loading '%' from streaming assets. Saving to map and unloading bundle.", entityId);
                    prefab = newPrefab;
                }
                else
                {
                    // Player builds read from the shared bundle that ClientDownloadAssetBundles
                    // set up. This branch has no logged wait.
                    var bundle = sharedBundleDefn.Bundle;
                    var asRequest = bundle.LoadAssetAsync(entityId);
                    while(!asRequest.isDone)
                        yield return null;

                    var newPrefab = ((GameObject)asRequest.asset);
                    if (newPrefab != null)
                    {
                        prefab = newPrefab;
                        ABLog("StartGetEntityPrefab(): Done loading '%' from CDN. Saving to map and unloading bundle.", entityId);
                    }
                    else
                    {
                        LogError("Prefab came back null for %", entityId);
                        idLocks.Remove(entityId);
                    }
                }

                if (prefab != null)
                {
                    break;
                }
            }

            // When all 5 attempts fail, null is stored in the map. Later calls then find that null
            // entry and hand it to their callbacks without trying again.
            idLocks.Remove(entityId);
            entityIdToPrefabMap[entityId] = prefab;
            
            if (callback != null)
            {
                callback(prefab);
            }
        }

        /// <summary>
        /// Only WindowsEditor is remapped, to WindowsPlayer, so that the editor uses the Windows
        /// player's bundle folder. Every other platform is returned unchanged.
        /// </summary>
        public static RuntimePlatform GetNonEditorPlatform(RuntimePlatform platform)
        {
            var platformToUse = platform;

            if (platformToUse == RuntimePlatform.WindowsEditor)
            {
                platformToUse = RuntimePlatform.WindowsPlayer;
            }

            return platformToUse;
        }

        /// <summary>
        /// Example of a production link: the server path, then the lowercased PlayFab title id,
        /// "/", the platform name such as "WindowsPlayer", "/", and finally the asset name. The
        /// debug link leaves out the title id.
        /// </summary>
        private string GetBundleLink(string assetName)
        {
            var platform = GetNonEditorPlatform(Application.platform);
            if (useLocalBundleServer.Value)
            {
                return debugAssetBundleServerPath + platform + "/" + assetName;
            }

            return realAssetBundleServerPath + global::PlayFab.PlayFabSettings.TitleId.ToLower() + "/" + platform + "/" + assetName;
        }

        /// <summary>
        /// Makes up to 5 tries and passes the hash, so the cached copy with that version can be
        /// used. Each try is aborted and disposed before the next one. The callback runs even when
        /// every try fails, in which case it receives null after the short name has been added to
        /// failedAssets.
        /// </summary>
        private IEnumerator DownloadAssetBundle(string bundleName, string shortName, Hash128 hash, Action<AssetBundle> callback)
        {
            int tries = 0;
            AssetBundle bundle = null;
            while (bundle == null && tries < 5)
            {
                tries++;
                yield return null;
                string url = GetBundleLink(bundleName);
                UnityWebRequest www = UnityWebRequest.GetAssetBundle(url, hash, 0);
                www.Send();

                bool failed = false;
                float timeWithoutProgress = 0f;
                float lastProgress = www.downloadProgress;
                while (!www.isDone)
                {
                    // Stall detection: if progress stays at 0.4 across frames whose times add up
                    // to more than noDownloadProgressTimeout (5 s by default), the try fails. Any
                    // change in progress resets the counter.
                    if (Mathf.Approximately(lastProgress, www.downloadProgress))
                    {
                        timeWithoutProgress += Time.deltaTime;
                    }
                    else
                    {
                        timeWithoutProgress = 0f;
                        lastProgress = www.downloadProgress;
                    }
                
                    if (timeWithoutProgress > noDownloadProgressTimeout)
                    {
                        failed = true;
                        break;
                    }

                    yield return null;
                }

                if (failed)
                {
                    LogError("Error downloading asset bundle '%' at '%': Timed out.", bundleName, url);
                }
                else if (!string.IsNullOrEmpty(www.error))
                {
                    LogError("Error downloading asset bundle '%' at '%': %", bundleName, url, www.error);
                }
                else
                {
                    ABLog("DownloadAssetBundle(): Downloaded asset bundle '%' at %.", bundleName, url);
                    bundle = DownloadHandlerAssetBundle.GetContent(www);
                    if (bundle == null)
                    {
                        LogError("DownloadHandlerAssetBundle.GetContent(www) returned null for asset bundle '%' at '%'.", bundleName, url);
                    }
                }
                www.Abort();
                www.Dispose();
            }
            if (bundle == null)
            {
                failedAssets.Add(shortName);
            }
            if (callback != null)
            {
                callback(bundle);
            }
        }

        /// <summary>
        /// Loads one asset from the given bundle asynchronously and logs whether the result was
        /// null.
        /// </summary>
        private IEnumerator LoadEntityFromBundle(AssetBundle bundle, string assetName)
        {
            var asRequest = bundle.LoadAssetAsync(assetName);
            while(!asRequest.isDone)
                yield return null;

            var newPrefab = ((GameObject)asRequest.asset);
            if (newPrefab == null)
            {
                LogError("Entity prefab '%' came back null when attempting to load from asset bundle.", assetName);
            }
            else
            {
                ABLog("Successfully loaded prefab '%' from bundle.", assetName);
            }
        }

        private IEnumerator ClientDownloadAssetBundles()
        {
            var startTime = Time.time;
            var bi = Singletons.TryGet<BIManager>();
            if(bi != null)
                bi.RecordGameInitStepStart("AssetBundleDownload");

            if (useLocalBundleServer.Value)
            {
                ABLog("Using DEBUG asset bundles at '%'", debugAssetBundleServerPath);
            }
            else
            {
                ABLog("Using PRODUCTION asset bundles at '%'", realAssetBundleServerPath);
            }

            var platform = GetNonEditorPlatform(Application.platform).ToString();
            // The manifest bundle is named after the platform. The time query string makes each
            // request URL different, which keeps an old manifest from being served.
            var url = GetBundleLink(platform) + "?t=" + HeliumMetagame.Util.TimeUtil.GetTime();
            ABLog("Downloading main asset bundle manifest '%' at %.", platform, url);

            UnityWebRequest mainWWW;
            // There is no bound in the loop header. The check after each failure gives up once a
            // failed attempt has an index above 5, which means 7 attempts (indices 0 to 6) before
            // the error popup.
            for (int attempt = 0; ; attempt++)
            {
                mainWWW = UnityWebRequest.GetAssetBundle(url, 0);
                mainWWW.Send();

                var failed = false;
                float timeWithoutProgress = 0f;
                var lastProgress = mainWWW.downloadProgress;
                while (!mainWWW.isDone)
                {
                    if (Mathf.Approximately(lastProgress, mainWWW.downloadProgress))
                    {
                        timeWithoutProgress += Time.deltaTime;
                    }
                    else
                    {
                        timeWithoutProgress = 0f;
                        lastProgress = mainWWW.downloadProgress;
                    }

                    if (timeWithoutProgress > noDownloadProgressTimeout)
                    {
                        failed = true;
                        break;
                    }

                    yield return null;
                }

                if (failed)
                {
                    LogError("Error downloading main asset bundle at '%': Timed out.", url);
                }
                else if (!string.IsNullOrEmpty(mainWWW.error))
                {
                    LogError("Error downloading main asset bundle at '%': %", url, mainWWW.error);
                }
                else
                {
                    ABLog("Received main asset bundle manifest.");
                    break;
                }

                mainWWW.Abort();
                mainWWW.Dispose();
                if (attempt > 5)
                {
                    AssetBundleError(platform + " manifest");
                    yield break;
                }
            }

            // Reaching this point means the last attempt succeeded, because every failed attempt
            // either loops again or exits.
            AssetBundle mainBundle = DownloadHandlerAssetBundle.GetContent(mainWWW);

            mainWWW.Abort();
            mainWWW.Dispose();

            var manifest = mainBundle.LoadAsset<AssetBundleManifest>("assetbundlemanifest");
            var allAssetBundles = manifest.GetAllAssetBundles();
            var coroutines = new List<Coroutine>();
            var cachedVersions = new List<Hash128>();

            foreach (var bundleNameAndVersion in allAssetBundles)
            {
                // Example: "shared_abc123" gives short name "shared" and version "abc123". Only
                // the first two underscore parts are used.
                var nameSplit = bundleNameAndVersion.Split('_');
                string shortName = nameSplit[0];
                Hash128 bundleVersion = Hash128.Parse(nameSplit[1]);
                var defn = new AssetBundleDefinition(string.Empty, bundleNameAndVersion, shortName, bundleVersion, null);
                allBundles[shortName] = defn;

                // Removes every cached copy of this bundle except the version in the manifest, so
                // old versions do not pile up in the cache.
                cachedVersions.Clear();
                Caching.GetCachedVersions(defn.FullName, cachedVersions);
                foreach (var cachedVersion in cachedVersions)
                {
                    if (cachedVersion != defn.Version)
                    {
                        var success = Caching.ClearCachedVersion(defn.FullName, cachedVersion);
                        Assert(success, "Couldn't clear cached version of %. Cached version: %, latest version: %", shortName, cachedVersion.ToString(), defn.Version.ToString());
                    }
                }

                // All bundle downloads run at the same time. Each callback writes the result into
                // its own definition.
                coroutines.Add(StartCoroutine(DownloadAssetBundle(bundleNameAndVersion, shortName, bundleVersion, (bundle) => defn.Bundle = bundle)));
            }

            // Yielding on each coroutine in turn waits until all of them have finished.
            foreach(Coroutine coroutine in coroutines)
            {
                yield return coroutine;
            }

            commonBundleDefn = allBundles.VGet("common");
            sharedBundleDefn = allBundles.VGet("shared");

            Assert(commonBundleDefn.Bundle != null || failedAssets.Contains("common"), "common bundle was null");
            Assert(sharedBundleDefn.Bundle != null || failedAssets.Contains("shared"), "shared bundle was null");

            coroutines.Clear();

            // A shared bundle that failed gives an empty list, so no entity loads start.
            foreach (string assetName in sharedBundleDefn.Bundle != null ? sharedBundleDefn.Bundle.GetAllAssetNames() : new string[0])
            {
                // Only assets whose names are known entity ids are loaded here. Other assets in
                // the bundle are skipped.
                bool isEntityId = EntityDB.IDs.ContainsKey(assetName);
                if (isEntityId)
                {
                    var coroutine = StartCoroutine(LoadEntityFromBundle(sharedBundleDefn.Bundle, assetName));
                    coroutines.Add(coroutine);
                }
            }

            foreach (Coroutine coroutine in coroutines)
            {
                yield return coroutine;
            }

            // DoneLoading is set even when some bundles failed. Only a run with no failures sets
            // SuccessfullyDoneLoading and calls Ready.
            this.DoneLoading = true;

            if (failedAssets.Count == 0)
            {
                SuccessfullyDoneLoading = true;
                ABLog("READY!!!");
                Ready();
                
                if(bi != null)
                {
                    bi.RecordLoadingTime("AssetBundleDownload", Time.time - startTime);
                    bi.RecordGameInitStepEnd("AssetBundleDownload");
                }
            }
            else
            {
                AssetBundleError(ArrayExtensions.StringSeparate(failedAssets, ", "));
            }
            ABLog("Unloading AB Manifest and associated bundle");
            // Passing true also unloads the objects loaded from the manifest bundle. The manifest
            // is not read again after this point.
            mainBundle.Unload(true);
        }
        
        /// <summary>
        /// Shows the failure popup again if any bundle downloads failed.
        /// </summary>
        public void CheckForErrors()
        {
            if (failedAssets.Count > 0)
            {
                AssetBundleError(ArrayExtensions.StringSeparate(failedAssets, ", "));
            }
        }

        /// <summary>
        /// Because this returns false, player builds take the download path and skip the branches
        /// that use streaming assets.
        /// </summary>
        private bool IsStreamingAssetsPlatform()
        {
            return false;
        }
        
        /// <summary>
        /// Queues an information modal that names the failed assets. Its single action starts a
        /// game restart.
        /// </summary>
        private void AssetBundleError(string failedAsset)
        {
            var pm = Singletons.Get<PopupManager>();
            pm.QueuePopup(pm.InformationModalId, (popup) =>
            {
                popup
                    .GetComponent<InformationModalConfigurer>()
                    .Configure(InformationModalConfigurer.InformationModalType.CANT_DOWNLOAD_ASSET_BUNDLE,
                        new UnityAction[]
                        {
                            () =>
                            {
                                Singletons.Get<GameRestartManager>().InitiateGameRestart(GameRestartManager.RestartCause.GameError);
                            }
                        }, null)
                    .LocalizeMessage(Assets.External.Localization.Scripts.Localization.Data.PlaceholderId.Dynamic, () => failedAsset);
            });
        }

        /// <summary>
        /// Does not call base.Awake directly. Only the surviving instance calls it, inside
        /// StartAwake.
        /// </summary>
        protected override void Awake()
        {
            StartCoroutine(StartAwake());
        }

        private IEnumerator StartAwake()
        {
            // When an AssetManager is already registered, that existing instance is cleaned up and
            // kept, and this new object is destroyed.
            var singleton = Singletons.TryGet<AssetManager>();
            if (singleton)
            {
                singleton.CleanUp();
                Destroy(this.gameObject);
                yield break;
            }
            base.Awake();

            // wait for caching to be ready before any AB operations are done
            yield return null;
            // Bundle downloads and cache clearing depend on Caching, so they wait until it reports
            // ready.
            while(!Caching.ready)
            {
                yield return null;
            }

            Singletons.Register<AssetManager>(this);
            StartTimer();

            EntityDB.LoadEntityIds();

            atlasManager = Singletons.TryGet<AtlasManager>();
            
            if (Application.isEditor)
            {
                this.DoneLoading = true;
                this.SuccessfullyDoneLoading = true;
                Ready();
            }
            else if (IsStreamingAssetsPlatform())
            {
                this.DoneLoading = true;
                this.SuccessfullyDoneLoading = true;
                var paths = Directory.GetFiles(Application.streamingAssetsPath + "/");
                foreach(var path in paths)
                {
                    var fileName = Path.GetFileName(path);

                    if (fileName.EndsWith(".manifest"))
                    {
                        continue;
                    }
                    // Only files whose names start with "shared" are loaded. The version is parsed
                    // from the text after the first underscore, in the same way as downloaded
                    // bundle names.
                    if (fileName.StartsWith("shared"))
                    {
                        var nameSplit = fileName.Split('_');
                        var version = Hash128.Parse(nameSplit[1]);
                        var bundle = AssetBundle.LoadFromFile(path);
                        sharedBundleDefn = new AssetBundleDefinition(path, fileName, "shared", version, bundle);
                        allBundles["shared"] = sharedBundleDefn;
                    }
                }

                Assert(sharedBundleDefn != null, "Couldn't find shared bundle file in streaming assets.");
                var coroutines = new List<Coroutine>();

                // Preloads every known entity prefab through the same locked fetch, with no
                // callback. Ready is called only after all of them have finished.
                foreach (var entityIdToId in EntityDB.IDs)
                {
                    coroutines.Add(StartCoroutine(StartGetEntityPrefab(entityIdToId.Key, null)));
                }

                foreach (Coroutine coroutine in coroutines)
                {
                    yield return coroutine;
                }

                Ready();
            }
            else
            {
                // Runs as its own coroutine, so this coroutine ends while the download continues.
                StartCoroutine(ClientDownloadAssetBundles());
            }
        }

        private void OnDestroy()
        {
            // Skipped during app shutdown. Otherwise the registration is removed only when it
            // points at this instance, so a destroyed duplicate does not unregister the live one.
            if (!App.Closing)
            {
                var singleton = Singletons.TryGet<AssetManager>();
                if (singleton != null && singleton == this)
                {
                    Singletons.Remove<AssetManager>();
                }
            }
        }
    }
}

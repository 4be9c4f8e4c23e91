/*
 * Fetches the PlayFab item catalog for a configured version once VersionManager reports ready,
 * holding the result in Catalog and persisting across scene loads. As a LoadingBlocker it calls
 * Ready when the request finishes, whether the request succeeded or failed.
 */
using System.Collections.Generic;
using Assets.Scripts.Loading;
using Assets.Scripts.Utilities;
using RalneVia.SingletonSystem;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;

namespace Assets.Scripts.InAppPurchase
{
    public class CatalogRetriever : LoadingBlocker, Singleton
    {
        [SerializeField]
        private string catalogVersion;

        public List<CatalogItem> Catalog { get; private set; }

        protected override void Awake()
        {
            base.Awake();

            Singletons.Register<CatalogRetriever>(this);

            DontDestroyOnLoad(gameObject);

            var versionManager = Singletons.Get<VersionManager>();
            versionManager.OnReady.Event += CacheCatalog;
        }

        public void CacheCatalog()
        {
            StartTimer();
            LogInfo("Caching Catalog");

            // Reset to an empty list so that readers see no items rather than a stale catalog
            // until the request returns; on error it stays empty.
            Catalog = new List<CatalogItem>();
            var request = new GetCatalogItemsRequest
            {
                CatalogVersion = catalogVersion,
            };

            PlayFabClientAPI.GetCatalogItems(request,
                success =>
                {
                    Catalog = success.Catalog;
                    Ready();
                },
                error =>
                {
                    LogError("Error getting catalog % - %", catalogVersion, JsonUtility.ToJson(error));
                    Ready();
                });
        }
    }
}

/*
 * A serializable pair of bundle name and asset path. It resolves to an object through the
 * registered AssetManager's cached bundle lookup.
 */
using System;
using System.IO;
using UnityEngine;
using Object = UnityEngine.Object;
using RalneVia.DJLogging;
using RalneVia.SingletonSystem;
using RalneVia.Utils;

namespace Assets.Scripts.AssetBundles
{
    [Serializable]
    public struct AssetReference
    {
        [SerializeField] private string bundleName;
        [SerializeField] private string path;

        public T Get<T>() where T : Object
        {
            if (string.IsNullOrEmpty(bundleName) || string.IsNullOrEmpty(path))
            {
                Debug.LogWarning(LogFormatter.Format("bundleName or path was empty. bundleName: %, path: %", bundleName, path));
                return null;
            }
            // Only the file name is used as the asset name. For example, "Art/Icons/sword.png"
            // becomes "sword.png".
            var assetName = Path.GetFileName(path);

            var asset = Singletons.ExternalMainInstance.Get<AssetManager>().GetBundleAsset<T>(bundleName, assetName);
            if (asset == null)
            {
                Debug.LogWarning(LogFormatter.Format("Couldn't find a % in asset bundle % path %", typeof(T).Name, bundleName, assetName));
            }
            return asset;
        }
    }
}

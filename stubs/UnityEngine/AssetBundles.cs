// Stand-in for Unity asset bundles (AssetBundle, its requests, AssetBundleManifest, Caching, CachedAssetBundle, Hash128).
// Layout: a bundle is a folder, or a zip file, holding one file per asset. An asset is named by its path inside the bundle
// without extension (or by its file name alone), case ignored. What a file becomes:
//   asked for as AssetBundleManifest: its lines name the bundles ("bundleName" or "bundleName hash");
//   .png/.jpg: a blank Sprite of the image's size (a Texture2D when asked for one), standing in for the art;
//   .prefab: the prefab its JSON describes (see Prefabs.cs; an empty file is an empty GameObject named after it), held outside
//     the scene as a prefab is (Instantiate it);
//   .json asked for as a ScriptableObject type: that object, its fields read from the JSON;
//   anything else: a TextAsset.
// Caching keeps downloaded bundles under Application.temporaryCachePath/AssetBundleCache/<bundle name>/<hash>/.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
	public sealed class AssetBundle : Object
	{
		static readonly List<AssetBundle> loaded = new List<AssetBundle>();
		readonly Dictionary<string, byte[]> files = new Dictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);
		readonly Dictionary<string, Object> assets = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

		AssetBundle() { }

		/// <summary>Opens a bundle folder, or a zip file; null (with an error logged) when there is neither.</summary>
		internal static AssetBundle Open(string path)
		{
			var bundle = new AssetBundle { name = Path.GetFileName(path.TrimEnd('/', '\\')) };
			try
			{
				if (Directory.Exists(path))
				{
					foreach (string file in Directory.GetFiles(path, "*", SearchOption.AllDirectories).Where(f => !f.EndsWith(".meta")))
					{
						bundle.files[Path.GetRelativePath(path, file).Replace('\\', '/')] = File.ReadAllBytes(file);
					}
				}
				else
				{
					using (FileStream stream = File.OpenRead(path)) { bundle.ReadZip(stream); }
				}
			}
			catch (Exception e) when (e is IOException || e is InvalidDataException || e is UnauthorizedAccessException)
			{
				Debug.LogError("Failed to read data for the AssetBundle '" + path + "': " + e.Message);
				return null;
			}
			loaded.Add(bundle);
			return bundle;
		}

		void ReadZip(Stream stream)
		{
			using (var zip = new ZipArchive(stream, ZipArchiveMode.Read))
			{
				foreach (ZipArchiveEntry entry in zip.Entries.Where(e => e.Name.Length > 0))
				{
					using (var data = new MemoryStream()) { using (Stream s = entry.Open()) { s.CopyTo(data); } files[entry.FullName] = data.ToArray(); }
				}
			}
		}

		public static AssetBundle LoadFromFile(string path) { return Open(path); }
		/// <summary>
		/// The crc argument is ignored here; Unity compares a non-zero crc with the bundle's
		/// content and fails the load on a mismatch.
		/// </summary>
		public static AssetBundle LoadFromFile(string path, uint crc) { return Open(path); }
		public static AssetBundleCreateRequest LoadFromFileAsync(string path) { return Created(Open(path)); }
		public static AssetBundle LoadFromMemory(byte[] binary)
		{
			var bundle = new AssetBundle { name = "memory" };
			try { bundle.ReadZip(new MemoryStream(binary)); }
			catch (InvalidDataException e) { Debug.LogError("Failed to read data for the AssetBundle: " + e.Message); return null; }
			loaded.Add(bundle);
			return bundle;
		}
		public static AssetBundleCreateRequest LoadFromMemoryAsync(byte[] binary) { return Created(LoadFromMemory(binary)); }
		/// <summary>
		/// The request is completed before it is returned, so its bundle can be read at once,
		/// unlike Unity, where an async load finishes on a later frame.
		/// </summary>
		static AssetBundleCreateRequest Created(AssetBundle bundle) { var r = new AssetBundleCreateRequest { assetBundle = bundle }; r.Complete(); return r; }
		public static IEnumerable<AssetBundle> GetAllLoadedAssetBundles() { return loaded.ToArray(); }
		public static void UnloadAllAssetBundles(bool unloadAllObjects) { foreach (AssetBundle b in loaded.ToArray()) { b.Unload(unloadAllObjects); } }

		/// <summary>
		/// Always false in this stub, which never holds scenes; Unity gives true for a bundle built
		/// from scenes, and GetAllScenePaths then lists them.
		/// </summary>
		public bool isStreamedSceneAssetBundle { get { return false; } }
		/// <summary>
		/// Names come back as paths inside the bundle without extension, case kept, where Unity
		/// lists each asset's full project path in lower case with its extension.
		/// </summary>
		public string[] GetAllAssetNames() { return files.Keys.Select(StripExtension).ToArray(); }
		public string[] GetAllScenePaths() { return new string[0]; }
		public bool Contains(string name) { return FindFile(name) != null; }

		public Object LoadAsset(string name) { return LoadAsset(name, typeof(Object)); }
		public T LoadAsset<T>(string name) where T : Object { return (T)LoadAsset(name, typeof(T)); }
		public Object LoadAsset(string name, Type type)
		{
			string file = FindFile(name);
			if (file == null) { return null; }
			Object asset;
			if (assets.TryGetValue(file, out asset) && asset != null && type.IsInstanceOfType(asset)) { return asset; }
			asset = Create(file, type);
			if (asset != null && !assets.ContainsKey(file)) { assets[file] = asset; }
			return asset;
		}
		public AssetBundleRequest LoadAssetAsync(string name) { return LoadAssetAsync(name, typeof(Object)); }
		public AssetBundleRequest LoadAssetAsync<T>(string name) where T : Object { return LoadAssetAsync(name, typeof(T)); }
		public AssetBundleRequest LoadAssetAsync(string name, Type type) { return Request(new[] { LoadAsset(name, type) }); }
		public Object[] LoadAllAssets() { return LoadAllAssets(typeof(Object)); }
		public T[] LoadAllAssets<T>() where T : Object { return LoadAllAssets(typeof(T)).Cast<T>().ToArray(); }
		public Object[] LoadAllAssets(Type type) { return files.Keys.ToArray().Select(f => LoadAsset(f, type)).Where(a => a != null).ToArray(); }
		public AssetBundleRequest LoadAllAssetsAsync() { return Request(LoadAllAssets()); }
		public AssetBundleRequest LoadAllAssetsAsync<T>() where T : Object { return Request(LoadAllAssets(typeof(T))); }
		/// <summary>
		/// Every such request is already complete, so asset and allAssets can be read at once; in
		/// Unity they are set only when the load finishes.
		/// </summary>
		static AssetBundleRequest Request(Object[] found)
		{
			var request = new AssetBundleRequest { asset = found.FirstOrDefault(a => a != null), allAssets = found.Where(a => a != null).ToArray() };
			request.Complete();
			return request;
		}

		public void Unload(bool unloadAllLoadedObjects)
		{
			loaded.Remove(this);
			if (unloadAllLoadedObjects) { foreach (Object asset in assets.Values) { if (asset != null) { DestroyImmediate(asset); } } }
			assets.Clear();
			files.Clear();
		}

		static string StripExtension(string path) { string ext = Path.GetExtension(path); return ext.Length > 0 ? path.Substring(0, path.Length - ext.Length) : path; }
		string FindFile(string name)
		{
			if (string.IsNullOrEmpty(name)) { return null; }
			name = name.Replace('\\', '/');
			return files.Keys.FirstOrDefault(f => string.Equals(f, name, StringComparison.OrdinalIgnoreCase))
				?? files.Keys.FirstOrDefault(f => string.Equals(StripExtension(f), name, StringComparison.OrdinalIgnoreCase))
				?? files.Keys.FirstOrDefault(f => string.Equals(Path.GetFileNameWithoutExtension(f), Path.GetFileNameWithoutExtension(name), StringComparison.OrdinalIgnoreCase));
		}

		Object Create(string file, Type type)
		{
			byte[] data = files[file];
			string assetName = Path.GetFileNameWithoutExtension(file);
			string ext = Path.GetExtension(file).ToLowerInvariant();
			Object asset;
			if (typeof(AssetBundleManifest).IsAssignableFrom(type)) { asset = AssetBundleManifest.Read(Encoding.UTF8.GetString(data)); }
			else if (ext == ".png" || ext == ".jpg" || ext == ".jpeg")
			{
				bool png = data.Length >= 24 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G';
				int w = png ? (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19] : 100, h = png ? (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23] : 100;
				Sprite sprite = Sprite.Blank(assetName, w, h);
				asset = typeof(Texture).IsAssignableFrom(type) ? (Object)sprite.texture : sprite;
			}
			else if (ext == ".prefab") { asset = PrefabFile.Read(assetName, Encoding.UTF8.GetString(data)); }
			else if (ext == ".json" && typeof(ScriptableObject).IsAssignableFrom(type) && !type.IsAbstract)
			{
				ScriptableObject so = ScriptableObject.CreateInstance(type);
				JsonUtility.FromJsonOverwrite(Encoding.UTF8.GetString(data), so);
				asset = so;
			}
			else { asset = new TextAsset(data); }
			asset.name = assetName;
			return type.IsInstanceOfType(asset) ? asset : null;
		}
	}

	public class AssetBundleRequest : AsyncOperation
	{
		public Object asset { get; internal set; }
		public Object[] allAssets { get; internal set; }
	}

	public class AssetBundleCreateRequest : AsyncOperation
	{
		public AssetBundle assetBundle { get; internal set; }
	}

	public class AssetBundleManifest : Object
	{
		readonly Dictionary<string, Hash128> bundles = new Dictionary<string, Hash128>();
		internal static AssetBundleManifest Read(string text)
		{
			var manifest = new AssetBundleManifest();
			foreach (string[] parts in text.Split('\n').Select(l => l.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries)).Where(p => p.Length > 0))
			{
				manifest.bundles[parts[0]] = parts.Length > 1 ? Hash128.Parse(parts[1]) : new Hash128();
			}
			return manifest;
		}
		public string[] GetAllAssetBundles() { return bundles.Keys.ToArray(); }
		public string[] GetAllAssetBundlesWithVariant() { return new string[0]; }
		public Hash128 GetAssetBundleHash(string assetBundleName) { Hash128 h; bundles.TryGetValue(assetBundleName, out h); return h; }
		/// <summary>
		/// No dependencies are recorded in this stub, so both lookups give empty arrays, where
		/// Unity gives the bundles named in the manifest.
		/// </summary>
		public string[] GetAllDependencies(string assetBundleName) { return new string[0]; }
		public string[] GetDirectDependencies(string assetBundleName) { return new string[0]; }
	}

	/// <summary>128 bits written as 32 hex digits; Parse and ToString round-trip.</summary>
	[Serializable]
	public struct Hash128 : IEquatable<Hash128>, IComparable<Hash128>
	{
		public uint u32_0, u32_1, u32_2, u32_3;
		public Hash128(uint u32_0, uint u32_1, uint u32_2, uint u32_3) { this.u32_0 = u32_0; this.u32_1 = u32_1; this.u32_2 = u32_2; this.u32_3 = u32_3; }
		public bool isValid { get { return (u32_0 | u32_1 | u32_2 | u32_3) != 0; } }
		public static Hash128 Parse(string hashString)
		{
			string hex = new string((hashString ?? "").Where(Uri.IsHexDigit).Take(32).ToArray()).PadRight(32, '0');
			Func<int, uint> part = i => Convert.ToUInt32(hex.Substring(i * 8, 8), 16);
			return new Hash128(part(0), part(1), part(2), part(3));
		}
		public static Hash128 Compute(string data)
		{
			// Hashes with MD5, so the value differs from Unity's Hash128.Compute for the same
			// string.
			byte[] md5 = MD5.HashData(Encoding.UTF8.GetBytes(data ?? ""));
			return Parse(BitConverter.ToString(md5).Replace("-", ""));
		}
		public override string ToString() { return u32_0.ToString("x8") + u32_1.ToString("x8") + u32_2.ToString("x8") + u32_3.ToString("x8"); }
		public bool Equals(Hash128 o) { return u32_0 == o.u32_0 && u32_1 == o.u32_1 && u32_2 == o.u32_2 && u32_3 == o.u32_3; }
		public override bool Equals(object obj) { return obj is Hash128 h && Equals(h); }
		public override int GetHashCode() { return HashCode.Combine(u32_0, u32_1, u32_2, u32_3); }
		public int CompareTo(Hash128 o) { return string.CompareOrdinal(ToString(), o.ToString()); }
		public static bool operator ==(Hash128 a, Hash128 b) { return a.Equals(b); }
		public static bool operator !=(Hash128 a, Hash128 b) { return !a.Equals(b); }
	}

	public struct CachedAssetBundle
	{
		public string name { get; set; }
		public Hash128 hash { get; set; }
		public CachedAssetBundle(string name, Hash128 hash) { this.name = name; this.hash = hash; }
	}

	/// <summary>The cache is the folder of downloaded bundle versions; it is always ready.</summary>
	public static class Caching
	{
		static string Root { get { return Path.Combine(Application.temporaryCachePath, "AssetBundleCache"); } }
		internal static string Folder(string name, Hash128 hash) { return Path.Combine(Root, name, hash.ToString()); }
		public static bool ready { get { return true; } }
		public static bool compressionEnabled { get; set; } = true;
		public static bool ClearCache() { if (Directory.Exists(Root)) { Directory.Delete(Root, true); } return true; }
		public static bool ClearCachedVersion(string assetBundleName, Hash128 hash)
		{
			string dir = Folder(assetBundleName, hash);
			if (!Directory.Exists(dir)) { return false; }
			Directory.Delete(dir, true);
			return true;
		}
		public static bool ClearOtherCachedVersions(string assetBundleName, Hash128 hash)
		{
			var versions = new List<Hash128>();
			GetCachedVersions(assetBundleName, versions);
			foreach (Hash128 v in versions.Where(v => v != hash)) { ClearCachedVersion(assetBundleName, v); }
			return true;
		}
		public static bool ClearAllCachedVersions(string assetBundleName) { string dir = Path.Combine(Root, assetBundleName); if (Directory.Exists(dir)) { Directory.Delete(dir, true); } return true; }
		public static void GetCachedVersions(string assetBundleName, List<Hash128> outCachedVersions)
		{
			outCachedVersions.Clear();
			string dir = Path.Combine(Root, assetBundleName);
			if (Directory.Exists(dir)) { outCachedVersions.AddRange(Directory.GetDirectories(dir).Select(d => Hash128.Parse(Path.GetFileName(d)))); }
		}
		public static bool IsVersionCached(string url, Hash128 hash) { return IsVersionCached(new CachedAssetBundle(Path.GetFileName(new Uri(new Uri("file:///"), url).AbsolutePath), hash)); }
		public static bool IsVersionCached(CachedAssetBundle cachedBundle) { return Directory.Exists(Folder(cachedBundle.name, cachedBundle.hash)); }
	}
}

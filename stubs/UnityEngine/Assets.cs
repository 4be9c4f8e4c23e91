// Stand-in for the Unity engine's assets (ScriptableObject, TextAsset, Resources, PlayerPrefs, JsonUtility):
// Resources load the files shipped with the project (a .prefab file: the prefab it describes, see Prefabs.cs), PlayerPrefs are kept in a JSON file, JSON goes through Newtonsoft.Json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
		internal static readonly List<ScriptableObject> Loaded = new List<ScriptableObject>();
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
		public static ScriptableObject CreateInstance(Type type)
		{
			var so = (ScriptableObject)Activator.CreateInstance(type, true);
			Cloner.FillSerializedDefaults(so);
			so.name = type.Name;
			Loaded.Add(so);
			Engine.Awaken(so);
			return so;
		}
	}

	public class TextAsset : Object
	{
		public TextAsset() { text = ""; bytes = new byte[0]; }
		public TextAsset(string text) { this.text = text; bytes = System.Text.Encoding.UTF8.GetBytes(text); }
		internal TextAsset(byte[] data) { bytes = data; text = System.Text.Encoding.UTF8.GetString(data); }
		public string text { get; private set; }
		public byte[] bytes { get; private set; }
		public override string ToString() { return text; }
	}

	public class ResourceRequest : AsyncOperation
	{
		public Object asset { get; internal set; }
	}

	/// <summary>Loads files under the Resources folders the host names (a path without extension, as in Unity).</summary>
	public static class Resources
	{
		public static readonly List<string> Folders = new List<string>();
		static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static Object Load(string path, Type type) { return LoadFile(FindFile(path), type); }
		public static T[] LoadAll<T>(string path) where T : Object { return LoadAll(path, typeof(T)).Cast<T>().ToArray(); }
		public static Object[] LoadAll(string path, Type type)
		{
			var found = new List<Object>();
			foreach (string folder in Folders)
			{
				string dir = Path.Combine(folder, path);
				if (!Directory.Exists(dir)) { continue; }
				foreach (string file in Directory.GetFiles(dir, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
				{
					if (file.EndsWith(".meta")) { continue; }
					Object o = LoadFile(file, type);
					if (o != null) { found.Add(o); }
				}
			}
			return found.ToArray();
		}
		public static ResourceRequest LoadAsync<T>(string path) where T : Object { return LoadAsync(path, typeof(T)); }
		public static ResourceRequest LoadAsync(string path, Type type)
		{
			// The asset is loaded at once and the request completed before return, where Unity
			// finishes the load on a later frame.
			var request = new ResourceRequest { asset = Load(path, type) };
			request.Complete();
			return request;
		}
		/// <summary>
		/// Does nothing here, and the cached object stays; Unity unloads the asset from memory.
		/// </summary>
		public static void UnloadAsset(Object asset) { }
		internal static void Unload() { cache.Clear(); ScriptableObject.Loaded.Clear(); }
		/// <summary>
		/// Frees nothing: the cache keeps every loaded asset, unlike Unity, which unloads assets no
		/// longer referenced; the operation is completed before return.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets() { var op = new AsyncOperation(); op.Complete(); return op; }

		static string FindFile(string path)
		{
			foreach (string folder in Folders)
			{
				string dir = Path.GetDirectoryName(Path.Combine(folder, path));
				if (!Directory.Exists(dir)) { continue; }
				string file = Directory.GetFiles(dir, Path.GetFileName(path) + ".*").Where(f => !f.EndsWith(".meta")).OrderBy(f => f, StringComparer.Ordinal).FirstOrDefault();
				if (file != null) { return file; }
			}
			return null;
		}

		/// <summary>One object per asset file, however it is loaded, as in Unity.</summary>
		static Object LoadFile(string file, Type type)
		{
			if (file == null) { return null; }
			Object loaded;
			if (cache.TryGetValue(file, out loaded) && loaded != null) { return type.IsInstanceOfType(loaded) ? loaded : null; }
			if (file.EndsWith(".prefab") && type.IsAssignableFrom(typeof(GameObject))) { loaded = PrefabFile.Read(Path.GetFileNameWithoutExtension(file), File.ReadAllText(file)); }
			else if (type.IsAssignableFrom(typeof(TextAsset))) { loaded = new TextAsset(File.ReadAllBytes(file)); }
			else if (file.EndsWith(".json") && !typeof(GameObject).IsAssignableFrom(type) && !typeof(Component).IsAssignableFrom(type))
			{
				// A data asset (a ScriptableObject, or another engine asset such as an AudioMixer): its serialized fields in JSON.
				string text = File.ReadAllText(file);
				Type concrete = type;
				var typed = JsonConvert.DeserializeObject<Dictionary<string, object>>(text, new JsonSerializerSettings { MetadataPropertyHandling = MetadataPropertyHandling.Ignore });
				object typeName;
				if (typed != null && typed.TryGetValue("$type", out typeName)) { concrete = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType((string)typeName)).FirstOrDefault(t => t != null) ?? type; }
				if (!type.IsAssignableFrom(concrete) || concrete.IsAbstract || concrete.GetConstructor(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null) { return null; }
				loaded = (Object)Activator.CreateInstance(concrete, true);
				loaded.name = Path.GetFileNameWithoutExtension(file);
				cache[file] = loaded;
				Cloner.FillSerializedDefaults(loaded);
				JsonUtility.FromJsonOverwrite(text, loaded);
				if (loaded is ScriptableObject so)
				{
					ScriptableObject.Loaded.Add(so);
					Engine.Awaken(so);
				}
			}
			else { return null; }
			loaded.name = Path.GetFileNameWithoutExtension(file);
			cache[file] = loaded;
			return loaded;
		}
	}

	/// <summary>Kept in a JSON file in Application.persistentDataPath.</summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, object> values;
		static string loadedFrom;

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }
		static Dictionary<string, object> Values
		{
			get
			{
				if (values == null || loadedFrom != FilePath)
				{
					loadedFrom = FilePath;
					values = File.Exists(FilePath) ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(FilePath)) : new Dictionary<string, object>();
				}
				return values;
			}
		}

		internal static void Unload() { values = null; }
		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void DeleteKey(string key) { Values.Remove(key); Save(); }
		public static void DeleteAll() { Values.Clear(); Save(); }
		/// <summary>
		/// Each setter and delete writes the whole file at once; Unity keeps changes in memory
		/// until Save or the application quits.
		/// </summary>
		public static void SetString(string key, string value) { Values[key] = value; Save(); }
		public static void SetInt(string key, int value) { Values[key] = (long)value; Save(); }
		public static void SetFloat(string key, float value) { Values[key] = (double)value; Save(); }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { object v; return Values.TryGetValue(key, out v) && v is string s ? s : defaultValue; }
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { object v; return Values.TryGetValue(key, out v) && v is long l ? (int)l : defaultValue; }
		public static float GetFloat(string key) { return GetFloat(key, 0f); }
		public static float GetFloat(string key, float defaultValue) { object v; return Values.TryGetValue(key, out v) && v is double d ? (float)d : defaultValue; }
		public static void Save()
		{
			Directory.CreateDirectory(Application.persistentDataPath);
			File.WriteAllText(FilePath, JsonConvert.SerializeObject(Values, Formatting.Indented));
		}
	}

	/// <summary>Unity's serializer rules (public or [SerializeField] fields, no properties) over Newtonsoft.Json.</summary>
	public static class JsonUtility
	{
		internal sealed class FieldsResolver : DefaultContractResolver
		{
			protected override List<System.Reflection.MemberInfo> GetSerializableMembers(Type objectType)
			{
				var members = new List<System.Reflection.MemberInfo>();
				for (Type t = objectType; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType)
				{
					members.AddRange(t.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly)
						.Where(f => !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !typeof(Delegate).IsAssignableFrom(f.FieldType)));
				}
				return members;
			}
			/// <summary>Unity writes only arrays and List&lt;T&gt; as lists: the game's own serializable classes go by their fields, collections or not.</summary>
			protected override JsonContract CreateContract(Type objectType)
			{
				if (typeof(System.Collections.IEnumerable).IsAssignableFrom(objectType) && objectType.Assembly != typeof(object).Assembly
					&& objectType.IsDefined(typeof(SerializableAttribute), false))
				{
					return CreateObjectContract(objectType);
				}
				return base.CreateContract(objectType);
			}
			protected override JsonProperty CreateProperty(System.Reflection.MemberInfo member, MemberSerialization memberSerialization)
			{
				JsonProperty p = base.CreateProperty(member, memberSerialization);
				p.Readable = p.Writable = true;
				return p;
			}
		}

		/// <summary>In a data file, a reference to another asset is its Resources path.</summary>
		sealed class AssetReferenceConverter : JsonConverter
		{
			public override bool CanConvert(Type objectType) { return typeof(Object).IsAssignableFrom(objectType); }
			public override bool CanWrite { get { return false; } }
			public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
			{
				if (reader.TokenType == JsonToken.String) { return Resources.Load((string)reader.Value, objectType); }
				reader.Skip();
				return null;
			}
			public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) { }
		}

		static readonly JsonSerializerSettings settings = new JsonSerializerSettings
		{
			Converters = { new AssetReferenceConverter() },
			ContractResolver = new FieldsResolver(),
			ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
			ObjectCreationHandling = ObjectCreationHandling.Replace,
		};

		public static string ToJson(object obj) { return ToJson(obj, false); }
		/// <summary>
		/// Newtonsoft rules apply beyond the field filter: dictionaries and top-level collections
		/// are written here, which Unity's ToJson does not support.
		/// </summary>
		public static string ToJson(object obj, bool prettyPrint) { return JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, settings); }
		public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }
		/// <summary>
		/// Any type is accepted, including ScriptableObject and MonoBehaviour types, which Unity's
		/// FromJson refuses with an exception.
		/// </summary>
		public static object FromJson(string json, Type type) { return JsonConvert.DeserializeObject(json, type, settings); }
		public static void FromJsonOverwrite(string json, object objectToOverwrite) { JsonConvert.PopulateObject(json, objectToOverwrite, settings); }
	}
}

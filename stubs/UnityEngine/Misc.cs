// Stand-in for the Unity engine's odds and ends (SystemInfo, the Android Java bridge, Matrix4x4, RectOffset, the rect-transform
// driving tracker, the immediate-mode GUI, UnityEngine.U2D.SpriteAtlas, UnityEngine.Analytics): the device is this machine; nothing
// is drawn by GUI calls; Java calls answer defaults, except the player's activity, which runs what is handed to its UI thread, and
// the plugins' classes, which their stand-ins answer (stubs/NativePopUp); atlases hand out their sprites
// (a blank one, kept, for a name they lack); analytics events are accepted and dropped.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace UnityEngine
{
	public enum DeviceType { Unknown, Handheld, Console, Desktop }

	public static class SystemInfo
	{
		/// <summary>A random id kept in a file in Application.persistentDataPath, so it stays the same for this player's data.</summary>
		public static string deviceUniqueIdentifier
		{
			get
			{
				string file = Path.Combine(Application.persistentDataPath, "DeviceId.txt");
				if (File.Exists(file)) { return File.ReadAllText(file).Trim(); }
				string id = Guid.NewGuid().ToString("N");
				Directory.CreateDirectory(Application.persistentDataPath);
				File.WriteAllText(file, id);
				return id;
			}
		}
		public static string deviceModel { get { return RuntimeInformation.OSArchitecture + " PC"; } }
		public static string deviceName { get { return Environment.MachineName; } }
		public static DeviceType deviceType { get { return DeviceType.Desktop; } }
		public static string operatingSystem { get { return RuntimeInformation.OSDescription; } }
		public static int processorCount { get { return Environment.ProcessorCount; } }
		public static int systemMemorySize { get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes >> 20); } }
		public static string graphicsDeviceName { get { return "Null Device"; } }
		public static bool supportsVibration { get { return false; } }
	}

	public struct Matrix4x4
	{
		public float m00, m01, m02, m03, m10, m11, m12, m13, m20, m21, m22, m23, m30, m31, m32, m33;
		public static Matrix4x4 identity { get { return new Matrix4x4 { m00 = 1, m11 = 1, m22 = 1, m33 = 1 }; } }
		public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s)
		{
			Vector3 x = q * new Vector3(s.x, 0, 0), y = q * new Vector3(0, s.y, 0), z = q * new Vector3(0, 0, s.z);
			return new Matrix4x4 { m00 = x.x, m10 = x.y, m20 = x.z, m01 = y.x, m11 = y.y, m21 = y.z, m02 = z.x, m12 = z.y, m22 = z.z, m03 = pos.x, m13 = pos.y, m23 = pos.z, m33 = 1 };
		}
		public Vector3 MultiplyPoint(Vector3 p) { return new Vector3(m00 * p.x + m01 * p.y + m02 * p.z + m03, m10 * p.x + m11 * p.y + m12 * p.z + m13, m20 * p.x + m21 * p.y + m22 * p.z + m23); }
		public Vector3 MultiplyVector(Vector3 v) { return new Vector3(m00 * v.x + m01 * v.y + m02 * v.z, m10 * v.x + m11 * v.y + m12 * v.z, m20 * v.x + m21 * v.y + m22 * v.z); }
	}

	[Serializable]
	public class RectOffset
	{
		public int left, right, top, bottom;
		public RectOffset() { }
		public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }
		public int horizontal { get { return left + right; } }
		public int vertical { get { return top + bottom; } }
	}

	[Flags]
	public enum DrivenTransformProperties { None = 0, AnchoredPositionX = 2, AnchoredPositionY = 4, SizeDeltaX = 4096, SizeDeltaY = 8192 }

	public struct DrivenRectTransformTracker
	{
		public void Add(Object driver, RectTransform rectTransform, DrivenTransformProperties drivenProperties) { }
		public void Clear() { }
	}

	public static class GUI
	{
		public static Color color { get; set; } = Color.white;
	}

	public static class GUILayout
	{
		public static void Label(string text) { }
		public static void Space(float pixels) { }
		public static void BeginHorizontal() { }
		public static void EndHorizontal() { }
		public static void BeginVertical() { }
		public static void BeginVertical(string style) { }
		public static void EndVertical() { }
	}

	public delegate void AndroidJavaRunnable();

	public class AndroidJavaObject : IDisposable
	{
		const string UnityPlayer = "com.unity3d.player.UnityPlayer", Activity = "android.app.Activity";

		// The Java classes of the plugins the game ships, answered by their stand-ins.
		static readonly Dictionary<string, Action<string, object[]>> plugins = new Dictionary<string, Action<string, object[]>>
		{
			{ NativePopUpPlugin.NativeAlerts.ClassName, NativePopUpPlugin.NativeAlerts.CallStatic },
		};

		public AndroidJavaObject(string className, params object[] args) { ClassName = className; }
		internal string ClassName { get; }
		/// <summary>The player's activity runs at once what is handed to its UI thread.</summary>
		public void Call(string methodName, params object[] args)
		{
			if (ClassName == Activity && methodName == "runOnUiThread" && args.Length == 1 && args[0] is AndroidJavaRunnable run) { run(); }
		}
		public T Call<T>(string methodName, params object[] args) { return default(T); }
		public void CallStatic(string methodName, params object[] args)
		{
			Action<string, object[]> plugin;
			if (plugins.TryGetValue(ClassName, out plugin)) { plugin(methodName, args); }
		}
		public T CallStatic<T>(string methodName, params object[] args) { return default(T); }
		public T Get<T>(string fieldName) { return default(T); }
		public void Set<T>(string fieldName, T val) { }
		public T GetStatic<T>(string fieldName)
		{
			if (ClassName == UnityPlayer && fieldName == "currentActivity" && typeof(T) == typeof(AndroidJavaObject)) { return (T)(object)new AndroidJavaObject(Activity); }
			return default(T);
		}
		public void SetStatic<T>(string fieldName, T val) { }
		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}
}

namespace UnityEngine.U2D
{
	public class SpriteAtlas : Object
	{
		readonly List<Sprite> sprites = new List<Sprite>();
		public string tag { get { return name; } }
		public bool isVariant { get { return false; } }
		public int spriteCount { get { return sprites.Count; } }
		public bool CanBindTo(Sprite sprite) { return sprites.Contains(sprite); }
		public Sprite GetSprite(string name)
		{
			Sprite found = sprites.FirstOrDefault(s => s != null && s.name == name);
			if (found == null) { sprites.Add(found = Sprite.Blank(name)); }
			return found;
		}
		public int GetSprites(Sprite[] sprites) { int n = Math.Min(sprites.Length, this.sprites.Count); this.sprites.CopyTo(0, sprites, 0, n); return n; }
		public int GetSprites(Sprite[] sprites, string name) { Sprite[] named = this.sprites.Where(s => s.name == name).ToArray(); int n = Math.Min(sprites.Length, named.Length); Array.Copy(named, sprites, n); return n; }
	}
}

namespace UnityEngine.Analytics
{
	public enum AnalyticsResult { Ok, NotInitialized, AnalyticsDisabled, TooManyItems, SizeLimitReached, TooManyRequests, InvalidData, UnsupportedPlatform }
	public enum Gender { Male, Female, Unknown }

	/// <summary>Unity Analytics: keeps the user id and each custom event it is given (sends nothing), and writes each event to the
	/// console (its name and values), as the SDK's verbose logging does.</summary>
	public static class Analytics
	{
		public static bool enabled { get; set; } = true;
		public static bool limitUserTracking { get; set; }
		public static bool deviceStatsEnabled { get; set; }
		public static string userId { get; private set; }
		/// <summary>The custom events given while enabled, in order: name and data.</summary>
		public static readonly List<KeyValuePair<string, IDictionary<string, object>>> customEvents = new List<KeyValuePair<string, IDictionary<string, object>>>();
		public static AnalyticsResult CustomEvent(string customEventName) { return CustomEvent(customEventName, null); }
		public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
		{
			if (!enabled) { return AnalyticsResult.AnalyticsDisabled; }
			customEvents.Add(new KeyValuePair<string, IDictionary<string, object>>(customEventName, eventData));
			System.Console.WriteLine("Analytics: " + customEventName + (eventData == null ? "" : " {" + string.Join(", ", eventData.Select(d => d.Key + ": " + d.Value)) + "}"));
			return AnalyticsResult.Ok;
		}
		public static AnalyticsResult SetUserId(string userId) { Analytics.userId = userId; return AnalyticsResult.Ok; }
		public static AnalyticsResult SetUserGender(Gender gender) { return AnalyticsResult.Ok; }
		public static AnalyticsResult SetUserBirthYear(int birthYear) { return AnalyticsResult.Ok; }
		public static AnalyticsResult FlushEvents() { return AnalyticsResult.Ok; }
	}
}

namespace UnityEngine
{
	/// <summary>Unity's legacy networking API, as far as the device's own address.</summary>
	public static class Network
	{
		public static NetworkPlayer player { get { return new NetworkPlayer(); } }
	}

	public struct NetworkPlayer
	{
		public string ipAddress
		{
			get
			{
				System.Net.IPAddress address = System.Array.Find(System.Net.Dns.GetHostAddresses(System.Net.Dns.GetHostName()), a => a.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork);
				return (address ?? System.Net.IPAddress.Loopback).ToString();
			}
		}
	}
}

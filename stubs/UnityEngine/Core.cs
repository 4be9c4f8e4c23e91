// Stand-in for the Unity engine (Time, Debug, Application, Random, Screen, Gizmos, attributes): values kept, logs to the console.
using System;
using System.Diagnostics;

namespace UnityEngine
{
	public static class Time
	{
		static readonly Stopwatch clock = Stopwatch.StartNew();
		public static float time { get; private set; }
		public static float unscaledTime { get; private set; }
		public static float deltaTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		/// <summary>
		/// This is always the current game time. In Unity it is the time at which the latest fixed
		/// step began.
		/// </summary>
		public static float fixedTime { get { return time; } }
		public static float fixedUnscaledDeltaTime { get { return fixedDeltaTime; } }
		public static float timeScale { get; set; } = 1f;
		public static int frameCount { get; private set; }
		public static float timeSinceLevelLoad { get { return time - levelLoadTime; } }
		public static float realtimeSinceStartup { get { return (float)clock.Elapsed.TotalSeconds + away; } }
		/// <summary>
		/// This is not smoothed and equals deltaTime, unlike Unity's smoothed value.
		/// </summary>
		public static float smoothDeltaTime { get { return deltaTime; } }
		internal static float levelLoadTime;

		static float away;

		// The app in the background: the device's clock goes on, the game's time does not (the next frame's delta is as short as ever).
		internal static void Skip(float seconds) { away += seconds; }

		/// <summary>Each frame lasts 1/targetFrameRate seconds of game time (1/60 when unset), whatever the wall clock does.</summary>
		internal static void Advance()
		{
			unscaledDeltaTime = 1f / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 60);
			deltaTime = unscaledDeltaTime * timeScale;
			if (frameCount > 0) { time += deltaTime; unscaledTime += unscaledDeltaTime; }
			frameCount++;
		}
	}

	public enum LogType { Error, Assert, Warning, Log, Exception }

	public static class Debug
	{
		public static bool isDebugBuild { get; set; } = true;
		public static void Log(object message) { Write(LogType.Log, message); }
		/// <summary>
		/// The context object is ignored here. Unity links the message to that object in the
		/// editor.
		/// </summary>
		public static void Log(object message, Object context) { Write(LogType.Log, message); }
		public static void LogFormat(string format, params object[] args) { Write(LogType.Log, string.Format(format, args)); }
		public static void LogWarning(object message) { Write(LogType.Warning, message); }
		public static void LogWarning(object message, Object context) { Write(LogType.Warning, message); }
		public static void LogWarningFormat(string format, params object[] args) { Write(LogType.Warning, string.Format(format, args)); }
		public static void LogError(object message) { Write(LogType.Error, message); }
		public static void LogError(object message, Object context) { Write(LogType.Error, message); }
		public static void LogErrorFormat(string format, params object[] args) { Write(LogType.Error, string.Format(format, args)); }
		public static void LogErrorFormat(Object context, string format, params object[] args) { Write(LogType.Error, string.Format(format, args)); }
		public static void LogException(Exception exception) { Write(LogType.Exception, exception); }
		public static void LogException(Exception exception, Object context) { Write(LogType.Exception, exception); }
		public static void LogAssertion(object message) { Write(LogType.Assert, message); }
		public static void Assert(bool condition) { if (!condition) { Write(LogType.Assert, "Assertion failed"); } }
		public static void Assert(bool condition, object message) { if (!condition) { Write(LogType.Assert, message); } }
		/// <summary>
		/// Line and ray drawing do nothing here, whereas Unity draws them in the editor's Scene
		/// view. Break also does nothing, whereas Unity pauses the editor.
		/// </summary>
		public static void DrawLine(Vector3 start, Vector3 end) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0f) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration = 0f) { }
		public static void Break() { }

		static void Write(LogType type, object message)
		{
			string text = message is Exception e ? e.GetType().Name + ": " + e.Message + Environment.NewLine + e.StackTrace : message?.ToString() ?? "Null";
			Console.WriteLine(type == LogType.Log ? text : type + ": " + text);
			Application.RaiseLog(text, message is Exception ex ? ex.StackTrace : "", type);
		}
	}

	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }
	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
	public enum SystemLanguage { English = 10, French = 14, German = 15, Spanish = 34, Portuguese = 28, Italian = 21, Japanese = 22, Korean = 23, Russian = 30, ChineseSimplified = 40, Unknown = 42 }

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);
		public static event LogCallback logMessageReceived;
		public static event LogCallback logMessageReceivedThreaded;
		public static event Action quitting;
		public static int targetFrameRate { get; set; } = -1;
		/// <summary>
		/// This is always true here, as isFocused below is. In Unity, isPlaying is false in edit
		/// mode and isFocused follows the window's focus.
		/// </summary>
		public static bool isPlaying { get { return true; } }
		public static bool isEditor { get; set; }
		public static bool isMobilePlatform { get; set; }
		public static bool isFocused { get { return true; } }
		public static bool runInBackground { get; set; }
		/// <summary>A player started with -batchmode on its command line, as Unity's dedicated server is.</summary>
		public static bool isBatchMode { get { return Array.IndexOf(commandLine, "-batchmode") >= 0; } }
		public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;
		public static string version { get; set; } = "1.0";
		public static string unityVersion { get { return "2018.4"; } }
		/// <summary>The build's own identity: that of the game's compiled scripts (the Assets assembly), new with each build.</summary>
		public static string buildGUID
		{
			get
			{
				System.Reflection.Assembly game = Array.Find(AppDomain.CurrentDomain.GetAssemblies(), a => a.GetName().Name == "Assets");
				return game == null ? string.Empty : game.ManifestModule.ModuleVersionId.ToString("N");
			}
		}
		public static string identifier { get; set; } = "com.helium.game";
		public static string productName { get; set; } = "Helium";
		public static string companyName { get; set; } = "Helium";
		public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
		public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
		/// <summary>Folders are set by the host program (the Unity player's part); by default under the working folder.</summary>
		public static string dataPath { get; set; } = System.IO.Path.GetFullPath("Data");
		public static string streamingAssetsPath { get; set; } = System.IO.Path.GetFullPath("StreamingAssets");
		public static string persistentDataPath { get; set; } = System.IO.Path.GetFullPath("PersistentData");
		public static string temporaryCachePath { get; set; } = System.IO.Path.GetTempPath();
		public static string[] commandLine { get; set; } = new string[0];
		public static string absoluteURL { get { return ""; } }

		public static void Quit() { Quit(0); }
		/// <summary>
		/// exitCode is ignored; only Engine.QuitRequested is set, whereas Unity's player exits with
		/// that code. Once a quit is pending, a further call does nothing.
		/// </summary>
		public static void Quit(int exitCode)
		{
			if (Engine.QuitRequested) { return; }
			Engine.SendApplicationMessage("OnApplicationQuit", null);
			quitting?.Invoke();
			Engine.QuitRequested = true;
		}
		/// <summary>
		/// This only logs the address, whereas Unity opens it with the system's handler.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }
		internal static void RaiseLog(string condition, string stackTrace, LogType type)
		{
			logMessageReceived?.Invoke(condition, stackTrace, type);
			logMessageReceivedThreaded?.Invoke(condition, stackTrace, type);
		}
	}

	public static class Random
	{
		static System.Random random = new System.Random();
		public static void InitState(int seed) { random = new System.Random(seed); }
		public static int seed { set { InitState(value); } }
		public static float value { get { return (float)random.NextDouble(); } }
		/// <summary>
		/// The result never reaches max because NextDouble stays below 1, and value never reaches
		/// 1. Unity's float Range and value can return max and 1.
		/// </summary>
		public static float Range(float min, float max) { return min + (float)random.NextDouble() * (max - min); }
		public static int Range(int min, int max) { return max <= min ? min : random.Next(min, max); }
		public static Vector2 insideUnitCircle { get { float a = Range(0f, Mathf.PI * 2f), r = Mathf.Sqrt(value); return new Vector2(Mathf.Cos(a) * r, Mathf.Sin(a) * r); } }
		public static Vector3 insideUnitSphere { get { Vector3 v; do { v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f)); } while (v.sqrMagnitude > 1f); return v; } }
		public static Vector3 onUnitSphere { get { return insideUnitSphere.normalized; } }
		public static Quaternion rotation { get { return Quaternion.Euler(Range(0f, 360f), Range(0f, 360f), Range(0f, 360f)); } }
	}

	public static class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }

	public static class Screen
	{
		public static int width { get; set; } = 1080;
		public static int height { get; set; } = 1920;
		public static float dpi { get; set; } = 320;
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
		public static bool fullScreen { get; set; } = true;
		public static Rect safeArea { get { return new Rect(0, 0, width, height); } }
	}

	/// <summary>
	/// Every draw call here is empty and draws nothing, whereas Unity draws gizmos in the editor's
	/// Scene view.
	/// </summary>
	public static class Gizmos
	{
		public static Color color { get; set; } = Color.white;
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
		public static void DrawWireSphere(Vector3 center, float radius) { }
		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawSphere(Vector3 center, float radius) { }
		public static void DrawCube(Vector3 center, Vector3 size) { }
	}

	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Class)] public sealed class SerializeReference : Attribute { }
	public abstract class PropertyAttribute : Attribute { }
	/// <summary>
	/// These attribute constructors drop their arguments. Unity's attributes keep them in public
	/// fields such as header, tooltip, min and max.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public sealed class HeaderAttribute : PropertyAttribute { public HeaderAttribute(string header) { } }
	[AttributeUsage(AttributeTargets.Field)] public sealed class TooltipAttribute : PropertyAttribute { public TooltipAttribute(string tooltip) { } }
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public sealed class SpaceAttribute : PropertyAttribute { public SpaceAttribute() { } public SpaceAttribute(float height) { } }
	[AttributeUsage(AttributeTargets.Field)] public sealed class RangeAttribute : PropertyAttribute { public RangeAttribute(float min, float max) { } }
	[AttributeUsage(AttributeTargets.Field)] public sealed class MinAttribute : PropertyAttribute { public MinAttribute(float min) { } }
	[AttributeUsage(AttributeTargets.Field)] public sealed class TextAreaAttribute : PropertyAttribute { public TextAreaAttribute() { } public TextAreaAttribute(int minLines, int maxLines) { } }
	[AttributeUsage(AttributeTargets.Field)] public sealed class MultilineAttribute : PropertyAttribute { public MultilineAttribute() { } public MultilineAttribute(int lines) { } }
	[AttributeUsage(AttributeTargets.Field)] public sealed class ColorUsageAttribute : PropertyAttribute { public ColorUsageAttribute(bool showAlpha) { } }
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0, m_Type1, m_Type2;
		public RequireComponent(Type t) { m_Type0 = t; }
		public RequireComponent(Type t, Type t2) { m_Type0 = t; m_Type1 = t2; }
		public RequireComponent(Type t, Type t2, Type t3) { m_Type0 = t; m_Type1 = t2; m_Type2 = t3; }
	}
	[AttributeUsage(AttributeTargets.Class)] public sealed class DisallowMultipleComponent : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteAlways : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public sealed class SelectionBaseAttribute : Attribute { }
	/// <summary>
	/// The order given is not kept. In Unity it sets when this script's callbacks run relative to
	/// other scripts.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)] public sealed class DefaultExecutionOrder : Attribute { public DefaultExecutionOrder(int order) { } }
	[AttributeUsage(AttributeTargets.Class)] public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } public AddComponentMenu(string menuName, int order) { } }
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class CreateAssetMenuAttribute : Attribute { public string menuName { get; set; } public string fileName { get; set; } public int order { get; set; } }
	[AttributeUsage(AttributeTargets.Method, AllowMultiple = true)] public sealed class ContextMenu : Attribute { public ContextMenu(string itemName) { } }
	[AttributeUsage(AttributeTargets.Field)] public sealed class ContextMenuItemAttribute : PropertyAttribute { public ContextMenuItemAttribute(string name, string function) { } }
	public enum RuntimeInitializeLoadType { AfterSceneLoad, BeforeSceneLoad }
	[AttributeUsage(AttributeTargets.Method)]
	public sealed class RuntimeInitializeOnLoadMethodAttribute : Attribute
	{
		public RuntimeInitializeOnLoadMethodAttribute() { loadType = RuntimeInitializeLoadType.AfterSceneLoad; }
		public RuntimeInitializeOnLoadMethodAttribute(RuntimeInitializeLoadType loadType) { this.loadType = loadType; }
		public RuntimeInitializeLoadType loadType { get; }
	}
}

namespace UnityEngine.Serialization
{
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public sealed class FormerlySerializedAsAttribute : Attribute { public FormerlySerializedAsAttribute(string oldName) { } }
}

namespace UnityEngine.Scripting
{
	[AttributeUsage(AttributeTargets.All)] public sealed class PreserveAttribute : Attribute { }
}

namespace UnityEngine.Assertions
{
	public class AssertionException : Exception
	{
		public AssertionException(string message, string userMessage) : base(message + (userMessage == null ? "" : " " + userMessage)) { }
	}
}

namespace UnityEngine.EventSystems
{
	public abstract class UIBehaviour : MonoBehaviour
	{
		protected virtual void Awake() { }
		protected virtual void OnEnable() { }
		protected virtual void Start() { }
		protected virtual void OnDisable() { }
		protected virtual void OnDestroy() { }
		protected virtual void OnValidate() { }
		protected virtual void OnRectTransformDimensionsChange() { }
		protected virtual void OnTransformParentChanged() { }
		protected virtual void OnDidApplyAnimationProperties() { }
		public virtual bool IsActive() { return isActiveAndEnabled; }
	}
}

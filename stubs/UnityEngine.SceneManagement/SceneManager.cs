// Stand-in for Unity's scene manager (UnityEngine.SceneManagement). Scenes are not shipped as files: the program's bootstrap
// registers what each scene holds in SceneManager.Contents, and loading a scene runs that, as the Unity player would load its objects.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }

	public struct Scene
	{
		internal Scene(string name, int handle, int buildIndex) { this.name = name; this.handle = handle; this.buildIndex = buildIndex; }
		public string name { get; }
		public int handle { get; }
		public int buildIndex { get; }
		/// <summary>
		/// The path is just the scene name in this stub; in Unity it is the scene asset's project
		/// path.
		/// </summary>
		public string path { get { return name; } }
		public bool isLoaded { get { int h = handle; return SceneManager.loaded.Any(s => s.handle == h); } }
		public bool IsValid() { return handle != 0; }
		public GameObject[] GetRootGameObjects() { int h = handle; return GameObject.All.Where(g => g.transform.parent == null && g.scene.handle == h).ToArray(); }
		public static bool operator ==(Scene a, Scene b) { return a.handle == b.handle; }
		public static bool operator !=(Scene a, Scene b) { return a.handle != b.handle; }
		public override bool Equals(object other) { return other is Scene s && s.handle == handle; }
		public override int GetHashCode() { return handle; }
	}

	public static class SceneManager
	{
		/// <summary>Scene names in build order, and what each holds: filled by the program's bootstrap.</summary>
		public static readonly List<string> BuildScenes = new List<string>();
		public static readonly Dictionary<string, Action> Contents = new Dictionary<string, Action>();

		internal static readonly List<Scene> loaded = new List<Scene>();
		internal static readonly Scene DontDestroyOnLoadScene = new Scene("DontDestroyOnLoad", -1, -1);
		static int nextHandle = 1;
		static Scene active;
		static readonly List<(string name, LoadSceneMode mode, AsyncOperation op)> pending = new List<(string, LoadSceneMode, AsyncOperation)>();

		public static event Action<Scene, LoadSceneMode> sceneLoaded;
		public static event Action<Scene> sceneUnloaded;
		public static event Action<Scene, Scene> activeSceneChanged;

		public static int sceneCount { get { return loaded.Count; } }
		public static int sceneCountInBuildSettings { get { return BuildScenes.Count; } }
		public static Scene GetActiveScene() { return active; }
		/// <summary>
		/// This stub sets any scene active and returns true, even one that is not loaded; Unity
		/// returns false for a scene that isn't loaded.
		/// </summary>
		public static bool SetActiveScene(Scene scene) { Scene old = active; active = scene; activeSceneChanged?.Invoke(old, scene); return true; }
		public static Scene GetSceneAt(int index) { return loaded[index]; }
		public static Scene GetSceneByName(string name) { return loaded.FirstOrDefault(s => s.name == name); }

		public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
		public static void LoadScene(int sceneBuildIndex) { LoadScene(BuildScenes[sceneBuildIndex]); }
		public static void LoadScene(string sceneName, LoadSceneMode mode) { Queue(sceneName, mode); }
		public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }
		public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) { return LoadSceneAsync(BuildScenes[sceneBuildIndex]); }
		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) { return Queue(sceneName, mode); }
		public static AsyncOperation UnloadSceneAsync(string sceneName)
		{
			var op = new AsyncOperation();
			Scene scene = GetSceneByName(sceneName);
			Unload(scene);
			// The unload finishes before the operation is returned; Unity unloads asynchronously
			// over later frames.
			op.Complete();
			return op;
		}

		static AsyncOperation Queue(string sceneName, LoadSceneMode mode)
		{
			if (!Contents.ContainsKey(sceneName)) { Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings"); return null; }
			var op = new AsyncOperation();
			pending.Add((sceneName, mode, op));
			return op;
		}

		internal static void Reset()
		{
			loaded.Clear();
			pending.Clear();
			active = default(Scene);
		}

		/// <summary>Loads the first scene at once (the player's start).</summary>
		public static void LoadFirstScene(string sceneName) { Load(sceneName, LoadSceneMode.Single); }

		/// <summary>Loads queued scenes at the end of the frame: a single load drops every object not kept with DontDestroyOnLoad.</summary>
		internal static void LoadPending()
		{
			while (pending.Count > 0)
			{
				var next = pending[0];
				pending.RemoveAt(0);
				Load(next.name, next.mode);
				next.op.Complete();
			}
		}

		static void Load(string sceneName, LoadSceneMode mode)
		{
			if (mode == LoadSceneMode.Single) { foreach (Scene s in loaded.ToArray()) { Unload(s); } }
			var scene = new Scene(sceneName, nextHandle++, BuildScenes.IndexOf(sceneName));
			loaded.Add(scene);
			if (mode == LoadSceneMode.Single || !active.IsValid()) { SetActiveScene(scene); }
			Time.levelLoadTime = Time.time;
			Scene previous = active;
			active = scene;
			Contents[sceneName]();
			active = previous;
			sceneLoaded?.Invoke(scene, mode);
		}

		static void Unload(Scene scene)
		{
			foreach (GameObject go in scene.GetRootGameObjects()) { Engine.DestroyNow(go); }
			loaded.Remove(scene);
			sceneUnloaded?.Invoke(scene);
		}
	}
}

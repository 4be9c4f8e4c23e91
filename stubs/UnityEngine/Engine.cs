// Stand-in for the Unity engine's player loop: sends the script messages in Unity's order, one frame per Frame() call.
// Not part of Unity's API: the host program calls Frame() the way the Unity player runs its loop.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class Engine
	{
		internal enum Phase { FixedUpdate, Update, EndOfFrame }

		internal class Timer
		{
			public float Due;
			public bool Repeat;
			public bool Cancelled;
			public Action Callback;
			public MonoBehaviour Owner;
		}

		sealed class MainThreadContext : SynchronizationContext
		{
			public readonly ConcurrentQueue<Action> Posted = new ConcurrentQueue<Action>();
			public override void Post(SendOrPostCallback d, object state) { Posted.Enqueue(() => d(state)); }
			public override void Send(SendOrPostCallback d, object state) { d(state); }
		}

		static readonly MainThreadContext context = new MainThreadContext();
		static readonly List<Timer> timers = new List<Timer>();
		static readonly List<Object> destroyQueue = new List<Object>();
		static readonly ConcurrentQueue<Action> frameEnd = new ConcurrentQueue<Action>();
		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

		/// <summary>Set by Application.Quit; the host stops its loop.</summary>
		public static bool QuitRequested { get; internal set; }

		/// <summary>Makes this thread the engine's main thread: posted work (web requests, service callbacks) runs in its frames.</summary>
		public static void Attach() { SynchronizationContext.SetSynchronizationContext(context); }

		/// <summary>Runs one frame: timers and posted work, Start, FixedUpdate, Update, coroutines, LateUpdate, end of frame, destroys, scene loads, what the frame sent.</summary>
		public static void Frame()
		{
			Attach();
			Time.Advance();
			Input.BeginFrame();
			Action posted;
			int count = context.Posted.Count;
			while (count-- > 0 && context.Posted.TryDequeue(out posted)) { Run(posted); }
			foreach (Timer t in timers.ToArray())
			{
				if (t.Cancelled || (t.Owner != null && t.Owner.destroyed)) { timers.Remove(t); continue; }
				if (Time.time < t.Due) { continue; }
				if (!t.Repeat) { timers.Remove(t); }
				Run(t.Callback);
			}
			foreach (Behaviour b in LiveBehaviours()) { if (!b.started && b.isActiveAndEnabled && !Doomed(b)) { StartBehaviour(b); } }
			Broadcast("FixedUpdate");
			Coroutines(Phase.FixedUpdate);
			Broadcast("Update");
			Coroutines(Phase.Update);
			Broadcast("LateUpdate");
			Coroutines(Phase.EndOfFrame);
			FlushDestroys();
			SceneManager.LoadPending();
			int ending = frameEnd.Count;
			while (ending-- > 0 && frameEnd.TryDequeue(out posted)) { Run(posted); }
		}

		/// <summary>Work for the end of this frame, after its scene loads: what the frame sent over the network leaves then, together.</summary>
		internal static void AtEndOfFrame(Action action) { frameEnd.Enqueue(action); }

		/// <summary>Calls the [RuntimeInitializeOnLoadMethod] methods of the loaded assemblies for one load stage, as the player does at start.</summary>
		public static void RunInitializers(RuntimeInitializeLoadType stage)
		{
			var pending = new Stack<Assembly>(new[] { Assembly.GetEntryAssembly() ?? typeof(Engine).Assembly });
			var seen = new HashSet<string>();
			while (pending.Count > 0)
			{
				foreach (AssemblyName reference in pending.Pop().GetReferencedAssemblies())
				{
					if (seen.Add(reference.FullName)) { try { pending.Push(Assembly.Load(reference)); } catch (System.IO.IOException) { } }
				}
			}
			string engine = typeof(Engine).Assembly.GetName().Name;
			foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				// The game's script assemblies: those built against the engine.
				if (!assembly.GetReferencedAssemblies().Any(r => r.Name == engine)) { continue; }
				Type[] types;
				try { types = assembly.GetTypes(); }
				catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
				foreach (MethodInfo m in types.SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)))
				{
					var attribute = m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>();
					if (attribute != null && attribute.loadType == stage) { Run(() => m.Invoke(null, null)); }
				}
			}
		}

		/// <summary>Runs frames until Application.Quit or the given count.</summary>
		public static void Run(int frames)
		{
			for (int i = 0; (frames < 0 || i < frames) && !QuitRequested; i++) { Frame(); }
		}

		/// <summary>The player's end: after OnApplicationQuit, every object is destroyed (OnDisable, OnDestroy) and loaded assets let go; the engine can then start anew.</summary>
		public static void Shutdown()
		{
			Application.Quit();
			foreach (GameObject go in GameObject.All.ToArray()) { if (go.transform.parent == null) { DestroyNow(go); } }
			timers.Clear();
			destroyQueue.Clear();
			while (context.Posted.TryDequeue(out _)) { }
			SceneManager.Reset();
			Resources.Unload();
			PlayerPrefs.Unload();
			QuitRequested = false;
			Time.timeScale = 1f;
		}

		/// <summary>Sends OnApplicationPause / OnApplicationFocus / OnApplicationQuit to every live script.</summary>
		public static void SendApplicationMessage(string message, object argument)
		{
			foreach (MonoBehaviour m in LiveBehaviours().OfType<MonoBehaviour>()) { Message(m, message, argument); }
		}

		/// <summary>The device sends the app to the background for the given seconds of its clock, then brings it back.</summary>
		public static void Pause(float seconds)
		{
			SendApplicationMessage("OnApplicationPause", true);
			Time.Skip(seconds);
			SendApplicationMessage("OnApplicationPause", false);
		}

		static IEnumerable<Behaviour> LiveBehaviours()
		{
			foreach (GameObject go in GameObject.All.ToArray())
			{
				if (go.destroyed || !go.activeInHierarchy) { continue; }
				foreach (Component c in go.components.ToArray()) { if (c is Behaviour b && !b.destroyed) { yield return b; } }
			}
		}

		static void Broadcast(string message)
		{
			foreach (Behaviour b in LiveBehaviours())
			{
				if (!b.isActiveAndEnabled) { continue; }
				if (!b.started)
				{
					if (Doomed(b)) { continue; }
					StartBehaviour(b);
				}
				if (b is MonoBehaviour m) { Message(m, message, null); }
			}
		}

		static void Coroutines(Phase phase)
		{
			foreach (GameObject go in GameObject.All.ToArray())
			{
				foreach (Component c in go.components.ToArray())
				{
					if (!(c is MonoBehaviour m)) { continue; }
					foreach (Coroutine co in m.coroutines.ToArray()) { if (!co.Done && co.Ready(phase)) { co.Step(); } }
				}
			}
		}

		// A behaviour whose object is destroyed before its first frame (a duplicate destroying itself in Awake) is never started.
		static bool Doomed(Behaviour b) { return b.destroyQueued || b.gameObject.destroyQueued; }

		static void StartBehaviour(Behaviour b)
		{
			b.started = true;
			if (!(b is MonoBehaviour m)) { return; }
			MethodInfo start = Find(m.GetType(), "Start");
			if (start == null) { return; }
			if (start.ReturnType == typeof(System.Collections.IEnumerator))
			{
				Run(() => m.StartCoroutine((System.Collections.IEnumerator)start.Invoke(m, null)));
			}
			else { Message(m, "Start", null); }
		}

		internal static void Awaken(ScriptableObject so)
		{
			Message(so, "Awake", null);
			Message(so, "OnEnable", null);
		}

		internal static void Awaken(Component c)
		{
			if (c.awoken || c.destroyed) { return; }
			c.awoken = true;
			if (c is MonoBehaviour m) { Message(m, "Awake", null); }
		}

		internal static void Enable(Behaviour b)
		{
			if (b.onEnabled || b.destroyed || !b.awoken) { return; }
			b.onEnabled = true;
			if (b is MonoBehaviour m) { Message(m, "OnEnable", null); }
		}

		internal static void Disable(Behaviour b)
		{
			if (!b.onEnabled) { return; }
			b.onEnabled = false;
			if (b is MonoBehaviour m) { Message(m, "OnDisable", null); }
		}

		internal static Timer Invoke(float delay, Action callback, MonoBehaviour owner = null)
		{
			var t = new Timer { Due = Time.time + delay, Callback = callback, Owner = owner };
			timers.Add(t);
			return t;
		}

		internal static void QueueDestroy(Object obj) { destroyQueue.Add(obj); }

		static void FlushDestroys()
		{
			while (destroyQueue.Count > 0)
			{
				Object[] queued = destroyQueue.ToArray();
				destroyQueue.Clear();
				foreach (Object o in queued) { DestroyNow(o); }
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj.destroyed) { return; }
			if (obj is GameObject go)
			{
				foreach (Transform child in go.transform.Children.ToArray()) { DestroyNow(child.gameObject); }
				foreach (Component c in go.components.ToArray()) { if (c is Behaviour b) { Disable(b); } }
				// Each component's OnDestroy still finds its siblings on the object; all go together after.
				Component[] components = go.components.ToArray();
				foreach (Component c in components) { Destroying(c); }
				foreach (Component c in components) { c.destroyed = true; }
				go.transform.parent?.Children.Remove(go.transform);
				GameObject.All.Remove(go);
				go.destroyed = true;
			}
			else if (obj is Transform) { DestroyNow(((Transform)obj).gameObject); }
			else if (obj is Component c)
			{
				if (c is Behaviour b) { Disable(b); }
				DestroyComponent(c);
				c.gameObject.components.Remove(c);
			}
			else { obj.destroyed = true; }
		}

		static void DestroyComponent(Component c)
		{
			Destroying(c);
			c.destroyed = true;
		}

		static void Destroying(Component c)
		{
			if (c is MonoBehaviour m)
			{
				m.StopAllCoroutines();
				m.CancelInvoke();
				if (c.awoken) { Message(m, "OnDestroy", null); }
			}
		}

		internal static MethodInfo Find(Type type, string name)
		{
			MethodInfo method;
			if (methods.TryGetValue((type, name), out method)) { return method; }
			for (Type t = type; method == null && t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(Object); t = t.BaseType)
			{
				method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where(x => x.Name == name && x.GetParameters().Length <= 1 && !x.IsGenericMethodDefinition)
					.OrderBy(x => x.GetParameters().Length).FirstOrDefault();
			}
			methods[(type, name)] = method;
			return method;
		}

		/// <summary>Calls a script's message method by name, logging what it throws as Unity does.</summary>
		internal static void Message(Object m, string name, object argument)
		{
			MethodInfo method = Find(m.GetType(), name);
			if (method == null) { return; }
			object[] args = method.GetParameters().Length == 0 ? null : new[] { argument };
			object result = null;
			Run(() => result = method.Invoke(m, args));
			if (result is System.Collections.IEnumerator routine && m is MonoBehaviour mb && mb.gameObject.activeInHierarchy) { mb.StartCoroutine(routine); }
		}

		static void Run(Action action)
		{
			try { action(); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
			catch (Exception e) { Debug.LogException(e); }
		}
	}
}

// Stand-in for Unity's events (UnityEngine.Events): listeners added in code are kept and called on Invoke. The persistent
// listeners that a scene or prefab holds (set in the editor: a target object and the name of its method) are serialized with
// the event, so a copy of an object calls the copy of its target; they are called first, as Unity calls them.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	[Serializable]
	public abstract class UnityEventBase
	{
		internal readonly List<Delegate> listeners = new List<Delegate>();
		[SerializeField] List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();
		internal void Add(Delegate call) { if (call != null) { listeners.Add(call); } }
		internal void Remove(Delegate call) { int i = listeners.LastIndexOf(call); if (i >= 0) { listeners.RemoveAt(i); } }
		public void RemoveAllListeners() { listeners.Clear(); }
		public int GetPersistentEventCount() { return m_PersistentCalls.Count; }
		public Object GetPersistentTarget(int index) { return m_PersistentCalls[index].target; }
		public string GetPersistentMethodName(int index) { return m_PersistentCalls[index].methodName; }

		internal void AddPersistent(Delegate call)
		{
			var target = call.Target as Object;
			if (target == null) { throw new ArgumentException("A persistent listener calls a method of a scene object or asset."); }
			m_PersistentCalls.Add(new PersistentCall { target = target, methodName = call.Method.Name });
		}

		protected void InvokePersistent(Type[] types, object[] args)
		{
			foreach (PersistentCall call in m_PersistentCalls.ToArray())
			{
				if (call.target == null) { continue; }
				MethodInfo method = call.target.GetType().GetMethod(call.methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, types, null);
				try { method.Invoke(call.target, args); }
				catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
			}
		}

		[Serializable]
		internal class PersistentCall
		{
			public Object target;
			public string methodName;
		}
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) { Add(call); }
		public void RemoveListener(UnityAction call) { Remove(call); }
		public void Invoke()
		{
			InvokePersistent(Type.EmptyTypes, null);
			foreach (UnityAction call in listeners.ToArray()) { call(); }
		}
	}

	[Serializable]
	public abstract class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) { Add(call); }
		public void RemoveListener(UnityAction<T0> call) { Remove(call); }
		public void Invoke(T0 arg0)
		{
			InvokePersistent(new[] { typeof(T0) }, new object[] { arg0 });
			foreach (UnityAction<T0> call in listeners.ToArray()) { call(arg0); }
		}
	}
}

namespace UnityEditor.Events
{
	using UnityEngine.Events;

	/// <summary>The editor's way of setting a persistent listener, as a scene's author does in the inspector.</summary>
	public static class UnityEventTools
	{
		public static void AddPersistentListener(UnityEvent unityEvent, UnityAction call) { unityEvent.AddPersistent(call); }
		public static void AddPersistentListener<T0>(UnityEvent<T0> unityEvent, UnityAction<T0> call) { unityEvent.AddPersistent(call); }
	}
}

// Stand-in for Unity's events (UnityEngine.Events): listeners added in code are kept and called on Invoke; the calls wired in
// the inspector (the editor's UnityEventTools) come first and go with the event when its object is copied, their targets remapped.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	[Serializable]
	public abstract class UnityEventBase
	{
		internal readonly List<Delegate> listeners = new List<Delegate>();
		internal readonly List<Delegate> persistent = new List<Delegate>();
		internal Delegate[] Calls() { return persistent.Concat(listeners).ToArray(); }
		internal void CopyPersistent(UnityEventBase copy, IDictionary<object, object> map)
		{
			object target;
			foreach (Delegate call in persistent) { copy.persistent.Add(call.Target != null && map.TryGetValue(call.Target, out target) ? Delegate.CreateDelegate(call.GetType(), target, call.Method) : call); }
		}
		internal void Add(Delegate call) { if (call != null) { listeners.Add(call); } }
		/// <summary>
		/// Only the last matching listener is removed here. Unity's RemoveListener removes every
		/// runtime listener with the same target and method.
		/// </summary>
		internal void Remove(Delegate call) { int i = listeners.LastIndexOf(call); if (i >= 0) { listeners.RemoveAt(i); } }
		public void RemoveAllListeners() { listeners.Clear(); }
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) { Add(call); }
		public void RemoveListener(UnityAction call) { Remove(call); }
		public void Invoke() { foreach (UnityAction call in Calls()) { call(); } }
	}

	[Serializable]
	public abstract class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) { Add(call); }
		public void RemoveListener(UnityAction<T0> call) { Remove(call); }
		public void Invoke(T0 arg0) { foreach (UnityAction<T0> call in Calls()) { call(arg0); } }
	}
}

namespace UnityEditor.Events
{
	using UnityEngine.Events;

	public static class UnityEventTools
	{
		public static void AddPersistentListener(UnityEvent unityEvent, UnityAction call) { unityEvent.persistent.Add(call); }
		public static void AddPersistentListener<T0>(UnityEvent<T0> unityEvent, UnityAction<T0> call) { unityEvent.persistent.Add(call); }
	}
}

// Stand-in for Unity's events (UnityEngine.Events): listeners added in code are kept and called on Invoke; a copied object's
// listeners on its own components call the copy's components, as persistent calls set in the inspector do.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	[Serializable]
	public abstract class UnityEventBase
	{
		internal readonly List<Delegate> listeners = new List<Delegate>();
		internal void Add(Delegate call) { if (call != null) { listeners.Add(call); } }
		internal void Remove(Delegate call) { int i = listeners.LastIndexOf(call); if (i >= 0) { listeners.RemoveAt(i); } }
		public void RemoveAllListeners() { listeners.Clear(); }
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) { Add(call); }
		public void RemoveListener(UnityAction call) { Remove(call); }
		public void Invoke() { foreach (UnityAction call in listeners.ToArray()) { call(); } }
	}

	[Serializable]
	public abstract class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) { Add(call); }
		public void RemoveListener(UnityAction<T0> call) { Remove(call); }
		public void Invoke(T0 arg0) { foreach (UnityAction<T0> call in listeners.ToArray()) { call(arg0); } }
	}
}

// Stand-in for Unity's events (UnityEngine.Events): listeners added in code are kept and called on Invoke; the calls set in the
// editor (persistent calls: an object and a method of it) are serialized with the event, so a copy of a prefab calls its own copies.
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
		[SerializeField] List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();
		internal void Add(Delegate call) { if (call != null) { listeners.Add(call); } }
		internal void Remove(Delegate call) { int i = listeners.LastIndexOf(call); if (i >= 0) { listeners.RemoveAt(i); } }
		internal void AddPersistent(Delegate call) { m_PersistentCalls.Add(new PersistentCall { target = (Object)call.Target, methodName = call.Method.Name }); }
		public void RemoveAllListeners() { listeners.Clear(); }

		/// <summary>The persistent calls first (those whose object is gone are skipped), then the listeners added in code.</summary>
		internal IEnumerable<T> Calls<T>() where T : Delegate
		{
			return m_PersistentCalls.Where(p => p.target != null)
				.Select(p => (T)Delegate.CreateDelegate(typeof(T), p.target, p.methodName, false, false)).Where(d => d != null)
				.Concat(listeners.Cast<T>()).ToArray();
		}
	}

	[Serializable]
	sealed class PersistentCall
	{
		public Object target;
		public string methodName;
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) { Add(call); }
		public void RemoveListener(UnityAction call) { Remove(call); }
		public void Invoke() { foreach (UnityAction call in Calls<UnityAction>()) { call(); } }
	}

	[Serializable]
	public abstract class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) { Add(call); }
		public void RemoveListener(UnityAction<T0> call) { Remove(call); }
		public void Invoke(T0 arg0) { foreach (UnityAction<T0> call in Calls<UnityAction<T0>>()) { call(arg0); } }
	}
}

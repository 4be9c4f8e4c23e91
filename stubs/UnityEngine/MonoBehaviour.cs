// Stand-in for the Unity engine (MonoBehaviour, coroutines and yield instructions).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Runs coroutines as stacks of nested iterators that the engine resumes in its frame phases,
	/// and keeps Invoke calls as engine timers per behaviour.
	/// </summary>
	public class MonoBehaviour : Behaviour
	{
		internal readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal readonly List<Engine.Timer> invokes = new List<Engine.Timer>();
		public bool useGUILayout { get; set; } = true;

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (routine == null) { throw new NullReferenceException("routine is null"); }
			if (!gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			var c = new Coroutine(this, routine);
			coroutines.Add(c);
			c.Step();
			return c;
		}
		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
		public Coroutine StartCoroutine(string methodName, object value)
		{
			var method = GetType().GetMethod(methodName, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
			return StartCoroutine((IEnumerator)method.Invoke(this, method.GetParameters().Length == 0 ? null : new[] { value }));
		}
		public void StopCoroutine(Coroutine routine) { routine?.Stop(); }
		public void StopCoroutine(IEnumerator routine) { foreach (Coroutine c in coroutines.ToArray()) { if (c.Routine == routine) { c.Stop(); } } }
		public void StopCoroutine(string methodName) { foreach (Coroutine c in coroutines.ToArray()) { if (c.Routine.GetType().Name.Contains("<" + methodName + ">")) { c.Stop(); } } }
		public void StopAllCoroutines() { foreach (Coroutine c in coroutines.ToArray()) { c.Stop(); } }

		public void Invoke(string methodName, float time) { InvokeRepeating(methodName, time, -1); }
		public void InvokeRepeating(string methodName, float time, float repeatRate)
		{
			Engine.Timer timer = null;
			timer = Engine.Invoke(time, () =>
			{
				if (repeatRate < 0) { invokes.Remove(timer); }
				else { timer.Due = Time.time + repeatRate; }
				Engine.Message(this, methodName, null);
			}, this);
			timer.Repeat = repeatRate >= 0;
			invokes.Add(timer);
		}
		public void CancelInvoke() { foreach (Engine.Timer t in invokes.ToArray()) { t.Cancelled = true; } invokes.Clear(); }
		/// <summary>
		/// The name is ignored here, so every pending Invoke of this behaviour is cancelled, unlike
		/// Unity, which cancels only that method's invokes.
		/// </summary>
		public void CancelInvoke(string methodName) { CancelInvoke(); }
		public bool IsInvoking() { return invokes.Count > 0; }
		/// <summary>
		/// The name is ignored here, so this is true while any Invoke is pending, unlike Unity,
		/// which checks that method only.
		/// </summary>
		public bool IsInvoking(string methodName) { return invokes.Count > 0; }
		public static void print(object message) { Debug.Log(message); }
	}

	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		readonly MonoBehaviour owner;
		readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal readonly IEnumerator Routine;
		internal object Waiting;
		internal bool Done;
		// The frame it last yielded in: a "yield return null" goes on in the next frame's update, as Unity's does.
		int yieldFrame = -1;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			this.owner = owner;
			Routine = routine;
			stack.Push(routine);
		}

		internal void Stop() { Done = true; owner.coroutines.Remove(this); }

		/// <summary>Whether the instruction the routine yielded lets it go on in this phase of the frame.</summary>
		internal bool Ready(Engine.Phase phase)
		{
			switch (Waiting)
			{
				case null: return phase == Engine.Phase.Update && Time.frameCount > yieldFrame;
				case WaitForEndOfFrame _: return phase == Engine.Phase.EndOfFrame;
				case WaitForFixedUpdate _: return phase == Engine.Phase.FixedUpdate;
				case WaitForSeconds w: return phase == Engine.Phase.Update && Time.time >= w.Due;
				case WaitForSecondsRealtime w: return phase == Engine.Phase.Update && !w.keepWaiting;
				case CustomYieldInstruction c: return phase == Engine.Phase.Update && !c.keepWaiting;
				case Coroutine c: return phase == Engine.Phase.Update && c.Done;
				case AsyncOperation a: return phase == Engine.Phase.Update && a.isDone;
				default: return phase == Engine.Phase.Update;
			}
		}

		internal void Step()
		{
			while (!Done)
			{
				IEnumerator top = stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e)
				{
					Debug.LogException(e);
					Stop();
					return;
				}
				if (!more)
				{
					stack.Pop();
					if (stack.Count == 0) { Stop(); return; }
					continue;
				}
				object current = top.Current;
				if (current is IEnumerator nested) { stack.Push(nested); continue; }
				if (current is WaitForSeconds w) { w.Due = Time.time + w.Seconds; }
				Waiting = current;
				yieldFrame = Time.frameCount;
				return;
			}
		}
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float Seconds;
		internal float Due;
		public WaitForSeconds(float seconds) { Seconds = seconds; }
	}
	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class WaitForFixedUpdate : YieldInstruction { }

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public virtual void Reset() { }
	}
	public sealed class WaitForSecondsRealtime : CustomYieldInstruction
	{
		readonly float due;
		public WaitForSecondsRealtime(float time) { due = Time.realtimeSinceStartup + time; }
		public override bool keepWaiting { get { return Time.realtimeSinceStartup < due; } }
	}
	public sealed class WaitUntil : CustomYieldInstruction
	{
		readonly Func<bool> predicate;
		public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
		public override bool keepWaiting { get { return !predicate(); } }
	}
	public sealed class WaitWhile : CustomYieldInstruction
	{
		readonly Func<bool> predicate;
		public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
		public override bool keepWaiting { get { return predicate(); } }
	}

	public class AsyncOperation : YieldInstruction
	{
		public event Action<AsyncOperation> completed;
		public bool isDone { get; internal set; }
		/// <summary>
		/// Progress is only 0 or 1 in this stub, unlike Unity, where it rises through fractions
		/// between 0 and 1 while the operation runs.
		/// </summary>
		public float progress { get { return isDone ? 1 : 0; } }
		public bool allowSceneActivation { get; set; } = true;
		public int priority { get; set; }
		internal void Complete() { isDone = true; completed?.Invoke(this); }
	}
}

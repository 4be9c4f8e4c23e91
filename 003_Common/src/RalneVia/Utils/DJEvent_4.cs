/*
 * Four-argument form of DJEvent. While the subscriber list is being walked, subscription changes
 * go into toAdd and toRemove and are merged by FlushChanges at the end of each fire. Handlers
 * added mid-fire are not called until the next fire. FireSlowSafe additionally shields the loop
 * from null entries and from exceptions.
 */
using System;
using System.Collections.Generic;
using RalneVia.DJLogging;

namespace RalneVia.Utils
{
	public class DJEvent<T1, T2, T3, T4>
	{
		/// <summary>
		/// Publicly writable. Forcing it true makes all subscription changes queue until a fire
		/// finishes.
		/// </summary>
		public bool iterating;
		/// <summary>
		/// Ordered list with duplicates permitted. Remove deletes one copy, and removing a missing
		/// callback has no effect.
		/// </summary>
		private List<Action<T1, T2, T3, T4>> subscribers = new List<Action<T1, T2, T3, T4>>();
		private List<Action<T1, T2, T3, T4>> toAdd       = new List<Action<T1, T2, T3, T4>>();
		private List<Action<T1, T2, T3, T4>> toRemove    = new List<Action<T1, T2, T3, T4>>();

		public static DJEvent<T1, T2, T3, T4> operator +(DJEvent<T1, T2, T3, T4> djEvent, Action<T1, T2, T3, T4> action)
		{
			djEvent.Add(action);
			return djEvent;
		}

		public static DJEvent<T1, T2, T3, T4> operator -(DJEvent<T1, T2, T3, T4> djEvent, Action<T1, T2, T3, T4> action)
		{
			djEvent.Remove(action);
			return djEvent;
		}

		public void Add(Action<T1, T2, T3, T4> callback)
		{
			if (iterating)
			{
				toAdd.Add(callback);
				return;
			}

			subscribers.Add(callback);
		}

		public void Remove(Action<T1, T2, T3, T4> callback)
		{
			if (iterating)
			{
				toRemove.Add(callback);
				return;
			}

			subscribers.Remove(callback);
		}

		/// <summary>
		/// Clears the live list immediately but keeps queued adds and removes.
		/// </summary>
		public void Clear()
		{
			subscribers.Clear();
		}

		private void FlushChanges()
		{
			DJLog.Assert(!iterating, "FlushChanges() was called while iterating.");

			// Adds, then removes. A handler that is both added and removed during a single fire,
			// and was not already present, is not kept.
			for (int i = 0; i < toAdd.Count; i++)
			{
				this.subscribers.Add(this.toAdd[i]);
			}

			for (int i = 0; i < toRemove.Count; i++)
			{
				this.subscribers.Remove(this.toRemove[i]);
			}

			toAdd.Clear();
			toRemove.Clear();
		}

		/// <summary>
		/// Walks the list by index, which the queues keep unchanged during the walk. Handler
		/// exceptions are not caught here.
		/// </summary>
		public void Fire(T1 t1, T2 t2, T3 t3, T4 t4)
		{
			iterating = true;
			for (int i = 0; i < subscribers.Count; i++)
			{
				var handler = subscribers[i];
				handler(t1, t2, t3, t4);
			}

			iterating = false;

			FlushChanges();
		}

		/// <summary>
		/// Logs and skips null handlers, and logs each thrown exception, so every remaining
		/// subscriber still runs.
		/// </summary>
		public void FireSlowSafe(T1 t1, T2 t2, T3 t3, T4 t4)
		{
			iterating = true;
			for (int i = 0; i < subscribers.Count; i++)
			{
				var handler = subscribers[i];

				if (handler == null)
				{
					DJLog.LogError("Null subscriber in event! Continuing safely, but please investigate this. Somebody probably forgot to unsubscribe in OnDisable() or OnDestroy()");
					continue;
				}

				try
				{
					handler(t1, t2, t3, t4);
				}
				catch (Exception e)
				{
					DJLog.LogError("Exception during safe fire of event:\n%", e);
				}
			}

			iterating = false;

			FlushChanges();
		}
	}
}

/*
 * Parameterless event whose subscriber list can be changed by handlers while it fires. Add and
 * Remove act on the list directly when idle. During Fire or FireSlowSafe they are queued in toAdd
 * and toRemove, and FlushChanges applies them once the loop ends. A callback added during a fire
 * is therefore not called in that same fire. Fire calls handlers in subscription order and lets
 * exceptions escape. FireSlowSafe skips null entries and logs each handler exception, then carries
 * on.
 */
using System;
using System.Collections.Generic;
using RalneVia.DJLogging;

namespace RalneVia.Utils
{
	public class DJEvent
	{
		/// <summary>
		/// Duplicates are allowed, so one callback added twice runs twice. Remove takes out only
		/// its first occurrence, and removing an absent callback does nothing.
		/// </summary>
		private List<Action> subscribers = new List<Action>();
		private List<Action> toAdd       = new List<Action>();
		private List<Action> toRemove    = new List<Action>();
		private bool         iterating;

		public static DJEvent operator +(DJEvent djEvent, Action action)
		{
			djEvent.Add(action);
			return djEvent;
		}

		public static DJEvent operator -(DJEvent djEvent, Action action)
		{
			djEvent.Remove(action);
			return djEvent;
		}

		public void Add(Action callback)
		{
			if (iterating)
			{
				toAdd.Add(callback);
				return;
			}

			subscribers.Add(callback);
		}

		public void Remove(Action callback)
		{
			if (iterating)
			{
				toRemove.Add(callback);
				return;
			}

			subscribers.Remove(callback);
		}

		/// <summary>
		/// Not deferred and does not touch the pending queues, so queued adds still land at the
		/// next flush.
		/// </summary>
		public void Clear()
		{
			subscribers.Clear();
		}

		private void FlushChanges()
		{
			DJLog.Assert(!iterating, "FlushChanges() was called while iterating.");

			// Adds are applied before removes. A callback that is not yet subscribed and is added
			// and then removed during one fire ends up absent.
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

		public void Fire()
		{
			iterating = true;
			for (int i = 0; i < subscribers.Count; i++)
			{
				var handler = subscribers[i];
				handler();
			}

			iterating = false;

			FlushChanges();
		}

		public void FireSlowSafe()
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
					handler();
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

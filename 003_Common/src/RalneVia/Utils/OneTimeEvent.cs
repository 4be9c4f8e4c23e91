/*
 * Events that fire at most once and remember that they fired. Subscribers waiting before the fire
 * are held in a DJEvent and called by Fire or FireSlowSafe. Anyone subscribing afterwards is
 * called at once instead of being stored. The generic form also keeps the fired value and passes
 * it to late subscribers. Later fire calls are ignored.
 */
using System;

namespace RalneVia.Utils
{
	public class OneTimeEvent
	{
		private DJEvent evt = new DJEvent();

		public bool Fired {
			get;
			private set;
		}

		/// <summary>
		/// After firing, the handler runs immediately and is not stored, so removing it later is
		/// harmless. Fired is set before the handlers run, so handlers added during the fire also
		/// run at once.
		/// </summary>
		public event Action Event {
			add
			{
				if (Fired)
				{
					value();
					return;
				}

				evt += value;
			}
			remove
			{
				evt -= value;
			}
		}

		/// <summary>
		/// Routed through Event so that a late subscriber is invoked immediately rather than
		/// stored.
		/// </summary>
		public static OneTimeEvent operator +(OneTimeEvent oneTimeEvent, Action action)
		{
			oneTimeEvent.Event += action;
			return oneTimeEvent;
		}

		public static OneTimeEvent operator -(OneTimeEvent oneTimeEvent, Action action)
		{
			oneTimeEvent.Event -= action;
			return oneTimeEvent;
		}

		/// <summary>
		/// The early return makes repeat calls no-ops, so subscribers never run twice.
		/// </summary>
		public void Fire()
		{
			if (Fired) return;
			Fired = true;
			evt.Fire();
		}

		public void FireSlowSafe()
		{
			if (Fired) return;
			Fired = true;
			evt.FireSlowSafe();
		}
	}

	/// <summary>
	/// Single-value form. SavedValue keeps the fired argument for subscribers that arrive
	/// afterwards.
	/// </summary>
	public class OneTimeEvent<T>
	{
		private DJEvent<T> evt = new DJEvent<T>();

		public bool Fired {
			get;
			private set;
		}

		public T SavedValue {
			get;
			private set;
		}

		/// <summary>
		/// A late subscriber receives SavedValue straight away and is not added to the DJEvent.
		/// </summary>
		public event Action<T> Event {
			add
			{
				if (Fired)
				{
					value(SavedValue);
					return;
				}

				evt += value;
			}
			remove
			{
				evt -= value;
			}
		}

		public static OneTimeEvent<T> operator +(OneTimeEvent<T> oneTimeEvent, Action<T> action)
		{
			oneTimeEvent.Event += action;
			return oneTimeEvent;
		}

		public static OneTimeEvent<T> operator -(OneTimeEvent<T> oneTimeEvent, Action<T> action)
		{
			oneTimeEvent.Event -= action;
			return oneTimeEvent;
		}

		/// <summary>
		/// A repeat call logs "Already fired!" and keeps the first value. FireSlowSafe below
		/// ignores repeats silently.
		/// </summary>
		public void Fire(T value)
		{
			if (Fired)
			{
				UnityEngine.Debug.Log("Already fired!");
				return;
			}

			// Fired and SavedValue are set before the handlers run, so anything subscribing during
			// the fire already sees the final value.
			Fired      = true;
			SavedValue = value;
			evt.Fire(value);
		}

		public void FireSlowSafe(T value)
		{
			if (Fired) return;
			Fired      = true;
			SavedValue = value;
			evt.FireSlowSafe(value);
		}
	}
}

using System;

namespace RalneVia.Utils
{
	/// <summary>
	/// This is a one-time event that can fire multiple times. The first time it is fired,
	/// ALL SUBSCRIBERS ARE FIRED. If you subscribe to an event that is already fired, your call back will
	/// be called automatically with the fired parameter.
	/// </summary>
	public class CachedEvent<T>
	{
		private T savedValue;

		public bool Fired {
			get;
			private set;
		}

		private event Action<T> evt;

		/// <summary>
		/// A late subscriber is called at once with the latest value and is still added. Later Fire
		/// calls reach it too.
		/// </summary>
		public event Action<T> Event {
			add
			{
				if (Fired)
				{
					// If this throws, the handler is never added.
					value(savedValue);
				}

				evt += value;
			}
			remove
			{
				evt -= value;
			}
		}

		public void Fire(T value)
		{
			Fired      = true;
			// Each Fire replaces the saved value, so late subscribers get the most recent one.
			savedValue = value;
			if (evt != null) evt(value);
		}
	}
}

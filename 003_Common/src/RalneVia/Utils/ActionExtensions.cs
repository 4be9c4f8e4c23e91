/*
 * Null-tolerant invoke helpers for Action delegates with zero to four arguments. Fire calls the
 * delegate directly, so the first handler that throws stops the rest. FireSlowSafe walks the
 * invocation list and calls each handler separately through reflection, catching and logging each
 * failure so the remaining handlers still run. LogFireError formats the failing target, method and
 * arguments, and guards itself against exceptions from that formatting.
 */
using System;

namespace RalneVia.Utils
{
	public static class ActionExtensions
	{
		/// <summary>
		/// A null delegate means no subscribers and is silently ignored.
		/// </summary>
		public static void Fire(this Action action)
		{
			if (action != null) action.Invoke();
		}

		public static void FireSlowSafe(this Action action)
		{
			if (action != null)
			{
				// Splitting the multicast delegate into its handlers lets a failure in one handler
				// be isolated from the others.
				Delegate[] invocationList = action.GetInvocationList();
				for (int i = 0; i < invocationList.Length; i++)
				{
					var handler = invocationList[i];
					try
					{
						// MethodInfo.Invoke wraps anything the handler throws in a
						// TargetInvocationException, so the logged exception is that wrapper with
						// the real error as its inner exception.
						handler.Method.Invoke(handler.Target, null);
					}
					catch (Exception e)
					{
						LogFireError(handler, null, e);
					}
				}
			}
		}

		public static void Fire<T1>(this Action<T1> action, T1 t1)
		{
			if (action != null) action.Invoke(t1);
		}

		public static void FireSlowSafe<T1>(this Action<T1> action, T1 t1)
		{
			if (action != null)
			{
				Delegate[] invocationList = action.GetInvocationList();
				// One argument array is built per call and shared by every handler in the loop.
				object[] parameters       = { t1 };

				for (int i = 0; i < invocationList.Length; i++)
				{
					var handler = invocationList[i];
					try
					{
						handler.Method.Invoke(handler.Target, parameters);
					}
					catch (Exception e)
					{
						LogFireError(handler, parameters, e);
					}
				}
			}
		}

		public static void Fire<T1, T2>(this Action<T1, T2> action, T1 t1, T2 t2)
		{
			if (action != null) action.Invoke(t1, t2);
		}

		public static void FireSlowSafe<T1, T2>(this Action<T1, T2> action, T1 t1, T2 t2)
		{
			if (action != null)
			{
				Delegate[] invocationList = action.GetInvocationList();
				object[] parameters       = {t1, t2};

				for (int i = 0; i < invocationList.Length; i++)
				{
					var handler = invocationList[i];
					try
					{
						handler.Method.Invoke(handler.Target, parameters);
					}
					catch (Exception e)
					{
						LogFireError(handler, parameters, e);
					}
				}
			}
		}

		public static void Fire<T1, T2, T3>(this Action<T1, T2, T3> action, T1 t1, T2 t2, T3 t3)
		{
			if (action != null) action.Invoke(t1, t2, t3);
		}

		public static void FireSlowSafe<T1, T2, T3>(this Action<T1, T2, T3> action, T1 t1, T2 t2, T3 t3)
		{
			if (action != null)
			{
				Delegate[] invocationList = action.GetInvocationList();
				object[] parameters       = {t1, t2, t3};

				for (int i = 0; i < invocationList.Length; i++)
				{
					var handler = invocationList[i];
					try
					{
						handler.Method.Invoke(handler.Target, parameters);
					}
					catch (Exception e)
					{
						LogFireError(handler, parameters, e);
					}
				}
			}
		}

		public static void Fire<T1, T2, T3, T4>(this Action<T1, T2, T3, T4> action, T1 t1, T2 t2, T3 t3, T4 t4)
		{
			if (action != null) action.Invoke(t1, t2, t3, t4);
		}

		public static void FireSlowSafe<T1, T2, T3, T4>(this Action<T1, T2, T3, T4> action, T1 t1, T2 t2, T3 t3, T4 t4)
		{
			if (action != null)
			{
				Delegate[] invocationList = action.GetInvocationList();
				object[] parameters       = {t1, t2, t3, t4};

				for (int i = 0; i < invocationList.Length; i++)
				{
					var handler = invocationList[i];
					try
					{
						handler.Method.Invoke(handler.Target, parameters);
					}
					catch (Exception e)
					{
						LogFireError(handler, parameters, e);
					}
				}
			}
		}

		/// <summary>
		/// Logs one handler failure. An empty or null parameter array gives an empty PARAMS field.
		/// Otherwise the arguments are joined with StringSeparate, for example "3, True".
		/// </summary>
		private static void LogFireError(Delegate handler, object[] parameters, Exception exception)
		{
			try
			{
				string paramsString = "???";
				if (parameters == null || parameters.Length == 0)
				{
					paramsString = "";
				}
				else
				{
					paramsString = parameters.StringSeparate();
				}

				DJLogging.DJLog.LogError(
					"Error while firing event!\n   OBJECT:%\n   METHOD:%\n   PARAMS:%\n   %",
					handler.Target,
					handler.Method,
					paramsString,
					exception);
			}
			catch (Exception e)
			{
				// Reached only if building or writing the first log entry throws. Both the
				// logger's exception and the original one are passed along so neither is lost.
				DJLogging.DJLog.LogError(
					"THIS IS REALLY BAD! Error Logger threw an exception! Logger Exception: %\n\n\nException we were trying to log:",
					e,
					exception);
			}
		}
	}
}

using Assets.Scripts.Nodes;
using Assets.Scripts.Utilities;
using System;
using System.Reflection;

namespace ZALNOZA.ZALROVIO.Internal
{
	/// <summary>
	/// Establishes support for a delayed ActionAdapter
	/// </summary>
	public sealed class DelayedActionAdapter : ActionAdapter
	{
		/// <summary>
		/// The amount of time the invocation is delayed
		/// </summary>
		private readonly float _delay;

		/// <summary>
		/// Creates a delayed default ActionAdapter
		/// </summary>
		public DelayedActionAdapter() { }
		/// <summary>
		/// Creates a delayed ActionAdapter using a supplied Action
		/// </summary>
		/// <param name="del">Delegate</param>
		/// <param name="delay">Delay Time</param>
		public DelayedActionAdapter(Action del, float delay) : base(del)
		{
			// _delay is readonly, so each instance has one fixed delay. The parameterless
			// constructor leaves it at the float default of 0.
			_delay = delay;
		}

		/// <summary>
		/// Creates a delayed ActionAdapter using a supplied Object and MethodInfo
		/// </summary>
		/// <param name="obj">Object associated with Delegate</param>
		/// <param name="methodInfo">Method Info associated with Delegate</param>
		/// <param name="delay">Delay Time</param>
		public DelayedActionAdapter(object obj, MethodInfo methodInfo, float delay) : base(obj, methodInfo)
		{
			_delay = delay;
		}

		/// <summary>
		/// Invokes the Action Delegate
		/// </summary>
		public sealed override void Invoke()
		{
			// The base.Invoke method group binds to ActionAdapter's implementation non-virtually,
			// so the scheduled call runs the delegate itself. Passing Invoke here instead would
			// resolve to this override and schedule itself again on every firing, never reaching
			// the delegate.
			TaskScheduler.Instance.Wait(_delay, base.Invoke);
		}
	}

	/// <summary>
	/// Establishes support for a delayed ActionAdapter
	/// </summary>
	public sealed class DelayedActionAdapter<T> : ActionAdapter<T>
	{
		/// <summary>
		/// The amount of time the invocation is delayed
		/// </summary>
		private readonly float _delay;

		/// <summary>
		/// Creates a delayed default ActionAdapter
		/// </summary>
		public DelayedActionAdapter() { }
		/// <summary>
		/// Creates a delayed ActionAdapter using a supplied Action
		/// </summary>
		/// <param name="del">Delegate</param>
		/// <param name="delay">Delay Time</param>
		public DelayedActionAdapter(Action<T> del, float delay) : base(del)
		{
			_delay = delay;
		}

		/// <summary>
		/// Creates a delayed ActionAdapter using a supplied Object and MethodInfo
		/// </summary>
		/// <param name="obj">Object associated with Delegate</param>
		/// <param name="methodInfo">Method Info associated with Delegate</param>
		/// <param name="delay">Delay Time</param>
		public DelayedActionAdapter(object obj, MethodInfo methodInfo, float delay) : base(obj, methodInfo)
		{
			_delay = delay;
		}

		/// <summary>
		/// Creates a delayed ActionAdapter using a supplied Object and PropertyInfo
		/// </summary>
		/// <param name="obj">Object associated with Delegate</param>
		/// <param name="propertyInfo">Property Info associated with Delegate</param>
		/// <param name="delay">Delay Time</param>
		public DelayedActionAdapter(object obj, PropertyInfo propertyInfo, float delay) : base(obj, propertyInfo)
		{
			_delay = delay;
		}

		/// <summary>
		/// Creates a delayed ActionAdapter using a supplied Object and FieldInfo
		/// </summary>
		/// <param name="obj">Object associated with Delegate</param>
		/// <param name="fieldInfo">Field Info associated with Delegate</param>
		/// <param name="delay">Delay Time</param>
		public DelayedActionAdapter(object obj, FieldInfo fieldInfo, float delay) : base(obj, fieldInfo)
		{
			_delay = delay;
		}

		/// <summary>
		/// Creates a delayed ActionAdapter using a supplied Object and MemberInfo
		/// </summary>
		/// <param name="obj">Object associated with Delegate</param>
		/// <param name="memberInfo">Member Info associated with Delegate</param>
		/// <param name="delay">Delay Time</param>
		public DelayedActionAdapter(object obj, MemberInfo memberInfo, float delay) : base(obj, memberInfo)
		{
			_delay = delay;
		}

		/// <summary>
		/// Invokes the Action Delegate
		/// </summary>
		public sealed override void Invoke(T arg)
		{
			// The argument received now is handed to the scheduler together with base.Invoke. For
			// a value-type T this is a copy taken at call time. Using base rather than this keeps
			// the scheduled call from re-entering this override.
			TaskScheduler.Instance.Wait(_delay, base.Invoke, arg);
		}
	}

	/// <summary>
	/// Establishes support for a delayed ActionAdapter
	/// </summary>
	public sealed class DelayedActionAdapter<T1, T2> : ActionAdapter<T1, T2>
	{
		/// <summary>
		/// The amount of time the invocation is delayed
		/// </summary>
		private readonly float _delay;

		/// <summary>
		/// Creates a delayed default ActionAdapter
		/// </summary>
		public DelayedActionAdapter() { }
		/// <summary>
		/// Creates a delayed ActionAdapter using a supplied Action
		/// </summary>
		/// <param name="del">Delegate</param>
		/// <param name="delay">Delay Time</param>
		public DelayedActionAdapter(Action<T1, T2> del, float delay) : base(del)
		{
			_delay = delay;
		}

		/// <summary>
		/// Creates a delayed ActionAdapter using a supplied Object and MethodInfo
		/// </summary>
		/// <param name="obj">Object associated with Delegate</param>
		/// <param name="methodInfo">Method Info associated with Delegate</param>
		/// <param name="delay">Delay Time</param>
		public DelayedActionAdapter(object obj, MethodInfo methodInfo, float delay) : base(obj, methodInfo)
		{
			_delay = delay;
		}

		/// <summary>
		/// Invokes the Action Delegate
		/// </summary>
		public sealed override void Invoke(T1 arg1, T2 arg2)
		{
			// Both arguments go to the scheduler in parameter order. The target is the base
			// method, so the delay is applied once per call, not repeatedly.
			TaskScheduler.Instance.Wait(_delay, base.Invoke, arg1, arg2);
		}
	}

	/// <summary>
	/// Establishes support for a delayed ActionAdapter
	/// </summary>
	public sealed class DelayedActionAdapter<T1, T2, T3> : ActionAdapter<T1, T2, T3>
	{
		/// <summary>
		/// The amount of time the invocation is delayed
		/// </summary>
		private readonly float _delay;

		/// <summary>
		/// Creates a delayed default ActionAdapter
		/// </summary>
		public DelayedActionAdapter() { }
		/// <summary>
		/// Creates a delayed ActionAdapter using a supplied Action
		/// </summary>
		/// <param name="del">Delegate</param>
		/// <param name="delay">Delay Time</param>
		public DelayedActionAdapter(Action<T1, T2, T3> del, float delay) : base(del)
		{
			_delay = delay;
		}

		/// <summary>
		/// Creates a delayed ActionAdapter using a supplied Object and MethodInfo
		/// </summary>
		/// <param name="obj">Object associated with Delegate</param>
		/// <param name="methodInfo">Method Info associated with Delegate</param>
		/// <param name="delay">Delay Time</param>
		public DelayedActionAdapter(object obj, MethodInfo methodInfo, float delay) : base(obj, methodInfo)
		{
			_delay = delay;
		}

		/// <summary>
		/// Invokes the Action Delegate
		/// </summary>
		public sealed override void Invoke(T1 arg1, T2 arg2, T3 arg3)
		{
			// Same pattern with three arguments. The delay is applied here and the base method
			// performs the actual delegate call.
			TaskScheduler.Instance.Wait(_delay, base.Invoke, arg1, arg2, arg3);
		}
	}

	/// <summary>
	/// Establishes support for a delayed ActionAdapter
	/// </summary>
	public sealed class DelayedActionAdapter<T1, T2, T3, T4> : ActionAdapter<T1, T2, T3, T4>
	{
		/// <summary>
		/// The amount of time the invocation is delayed
		/// </summary>
		private readonly float _delay;

		/// <summary>
		/// Creates a delayed default ActionAdapter
		/// </summary>
		public DelayedActionAdapter() { }
		/// <summary>
		/// Creates a delayed ActionAdapter using a supplied Action
		/// </summary>
		/// <param name="del">Delegate</param>
		/// <param name="delay">Delay Time</param>
		public DelayedActionAdapter(Action<T1, T2, T3, T4> del, float delay) : base(del)
		{
			_delay = delay;
		}

		/// <summary>
		/// Creates a delayed ActionAdapter using a supplied Object and MethodInfo
		/// </summary>
		/// <param name="obj">Object associated with Delegate</param>
		/// <param name="methodInfo">Method Info associated with Delegate</param>
		/// <param name="delay">Delay Time</param>
		public DelayedActionAdapter(object obj, MethodInfo methodInfo, float delay) : base(obj, methodInfo)
		{
			_delay = delay;
		}

		/// <summary>
		/// Invokes the Action Delegate
		/// </summary>
		public sealed override void Invoke(T1 arg1, T2 arg2, T3 arg3, T4 arg4)
		{
			// Same pattern with four arguments, passed on in declaration order.
			TaskScheduler.Instance.Wait(_delay, base.Invoke, arg1, arg2, arg3, arg4);
		}
	}

	/// <summary>
	/// Establishes support for a delayed cached ActionAdapter
	/// </summary>
	public sealed class DelayedCachedActionAdapter : CachedActionAdapter
	{
		/// <summary>
		/// The amount of time the invocation is delayed
		/// </summary>
		private readonly float _delay;

		/// <summary>
		/// Creates a delayed cached default ActionAdapter
		/// </summary>
		[Preserve]
		public DelayedCachedActionAdapter() { }

		/// <summary>
		/// Creates a delayed cached ActionAdapter using a supplied Action
		/// </summary>
		/// <param name="del">Delegate</param>
		/// <param name="delay">Delay Time</param>
		[Preserve]
		public DelayedCachedActionAdapter(Action del, float delay) : base(del)
		{
			// The delegate is handed to the base constructor first, and only the delay is kept in
			// this class.
			_delay = delay;
		}

		/// <summary>
		/// Creates delayed cached default ActionAdapter using a supplied Object and MethodInfo
		/// </summary>
		/// <param name="obj">Object associated with Delegate</param>
		/// <param name="methodInfo">Method Info associated with Delegate</param>
		/// <param name="delay">Delay Time</param>
		[Preserve]
		public DelayedCachedActionAdapter(object obj, MethodInfo methodInfo, float delay) : base(obj, methodInfo)
		{
			_delay = delay;
		}

		/// <summary>
		/// Invokes the Action Delegate
		/// </summary>
		public sealed override void Invoke()
		{
			// Cached adapters take no call-time arguments. base.Invoke() uses whatever the base
			// constructor stored, so only the method and the delay are handed to the scheduler.
			TaskScheduler.Instance.Wait(_delay, base.Invoke);
		}
	}

	/// <summary>
	/// Establishes support for a delayed cached ActionAdapter
	/// </summary>
	public sealed class DelayedCachedActionAdapter<T> : CachedActionAdapter<T>
	{
		/// <summary>
		/// The amount of time the invocation is delayed
		/// </summary>
		private readonly float _delay;

		/// <summary>
		/// Creates a delayed default ActionAdapter
		/// </summary>
		public DelayedCachedActionAdapter() { }

		/// <summary>
		/// Creates a delayed ActionAdapter using a supplied Action
		/// </summary>
		/// <param name="del">Delegate</param>
		/// <param name="delay">Delay Time</param>
		/// <param name="arg">First argument</param>
		[Preserve]
		public DelayedCachedActionAdapter(Action<T> del, float delay, T arg) : base(del, arg)
		{
			// The argument is stored by the CachedActionAdapter<T> base, not here. This class adds
			// only the delay.
			_delay = delay;
		}

		/// <summary>
		/// Creates a delayed ActionAdapter using a supplied Object and MethodInfo
		/// </summary>
		/// <param name="obj">Object associated with Delegate</param>
		/// <param name="methodInfo">Method Info associated with Delegate</param>
		/// <param name="delay">Delay Time</param>
		/// <param name="arg">First argument</param>
		[Preserve]
		public DelayedCachedActionAdapter(object obj, MethodInfo methodInfo, float delay, T arg) : base(obj, methodInfo, arg)
		{
			_delay = delay;
		}

		/// <summary>
		/// Creates a delayed ActionAdapter using a supplied Object and PropertyInfo
		/// </summary>
		/// <param name="obj">Object associated with Delegate</param>
		/// <param name="propertyInfo">Property Info associated with Delegate</param>
		/// <param name="delay">Delay Time</param>
		/// <param name="arg">First argument</param>
		[Preserve]
		public DelayedCachedActionAdapter(object obj, PropertyInfo propertyInfo, float delay, T arg) : base(obj, propertyInfo, arg)
		{
			_delay = delay;
		}

		/// <summary>
		/// Creates a delayed ActionAdapter using a supplied Object and FieldInfo
		/// </summary>
		/// <param name="obj">Object associated with Delegate</param>
		/// <param name="fieldInfo">Field Info associated with Delegate</param>
		/// <param name="delay">Delay Time</param>
		/// <param name="arg">First argument</param>
		[Preserve]
		public DelayedCachedActionAdapter(object obj, FieldInfo fieldInfo, float delay, T arg) : base(obj, fieldInfo, arg)
		{
			_delay = delay;
		}

		/// <summary>
		/// Creates a delayed ActionAdapter using a supplied Object and MemberInfo
		/// </summary>
		/// <param name="obj">Object associated with Delegate</param>
		/// <param name="memberInfo">Member Info associated with Delegate</param>
		/// <param name="delay">Delay Time</param>
		/// <param name="arg">First argument</param>
		[Preserve]
		public DelayedCachedActionAdapter(object obj, MemberInfo memberInfo, float delay, T arg) : base(obj, memberInfo, arg)
		{
			_delay = delay;
		}

		/// <summary>
		/// Invokes the Action Delegate using the cached argument
		/// </summary>
		public sealed override void Invoke()
		{
			// Nothing is captured at call time: the scheduled base.Invoke() supplies the argument
			// given at construction. Calling base avoids rescheduling through this override.
			TaskScheduler.Instance.Wait(_delay, base.Invoke);
		}
	}

	/// <summary>
	/// Establishes support for a delayed cached ActionAdapter
	/// </summary>
	public sealed class DelayedCachedActionAdapter<T1, T2> : CachedActionAdapter<T1, T2>
	{
		/// <summary>
		/// The amount of time the invocation is delayed
		/// </summary>
		private readonly float _delay;

		/// <summary>
		/// Creates a delayed default ActionAdapter
		/// </summary>
		[Preserve]
		public DelayedCachedActionAdapter() { }
		/// <summary>
		/// Creates a delayed ActionAdapter using a supplied Action
		/// </summary>
		/// <param name="del">Delegate</param>
		/// <param name="delay">Delay Time</param>
		/// <param name="arg1">First Argument</param>
		/// <param name="arg2">Second Argument</param>
		[Preserve]
		public DelayedCachedActionAdapter(Action<T1, T2> del, float delay, T1 arg1, T2 arg2) : base(del, arg1, arg2)
		{
			// arg1 and arg2 go to the base in the same order as its parameters. The base keeps
			// them for every later invocation.
			_delay = delay;
		}

		/// <summary>
		/// Creates a delayed ActionAdapter using a supplied Object and MethodInfo
		/// </summary>
		/// <param name="obj">Object associated with Delegate</param>
		/// <param name="methodInfo">Method Info associated with Delegate</param>
		/// <param name="delay">Delay Time</param>
		/// <param name="arg1">First Argument</param>
		/// <param name="arg2">Second Argument</param>
		[Preserve]
		public DelayedCachedActionAdapter(object obj, MethodInfo methodInfo, float delay, T1 arg1, T2 arg2) : base(obj, methodInfo, arg1, arg2)
		{
			_delay = delay;
		}

		/// <summary>
		/// Invokes the Action Delegate using the cached arguments
		/// </summary>
		public sealed override void Invoke()
		{
			// Each call schedules one more delayed run with the same cached pair. Calling Invoke
			// twice queues two runs rather than replacing the first.
			TaskScheduler.Instance.Wait(_delay, base.Invoke);
		}
	}

	/// <summary>
	/// Establishes support for a delayed cached ActionAdapter
	/// </summary>
	public sealed class DelayedCachedActionAdapter<T1, T2, T3> : CachedActionAdapter<T1, T2, T3>
	{
		/// <summary>
		/// The amount of time the invocation is delayed
		/// </summary>
		private readonly float _delay;

		/// <summary>
		/// Creates a delayed default ActionAdapter
		/// </summary>
		[Preserve]
		public DelayedCachedActionAdapter() { }
		/// <summary>
		/// Creates a delayed ActionAdapter using a supplied Action
		/// </summary>
		/// <param name="del">Delegate</param>
		/// <param name="delay">Delay Time</param>
		/// <param name="arg1">First Argument</param>
		/// <param name="arg2">Second Argument</param>
		/// <param name="arg3">Third Argument</param>
		[Preserve]
		public DelayedCachedActionAdapter(Action<T1, T2, T3> del, float delay, T1 arg1, T2 arg2, T3 arg3) : base(del, arg1, arg2, arg3)
		{
			_delay = delay;
		}

		/// <summary>
		/// Creates a delayed ActionAdapter using a supplied Object and MethodInfo
		/// </summary>
		/// <param name="obj">Object associated with Delegate</param>
		/// <param name="methodInfo">Method Info associated with Delegate</param>
		/// <param name="delay">Delay Time</param>
		/// <param name="arg1">First Argument</param>
		/// <param name="arg2">Second Argument</param>
		/// <param name="arg3">Third Argument</param>
		[Preserve]
		public DelayedCachedActionAdapter(object obj, MethodInfo methodInfo, float delay, T1 arg1, T2 arg2, T3 arg3) : base(obj, methodInfo, arg1, arg2, arg3)
		{
			_delay = delay;
		}

		/// <summary>
		/// Invokes the Action Delegate using the cached arguments
		/// </summary>
		public sealed override void Invoke()
		{
			// Same pattern with three cached arguments. Because base.Invoke is parameterless, no
			// values need to be passed to the scheduler here.
			TaskScheduler.Instance.Wait(_delay, base.Invoke);
		}
	}

	/// <summary>
	/// Establishes support for a delayed cached ActionAdapter
	/// </summary>
	public sealed class DelayedCachedActionAdapter<T1, T2, T3, T4> : CachedActionAdapter<T1, T2, T3, T4>
	{
		/// <summary>
		/// The amount of time the invocation is delayed
		/// </summary>
		private readonly float _delay;

		/// <summary>
		/// Creates a delayed default ActionAdapter
		/// </summary>
		[Preserve]
		public DelayedCachedActionAdapter() { }
		/// <summary>
		/// Creates a delayed ActionAdapter using a supplied Action
		/// </summary>
		/// <param name="del">Delegate</param>
		/// <param name="delay">Delay Time</param>
		/// <param name="arg1">First Argument</param>
		/// <param name="arg2">Second Argument</param>
		/// <param name="arg3">Third Argument</param>
		/// <param name="arg4">Fourth Argument</param>
		[Preserve]
		public DelayedCachedActionAdapter(Action<T1, T2, T3, T4> del, float delay, T1 arg1, T2 arg2, T3 arg3, T4 arg4) : base(del, arg1, arg2, arg3, arg4)
		{
			_delay = delay;
		}

		/// <summary>
		/// Creates a delayed ActionAdapter using a supplied Object and MethodInfo
		/// </summary>
		/// <param name="obj">Object associated with Delegate</param>
		/// <param name="methodInfo">Method Info associated with Delegate</param>
		/// <param name="delay">Delay Time</param>
		/// <param name="arg1">First Argument</param>
		/// <param name="arg2">Second Argument</param>
		/// <param name="arg3">Third Argument</param>
		/// <param name="arg4">Fourth Argument</param>
		[Preserve]
		public DelayedCachedActionAdapter(object obj, MethodInfo methodInfo, float delay, T1 arg1, T2 arg2, T3 arg3, T4 arg4) : base(obj, methodInfo, arg1, arg2, arg3, arg4)
		{
			// The delay is kept here, while the object, method and arguments are kept by the base.
			_delay = delay;
		}

		/// <summary>
		/// Invokes the Action Delegate using the cached arguments
		/// </summary>
		public sealed override void Invoke()
		{
			// Same pattern with four cached arguments. Routing through base keeps the delay from
			// being applied again when the scheduled call fires.
			TaskScheduler.Instance.Wait(_delay, base.Invoke);
		}
	}
}

using System;
using System.Linq;
using System.Reflection;
using Assets.Scripts.Utilities;
using RalneVia.DJLogging;
using UnityEngine;

namespace ZALNOZA.ZALROVIO.Internal
{
	/// <summary>
	/// Concrete implementation of Action Delegate adapter
	/// </summary>
	[Preserve]
	public class ActionAdapter : ActionAdapterBase
	{
		#region Private Fields

		/// <summary>
		/// For the no-op default, Target and Method below describe that empty anonymous method, not
		/// a user object.
		/// </summary>
		private readonly Action _delegate;

		#endregion


		#region Constructor

		/// <summary>
		/// Creates an ActionAdapter using a default Action
		/// </summary>
		public ActionAdapter()
		{
			// A no-op body means this adapter holds a null delegate only when one is passed to the
			// next constructor.
			_delegate = delegate { };
		}

		/// <summary>
		/// Creates an ActionAdapter using a supplied Action
		/// </summary>
		/// <param name="del">Delegate</param>
		public ActionAdapter(Action del)
		{
			_delegate = del;
		}

		/// <summary>
		/// Creates an ActionAdapter using a supplied Object and MethodInfo
		/// </summary>
		/// <param name="obj">Object associated with Delegate</param>
		/// <param name="methodInfo">Method Info associated with Delegate</param>
		public ActionAdapter(object obj, MethodInfo methodInfo)
		{
			// Throws ArgumentException unless methodInfo binds to Action with obj as its target,
			// so a method with parameters or a return value is rejected.
			_delegate = (Action)Delegate.CreateDelegate(typeof(Action), obj, methodInfo);
		}



		/// <summary>
		/// Creates an ActionAdapter using a supplied Object and MethodInfo
		/// </summary>
		/// <param name="obj">Object associated with Delegate</param>
		/// <param name="info">Method Info associated with Delegate</param>
		/// <param name="delay"></param>
		/// <returns>New instance of delegate adapter without arguments.</returns>
		public static DelegateAdapter Create(object obj, MethodInfo info, float delay)
		{
			// Near zero Mathf.Approximately is almost an exact comparison: only zero, or a value
			// within a few float epsilons of it, gets the immediate adapter. Any other delay,
			// negative included, picks the delayed type.
			return Mathf.Approximately(delay, 0.0f) ? new ActionAdapter(obj, info) : new DelayedActionAdapter(obj, info, delay);
		}

		/// <summary>
		/// Creates an ActionAdapter using a supplied Object and MethodInfo
		/// </summary>
		/// <param name="obj">Object associated with Delegate</param>
		/// <param name="info">Method Info associated with Delegate</param>
		/// <param name="delay"></param>
		/// <typeparam name="T">Type of argument passed to Action</typeparam>
		/// <returns>New instance of delegate adapter that supports one argument.</returns>
		public static DelegateAdapter Create<T>(object obj, MethodInfo info, float delay)
		{
			// Same zero-delay rule as above; T must match the method's parameter or CreateDelegate
			// in the constructor throws.
			return Mathf.Approximately(delay, 0) ? new ActionAdapter<T>(obj, info) : new DelayedActionAdapter<T>(obj, info, delay);
		}

		/// <summary>
		/// Creates an ActionAdapter using a supplied Object and MethodInfo
		/// </summary>
		/// <param name="obj">Object associated with Delegate</param>
		/// <param name="info">Method Info associated with Delegate</param>
		/// <param name="delay"></param>
		/// <typeparam name="T1">Type of first argument passed to Action</typeparam>
		/// <typeparam name="T2">Type of second argument passed to Action</typeparam>
		/// <returns>New instance of delegate adapter that supports multiple arguments.</returns>
		public static DelegateAdapter Create<T1, T2>(object obj, MethodInfo info, float delay)
		{
			// Same rule; T1 and T2 follow the method's parameter order.
			return Mathf.Approximately(delay, 0) ? new ActionAdapter<T1, T2>(obj, info) : new DelayedActionAdapter<T1, T2>(obj, info, delay);
		}
		/// <summary>
		/// Creates an ActionAdapter using a supplied Object and MethodInfo
		/// </summary>
		/// <param name="obj">Object associated with Delegate</param>
		/// <param name="info">Method Info associated with Delegate</param>
		/// <param name="delay"></param>
		/// <typeparam name="T1">Type of first argument passed to Action</typeparam>
		/// <typeparam name="T2">Type of second argument passed to Action</typeparam>
		/// <typeparam name="T3">Type of third argument passed to Action</typeparam>
		/// <returns>New instance of delegate adapter that supports multiple arguments.</returns>
		public static DelegateAdapter Create<T1, T2, T3>(object obj, MethodInfo info, float delay)
		{
			return Mathf.Approximately(delay, 0) ? new ActionAdapter<T1, T2, T3>(obj, info) : new DelayedActionAdapter<T1, T2, T3>(obj, info, delay);
		}
		/// <summary>
		/// Creates an ActionAdapter using a supplied Object and MethodInfo
		/// </summary>
		/// <param name="obj">Object associated with Delegate</param>
		/// <param name="info">Method Info associated with Delegate</param>
		/// <param name="delay"></param>
		/// <typeparam name="T1">Type of first argument passed to Action</typeparam>
		/// <typeparam name="T2">Type of second argument passed to Action</typeparam>
		/// <typeparam name="T3">Type of third argument passed to Action</typeparam>
		/// <typeparam name="T4">Type of fourth argument passed to Action</typeparam>
		/// <returns>New instance of delegate adapter that supports multiple arguments.</returns>
		public static DelegateAdapter Create<T1, T2, T3, T4>(object obj, MethodInfo info, float delay)
		{
			return Mathf.Approximately(delay, 0) ? new ActionAdapter<T1, T2, T3, T4>(obj, info) : new DelayedActionAdapter<T1, T2, T3, T4>(obj, info, delay);
		}

		/// <summary>
		/// Creates a CachedActionAdapter using a supplied Object and MethodInfo
		/// </summary>
		/// <param name="obj">Object associated with Delegate</param>
		/// <param name="arguments"></param>
		/// <param name="methodInfo">Method Info associated with Delegate</param>
		/// <param name="delay"></param>
		/// <returns>New instance of cached <see cref="CachedActionAdapter"/> or <see cref="CachedActionAdapter{T}"/>, that supports up to four arguments.</returns>
		public static DelegateAdapter Create(object obj, MethodInfo methodInfo, float delay, object[] arguments)
		{
			// arguments must not be null; its length, zero to four, fixes the adapter arity.
			int count = arguments.Length;
			Type adapterType;
			var isDelayed = !Mathf.Approximately(delay, 0f);
			switch (count)
			{
				case 0:
					adapterType = isDelayed ? typeof(DelayedCachedActionAdapter) : typeof(CachedActionAdapter);
					break;
				case 1:
					adapterType = isDelayed ? typeof(DelayedCachedActionAdapter<>) : typeof(CachedActionAdapter<>);
					break;
				case 2:
					adapterType = isDelayed ? typeof(DelayedCachedActionAdapter<,>) : typeof(CachedActionAdapter<,>);
					break;
				case 3:
					adapterType = isDelayed ? typeof(DelayedCachedActionAdapter<,,>) : typeof(CachedActionAdapter<,,>);
					break;
				case 4:
					adapterType = isDelayed ? typeof(DelayedCachedActionAdapter<,,,>) : typeof(CachedActionAdapter<,,,>);
					break;
				// More than four cached values have no adapter type to match.
				default:
					throw new ArgumentOutOfRangeException("Arguments.Length");
			}

			// Type arguments come from each value's runtime type, not the declared parameter, so a
			// string passed for an object parameter yields CachedActionAdapter<string>. A null has
			// no runtime type, so the declared type of the parameter at the same index is used and
			// a warning is logged.
			var genArguments = arguments.Select((x, i) => {
				if (x == null)
				{
					DJLog.LogWarning("Argument null in %, %", obj, methodInfo);
					return methodInfo.GetParameters()[i].ParameterType;
				}
				return x.GetType();
			}).ToArray();

			// The zero-argument types are not generic; MakeGenericType on them would throw
			// InvalidOperationException.
			if (count > 0)
			{
				adapterType = adapterType.MakeGenericType(genArguments);
			}

			return DelegateAdapter.Create<MethodInfo>(adapterType, obj, methodInfo, delay, arguments);
		}



		#endregion

		#region Properties

		/// <summary>
		/// Object w/ Method associated with the Delegate being Adapted
		/// </summary>
		public sealed override object Target
		{
			get { return _delegate.Target; }
		}

		/// <summary>
		/// Method Info associated with the Delegate being Adapted
		/// </summary>
		public sealed override MethodInfo Method
		{
			get { return _delegate.Method; }
		}

		#endregion

		/// <summary>
		/// Invokes the Action Delegate
		/// </summary>
		public virtual void Invoke()
		{
			// When IsInvokable rejects the delegate the call is skipped silently.
			if (_delegate.IsInvokable()) {
				_delegate();
			}
		}

		/// <summary>
		/// Invokes the process behind Action Delegate.
		/// </summary>
		/// <param name="args">Arguments being passed to the delegate method</param>
		/// <returns>Returns result of delegate invocation</returns>
		public override object DynamicInvoke(object[] args)
		{

			// args is ignored and null is returned, since Action takes no arguments and yields no
			// result.
			Invoke();
			return null;
		}
	}

	/// <summary>
	/// Concrete implementation of Action Delegate adapter
	/// </summary>
	/// <typeparam name="T">Type of argument for invoking the delegate.</typeparam>
	public class ActionAdapter<T> : ActionAdapterBase
	{

		#region Private Fields

		private readonly Action<T> _delegate;

		#endregion

		#region Constructors

		/// <summary>
		/// Creates an ActionAdapter using a default Action
		/// </summary>
		public ActionAdapter()
		{
			// An anonymous method with no parameter list converts to any Action type, so the same
			// no-op body fits every arity.
			_delegate = delegate { };
		}

		/// <summary>
		/// Creates an ActionAdapter using a supplied Action
		/// </summary>
		/// <param name="del">Delegate</param>
		public ActionAdapter(Action<T> del)
		{
			_delegate = del;
		}

		/// <summary>
		/// Creates an ActionAdapter using a supplied Object and MethodInfo
		/// </summary>
		/// <param name="obj">Object associated with Delegate</param>
		/// <param name="methodInfo">Method Info associated with Delegate</param>
		public ActionAdapter(object obj, MethodInfo methodInfo)
		{
			// Requires a void method whose single parameter accepts T.
			_delegate = (Action<T>)Delegate.CreateDelegate(typeof(Action<T>), obj, methodInfo);
		}

		/// <summary>
		/// Creates an ActionAdapter using a supplied Object and PropertyInfo
		/// </summary>
		/// <param name="obj">Object associated with Delegate</param>
		/// <param name="propertyInfo">Property Info associated with Delegate</param>
		public ActionAdapter(object obj, PropertyInfo propertyInfo) : this(obj, propertyInfo.GetSetMethod()) { }

		/// <summary>
		/// Creates an ActionAdapter using a supplied Object and FieldInfo
		/// </summary>
		/// <param name="obj">Object associated with Delegate</param>
		/// <param name="fieldInfo">Field Info associated with Delegate</param>
		public ActionAdapter(object obj, FieldInfo fieldInfo)
		{
			// Each call goes through FieldInfo.SetValue, boxing a value-type T. Target and Method
			// then report the lambda's closure, not obj or the field.
			_delegate = x => fieldInfo.SetValue(obj, x);
		}

		/// <summary>
		/// Creates an ActionAdapter using a supplied Object and MemberInfo
		/// </summary>
		/// <param name="obj">Object associated with Delegate</param>
		/// <param name="memberInfo">Member Info associated with Delegate</param>
		public ActionAdapter(object obj, MemberInfo memberInfo)
		{
			// Only fields, properties and methods are accepted; events, constructors and nested
			// types throw.
			switch (memberInfo.MemberType) {
				case MemberTypes.Field:
			        var fieldInfo = (FieldInfo) memberInfo;
			        _delegate = x => fieldInfo.SetValue(obj, x);
			        break;
				case MemberTypes.Property:
			        var propInfo = (PropertyInfo) memberInfo;
			        // GetSetMethod returns only a public setter; without one it returns null and
			        // CreateDelegate throws.
			        var setMethodInfo = propInfo.GetSetMethod();
			        _delegate = (Action<T>)Delegate.CreateDelegate(typeof(Action<T>), obj, setMethodInfo);
			        break;
				case MemberTypes.Method:
			        var methodInfo = (MethodInfo) memberInfo;
			        _delegate = (Action<T>)Delegate.CreateDelegate(typeof(Action<T>), obj, methodInfo);
			        break;
				default:
					throw new Exception("Cannot create a delegate for MemberInfo provided.");
			}
		}

		#endregion

		#region Properties

		/// <summary>
		/// Object w/ Method associated with the Delegate being Adapted
		/// </summary>
		public sealed override object Target
		{
			// Sealed so cached subclasses always report the wrapped delegate.
			get { return _delegate.Target; }
		}

		/// <summary>
		/// Method Info associated with the Delegate being Adapted
		/// </summary>
		public sealed override MethodInfo Method
		{
			get { return _delegate.Method; }
		}

		#endregion

		/// <summary>
		/// Invokes the Action Delegate
		/// </summary>
		/// <param name="arg">Argument, of Type T, being passed to the delegate</param>
		public virtual void Invoke(T arg)
		{
			if (_delegate.IsInvokable()) {
				_delegate.Invoke(arg);
			}
		}

		/// <summary>
		/// Invokes the process behind the Oject's Action Delegate
		/// </summary>
		/// <param name="args">Oject's argument being passed to the delegate method</param>
		/// <returns>Returns result of delegate invocation</returns>
		public override object DynamicInvoke(object[] args)
		{
			var arg = default(T);

			// The cast is wrapped only to log the value first; throw rethrows the original
			// exception with its stack. Unboxing null into a value-type T raises
			// NullReferenceException rather than InvalidCastException.
			try
			{
				arg = (T)args[0];
			}
			catch (Exception)
			{
				DJLog.LogError("Unable to cast " + args[0] + " to " + typeof(T));
				throw;
			}

			Invoke(arg);

			return null;
		}
	}

	/// <summary>
	/// Concrete implementation of Action Delegate Adapter with explicit multi-parameter action signiture.
	/// </summary>
	public class ActionAdapter<T1, T2> : ActionAdapterBase
	{

		#region Private Fields

		private readonly Action<T1, T2> _delegate;

		#endregion

		#region Constructors

		/// <summary>
		/// Creates an ActionAdapter using a default Action
		/// </summary>
		public ActionAdapter()
		{
			_delegate = delegate { };
		}

		/// <summary>
		/// Creates an ActionAdapter using a supplied Action
		/// </summary>
		/// <param name="del">Delegate</param>
		public ActionAdapter(Action<T1, T2> del)
		{
			_delegate = del;
		}

		/// <summary>
		/// Creates an ActionAdapter using a supplied Object and MethodInfo
		/// </summary>
		/// <param name="obj">Object associated with Delegate</param>
		/// <param name="methodInfo">Method Info associated with Delegate</param>
		public ActionAdapter(object obj, MethodInfo methodInfo)
		{
			_delegate = (Action<T1, T2>)Delegate.CreateDelegate(typeof(Action<T1, T2>), obj, methodInfo);
		}

		#endregion

		#region Properties

		/// <summary>
		/// Object w/ Method associated with the Delegate being Adapted
		/// </summary>
		public sealed override object Target
		{
			get { return _delegate.Target; }
		}

		/// <summary>
		/// Method Info associated with the Delegate being Adapted
		/// </summary>
		public sealed override MethodInfo Method
		{
			get { return _delegate.Method; }
		}

		#endregion

		/// <summary>
		/// Invokes the Action Delegate
		/// </summary>
		public virtual void Invoke(T1 arg1, T2 arg2)
		{
			if (_delegate.IsInvokable())
			{
				_delegate(arg1, arg2);
			}
		}


		/// <summary>
		/// Invokes the process behind the Oject's Action Delegate
		/// </summary>
		/// <param name="args">Oject's argument being passed to the delegate method</param>
		/// <returns>Returns result of delegate invocation</returns>
		public override object DynamicInvoke(object[] args)
		{
			// A mismatched entry throws InvalidCastException; entries past the second are ignored.
			var arg1 = (T1)args[0];
			var arg2 = (T2)args[1];

			Invoke(arg1, arg2);

			return null;
		}
	}

	/// <summary>
	/// Concrete implementation of Action Delegate Adapter with explicit multi-parameter action signiture.
	/// </summary>
	public class ActionAdapter<T1, T2, T3> : ActionAdapterBase
	{

		#region Private Fields

		private readonly Action<T1, T2, T3> _delegate;

		#endregion

		#region Constructors

		/// <summary>
		/// Creates an ActionAdapter using a default Action
		/// </summary>
		public ActionAdapter()
		{
			_delegate = delegate { };
		}

		/// <summary>
		/// Creates an ActionAdapter using a supplied Action
		/// </summary>
		/// <param name="del">Delegate</param>
		public ActionAdapter(Action<T1, T2, T3> del)
		{
			_delegate = del;
		}

		/// <summary>
		/// Creates an ActionAdapter using a supplied Object and MethodInfo
		/// </summary>
		/// <param name="obj">Object associated with Delegate</param>
		/// <param name="methodInfo">Method Info associated with Delegate</param>
		public ActionAdapter(object obj, MethodInfo methodInfo)
		{
			_delegate = (Action<T1, T2, T3>)Delegate.CreateDelegate(typeof(Action<T1, T2, T3>), obj, methodInfo);
		}

		#endregion

		#region Properties

		/// <summary>
		/// Object w/ Method associated with the Delegate being Adapted
		/// </summary>
		public sealed override object Target
		{
			get { return _delegate.Target; }
		}

		/// <summary>
		/// Method Info associated with the Delegate being Adapted
		/// </summary>
		public sealed override MethodInfo Method
		{
			get { return _delegate.Method; }
		}

		#endregion

		/// <summary>
		/// Invokes the Action Delegate
		/// </summary>
		public virtual void Invoke(T1 arg1, T2 arg2, T3 arg3)
		{
			if (_delegate.IsInvokable())
			{
				_delegate(arg1, arg2, arg3);
			}
		}


		/// <summary>
		/// Invokes the process behind the Oject's Action Delegate
		/// </summary>
		/// <param name="args">Oject's argument being passed to the delegate method</param>
		/// <returns>Returns result of delegate invocation</returns>
		public override object DynamicInvoke(object[] args)
		{
			// Same casting rule; entries past the third are ignored.
			var arg1 = (T1)args[0];
			var arg2 = (T2)args[1];
			var arg3 = (T3)args[2];

			Invoke(arg1, arg2, arg3);

			return null;
		}
	}

	/// <summary>
	/// Concrete implementation of Action Delegate Adapter with explicit multi-parameter action signiture.
	/// </summary>
	[Preserve]
	public class ActionAdapter<T1, T2, T3, T4> : ActionAdapterBase
	{

		#region Private Fields

		private readonly Action<T1, T2, T3, T4> _delegate;

		#endregion

		#region Constructors

		/// <summary>
		/// Creates an ActionAdapter using a default Action
		/// </summary>
		[Preserve]
		public ActionAdapter()
		{
			_delegate = delegate { };
		}

		/// <summary>
		/// Creates an ActionAdapter using a supplied Action
		/// </summary>
		/// <param name="del">Delegate</param>
		[Preserve]
		public ActionAdapter(Action<T1, T2, T3, T4> del)
		{
			_delegate = del;
		}

		/// <summary>
		/// Creates an ActionAdapter using a supplied Object and MethodInfo
		/// </summary>
		/// <param name="obj">Object associated with Delegate</param>
		/// <param name="methodInfo">Method Info associated with Delegate</param>
		[Preserve]
		public ActionAdapter(object obj, MethodInfo methodInfo)
		{
			_delegate = (Action<T1, T2, T3, T4>)Delegate.CreateDelegate(typeof(Action<T1, T2, T3, T4>), obj, methodInfo);
		}

		#endregion

		#region Properties

		/// <summary>
		/// Object w/ Method associated with the Delegate being Adapted
		/// </summary>
		public sealed override object Target
		{
			get { return _delegate.Target; }
		}

		/// <summary>
		/// Method Info associated with the Delegate being Adapted
		/// </summary>
		public sealed override MethodInfo Method
		{
			get { return _delegate.Method; }
		}

		#endregion

		/// <summary>
		/// Invokes the Action Delegate
		/// </summary>
		public virtual void Invoke(T1 arg1, T2 arg2, T3 arg3, T4 arg4)
		{
			if (_delegate.IsInvokable())
			{
				_delegate(arg1, arg2, arg3, arg4);
			}
		}


		/// <summary>
		/// Invokes the process behind the Oject's Action Delegate
		/// </summary>
		/// <param name="args">Oject's argument being passed to the delegate method</param>
		/// <returns>Returns result of delegate invocation</returns>
		public override object DynamicInvoke(object[] args)
		{
			// Same casting rule; entries past the fourth are ignored.
			var arg1 = (T1)args[0];
			var arg2 = (T2)args[1];
			var arg3 = (T3)args[2];
			var arg4 = (T4)args[3];

			Invoke(arg1, arg2, arg3, arg4);

			return null;
		}
	}


	/// <summary>
	/// Establishes support for a default cached ActionAdapter
	/// </summary>
	[Preserve]
	public class CachedActionAdapter : ActionAdapter
	{

		/// <summary>
		/// Creates a CachedActionAdapter using a default Action
		/// </summary>
		[Preserve]
		public CachedActionAdapter() { }

		/// <summary>
		/// Creates an ActionAdapter using a supplied Action
		/// </summary>
		/// <param name="del">Delegate</param>
		[Preserve]
		public CachedActionAdapter(Action del) : base(del) { }

		/// <summary>
		/// Creates an ActionAdapter using a supplied Object and MethodInfo
		/// </summary>
		/// <param name="obj">Object associated with Delegate</param>
		/// <param name="methodInfo">Method Info associated with Delegate</param>
		[Preserve]
		public CachedActionAdapter(object obj, MethodInfo methodInfo) : base(obj, methodInfo) { }
	}

	/// <summary>
	/// Establishes support for a default cached ActionAdapter
	/// </summary>
	[Preserve]
	public class CachedActionAdapter<T> : ActionAdapter<T>
	{

		/// <summary>
		/// Stored boxed and cast back on each call. With the parameterless constructor the slot
		/// stays null: Invoke then passes null for a reference T and throws NullReferenceException
		/// for a value-type T.
		/// </summary>
		private readonly object[] _arguments = new object[1];

		/// <summary>
		/// Creates a CachedActionAdapter using a default Action
		/// </summary>
		[Preserve]
		public CachedActionAdapter() { }

		/// <summary>
		/// Creates an ActionAdapter using a supplied Action
		/// </summary>
		/// <param name="del">Delegate</param>
		/// <param name="arg">First Argument</param>
		[Preserve]
		public CachedActionAdapter(Action<T> del, T arg) : base(del)
		{
			// The value is captured once; changes inside a reference-type argument still show at
			// invoke time, but reassigning the caller's variable does not.
			_arguments[0] = arg;
		}

		/// <summary>
		/// Creates an ActionAdapter using a supplied Object and FieldInfo
		/// </summary>
		/// <param name="obj">Object associated with Delegate</param>
		/// <param name="fieldInfo">Field Info associated with Delegate</param>
		/// <param name="arg">First Argument</param>
		[Preserve]
		public CachedActionAdapter(object obj, FieldInfo fieldInfo, T arg) : base(obj, fieldInfo)
		{
			// This binds to the FieldInfo constructor of ActionAdapter<T>, so invoking writes the
			// stored value into the field.
			_arguments[0] = arg;
		}

		/// <summary>
		/// Creates an ActionAdapter using a supplied Object and PropertyInfo
		/// </summary>
		/// <param name="obj">Object associated with Delegate</param>
		/// <param name="propertyInfo">Property Info associated with Delegate</param>
		/// <param name="arg">First Argument</param>
		[Preserve]
		public CachedActionAdapter(object obj, PropertyInfo propertyInfo, T arg) : base(obj, propertyInfo)
		{
			// Binds to the property's public setter, which must exist.
			_arguments[0] = arg;
		}

		/// <summary>
		/// Creates an ActionAdapter using a supplied Object and MethodInfo
		/// </summary>
		/// <param name="obj">Object associated with Delegate</param>
		/// <param name="methodInfo">Method Info associated with Delegate</param>
		/// <param name="arg">First Argument</param>
		[Preserve]
		public CachedActionAdapter(object obj, MethodInfo methodInfo, T arg) : base(obj, methodInfo)
		{
			_arguments[0] = arg;
		}

		/// <summary>
		/// Creates an ActionAdapter using a supplied Object and MemberInfo
		/// </summary>
		/// <param name="obj">Object associated with Delegate</param>
		/// <param name="memberInfo">Member Info associated with Delegate</param>
		/// <param name="arg">First Argument</param>
		[Preserve]
		public CachedActionAdapter(object obj, MemberInfo memberInfo, T arg) : base(obj, memberInfo)
		{
			// Overload resolution sends FieldInfo, PropertyInfo and MethodInfo to the more
			// specific constructors; this one runs only when the static type is MemberInfo.
			_arguments[0] = arg;
		}

		/// <summary>
		/// Invokes the Action Delegate
		/// </summary>
		public virtual void Invoke()
		{

			// Always passes the stored value; within this class it is the only path to the base
			// delegate.
			base.Invoke((T)_arguments[0]);
		}

		/// <summary>
		/// Invokes the Action Delegate
		/// </summary>
		public override void Invoke(T arg)
		{
			// The supplied arg is discarded, so every invoke path uses the value stored at
			// construction.
			Invoke();
		}

		/// <summary>
		/// Invokes the Action Delegate
		/// </summary>
		public override object DynamicInvoke(object[] args)
		{
			// args is ignored for the same reason.
			Invoke();
			return null;
		}
	}

	/// <summary>
	/// Establishes support for a default cached ActionAdapter
	/// </summary>
	[Preserve]
	public class CachedActionAdapter<T1, T2> : ActionAdapter<T1, T2>
	{

		/// <summary>
		/// Slot 0 holds T1 and slot 1 holds T2; the default constructor leaves both null, with the
		/// same unboxing rule as the single-argument adapter.
		/// </summary>
		private readonly object[] _arguments = new object[2];

		/// <summary>
		/// Creates a CachedActionAdapter using default Action
		/// </summary>
		[Preserve]
		public CachedActionAdapter() { }

		/// <summary>
		/// Creates an ActionAdapter using a supplied Action
		/// </summary>
		/// <param name="del">Delegate</param>
		/// <param name="arg1">First Argument</param>
		/// <param name="arg2">Second Argument</param>
		[Preserve]
		public CachedActionAdapter(Action<T1, T2> del, T1 arg1, T2 arg2) : base(del)
		{
			_arguments[0] = arg1;
			_arguments[1] = arg2;
		}

		/// <summary>
		/// Creates an ActionAdapter using a supplied Object and MethodInfo
		/// </summary>
		/// <param name="obj">Object associated with Delegate</param>
		/// <param name="methodInfo">Method Info associated with Delegate</param>
		/// <param name="arg1">First Argument</param>
		/// <param name="arg2">Second Argument</param>
		[Preserve]
		public CachedActionAdapter(object obj, MethodInfo methodInfo, T1 arg1, T2 arg2) : base(obj, methodInfo)
		{
			_arguments[0] = arg1;
			_arguments[1] = arg2;
		}

		/// <summary>
		/// Invokes the Action Delegate
		/// </summary>
		public virtual void Invoke()
		{

			base.Invoke((T1)_arguments[0], (T2)_arguments[1]);
		}

		/// <summary>
		/// Invokes the Action Delegate
		/// </summary>
		public override void Invoke(T1 arg1, T2 arg2)
		{
			// Both supplied arguments are discarded in favour of the stored ones.
			Invoke();
		}

		/// <summary>
		/// Invokes the Action Delegate
		/// </summary>
		public override object DynamicInvoke(object[] args)
		{
			Invoke();
			return null;
		}
	}

	/// <summary>
	/// Establishes support for a default cached ActionAdapter
	/// </summary>
	[Preserve]
	public class CachedActionAdapter<T1, T2, T3> : ActionAdapter<T1, T2, T3>
	{

		/// <summary>
		/// Slots follow T1, T2, T3 in order; the same null rule applies after the default
		/// constructor.
		/// </summary>
		private readonly object[] _arguments = new object[3];

		/// <summary>
		/// Creates a CachedActionAdapter using default Action
		/// </summary>
		[Preserve]
		public CachedActionAdapter() { }

		/// <summary>
		/// Creates an ActionAdapter using a supplied Action
		/// </summary>
		/// <param name="del">Delegate</param>
		/// <param name="arg1">First Argument</param>
		/// <param name="arg2">Second Argument</param>
		/// <param name="arg3">Third Argument</param>
		[Preserve]
		public CachedActionAdapter(Action<T1, T2, T3> del, T1 arg1, T2 arg2, T3 arg3) : base(del)
		{
			_arguments[0] = arg1;
			_arguments[1] = arg2;
			_arguments[2] = arg3;
		}

		/// <summary>
		/// Creates an ActionAdapter using a supplied Object and MethodInfo
		/// </summary>
		/// <param name="obj">Object associated with Delegate</param>
		/// <param name="methodInfo">Method Info associated with Delegate</param>
		/// <param name="arg1">First Argument</param>
		/// <param name="arg2">Second Argument</param>
		/// <param name="arg3">Third Argument</param>
		[Preserve]
		public CachedActionAdapter(object obj, MethodInfo methodInfo, T1 arg1, T2 arg2, T3 arg3) : base(obj, methodInfo)
		{
			_arguments[0] = arg1;
			_arguments[1] = arg2;
			_arguments[2] = arg3;
		}

		/// <summary>
		/// Invokes the Action Delegate
		/// </summary>
		public virtual void Invoke()
		{

			base.Invoke((T1)_arguments[0], (T2)_arguments[1], (T3)_arguments[2]);
		}

		/// <summary>
		/// Invokes the Action Delegate
		/// </summary>
		public override void Invoke(T1 arg1, T2 arg2, T3 arg3)
		{
			// Supplied arguments are discarded; the stored ones are used.
			Invoke();
		}

		/// <summary>
		/// Invokes the Action Delegate
		/// </summary>
		public override object DynamicInvoke(object[] args)
		{
			Invoke();
			return null;
		}
	}

	/// <summary>
	/// Establishes support for a default cached ActionAdapter
	/// </summary>
	[Preserve]
	public class CachedActionAdapter<T1, T2, T3, T4> : ActionAdapter<T1, T2, T3, T4>
	{

		/// <summary>
		/// Slots follow T1 to T4 in order; the same null rule applies after the default
		/// constructor.
		/// </summary>
		private readonly object[] _arguments = new object[4];

		/// <summary>
		/// Creates a CachedActionAdapter using default Action
		/// </summary>
		[Preserve]
		public CachedActionAdapter() { }

		/// <summary>
		/// Creates an ActionAdapter using a supplied Action
		/// </summary>
		/// <param name="del">Delegate</param>
		/// <param name="arg1">First Argument</param>
		/// <param name="arg2">Second Argument</param>
		/// <param name="arg3">Third Argument</param>
		/// <param name="arg4">Fourth Argument</param>
		[Preserve]
		public CachedActionAdapter(Action<T1, T2, T3, T4> del, T1 arg1, T2 arg2, T3 arg3, T4 arg4) : base(del)
		{
			_arguments[0] = arg1;
			_arguments[1] = arg2;
			_arguments[2] = arg3;
			_arguments[3] = arg4;
		}

		/// <summary>
		/// Creates an ActionAdapter using a supplied Object and MethodInfo
		/// </summary>
		/// <param name="obj">Object associated with Delegate</param>
		/// <param name="methodInfo">Method Info associated with Delegate</param>
		/// <param name="arg1">First Argument</param>
		/// <param name="arg2">Second Argument</param>
		/// <param name="arg3">Third Argument</param>
		/// <param name="arg4">Fourth Argument</param>
		[Preserve]
		public CachedActionAdapter(object obj, MethodInfo methodInfo, T1 arg1, T2 arg2, T3 arg3, T4 arg4) : base(obj, methodInfo)
		{
			_arguments[0] = arg1;
			_arguments[1] = arg2;
			_arguments[2] = arg3;
			_arguments[3] = arg4;
		}

		/// <summary>
		/// Invokes the Action Delegate
		/// </summary>
		public virtual void Invoke()
		{

			base.Invoke((T1)_arguments[0], (T2)_arguments[1], (T3)_arguments[2], (T4)_arguments[3]);
		}

		/// <summary>
		/// Invokes the Action Delegate
		/// </summary>
		public override void Invoke(T1 arg1, T2 arg2, T3 arg3, T4 arg4)
		{
			// Supplied arguments are discarded; the stored ones are used.
			Invoke();
		}

		/// <summary>
		/// Invokes the Action Delegate
		/// </summary>
		public override object DynamicInvoke(object[] args)
		{
			// args is ignored; only the stored values reach the delegate.
			Invoke();
			return null;
		}
	}
}

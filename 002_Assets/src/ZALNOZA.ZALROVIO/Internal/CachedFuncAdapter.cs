using System;
using System.Reflection;

namespace ZALNOZA.ZALROVIO.Internal
{
	/// <summary>
	/// Establishes support for a default cached FuncAdapter
	/// </summary>
	public sealed class CachedFuncAdapter<TResult> : FuncAdapter<TResult>
	{

		/// <summary>
		/// Creates a CachedFuncAdapter using a supplied Func
		/// </summary>
		/// <param name="del">Delegate</param>
		public CachedFuncAdapter(Func<TResult> del) : base(del) { }

		/// <summary>
		/// Creates a FuncAdapter using a supplied Object and MethodInfo
		/// </summary>
		/// <param name="obj">Object associated with Delegate</param>
		/// <param name="methodInfo">Method Info associated with Delegate</param>
		public CachedFuncAdapter(object obj, MethodInfo methodInfo) : base(obj, methodInfo) { }

		/// <summary>
		/// Creates a FuncAdapter using a supplied Object and PropertyInfo
		/// </summary>
		/// <param name="obj">Object associated with Delegate</param>
		/// <param name="propertyInfo">Property Info associated with Delegate</param>
		public CachedFuncAdapter(object obj, PropertyInfo propertyInfo) : base(obj, propertyInfo) { }

		/// <summary>
		/// Creates a FuncAdapter using a supplied Object and FieldInfo
		/// </summary>
		/// <param name="obj">Object associated with Delegate</param>
		/// <param name="fieldInfo">Field Info associated with Delegate</param>
		public CachedFuncAdapter(object obj, FieldInfo fieldInfo) : base(obj, fieldInfo) { }

		/// <summary>
		/// Creates a FuncAdapter using a supplied Object and MemberInfo
		/// </summary>
		/// <param name="obj">Object associated with Delegate</param>
		/// <param name="memberInfo">Member Info associated with Delegate</param>
		public CachedFuncAdapter(object obj, MemberInfo memberInfo) : base(obj, memberInfo) { }
	}

	/// <summary>
	/// Establishes support for a default cached FuncAdapter
	/// </summary>
	public sealed class CachedFuncAdapter<T, TResult> : FuncAdapter<T, TResult>
	{
		/// <summary>
		/// Holds the single argument boxed as object so DynamicInvoke can reuse it without
		/// parameters. The array is created once per instance, and its length matches the
		/// delegate's arity.
		/// </summary>
		private readonly object[] _arguments = new object[1];

		/// <summary>
		/// Creates a CachedFuncAdapter using a supplied Func
		/// </summary>
		/// <param name="del">Delegate</param>
		/// <param name="arg">First Argument</param>
		public CachedFuncAdapter(Func<T, TResult> del, T arg) : base(del)
		{
			// The argument is captured once, here. A value-type argument is boxed, so it is a copy
			// fixed at this moment. A reference-type argument keeps pointing at the same object,
			// so later changes to that object are seen at invocation.
			_arguments[0] = arg;
		}

		/// <summary>
		/// Creates a FuncAdapter using a supplied Object and MethodInfo
		/// </summary>
		/// <param name="obj">Object associated with Delegate</param>
		/// <param name="methodInfo">Method Info associated with Delegate</param>
		/// <param name="arg">First Argument</param>
		public CachedFuncAdapter(object obj, MethodInfo methodInfo, T arg) : base(obj, methodInfo)
		{
			_arguments[0] = arg;
		}

		/// <summary>
		/// Invokes the Func Delegate using supplied arguments
		/// </summary>
		public TResult Invoke()
		{
			// The cast only unboxes what the constructor stored as T, so it matches by
			// construction. A null stored for a reference or nullable T comes back as null.
			return base.Invoke((T)_arguments[0]);
		}

		/// <summary>
		/// Invokes the process behind the Oject's Func Delegate
		/// </summary>
		/// <param name="args">Oject's arguments being passed to the delegate method</param>
		/// <returns>Returns result of delegate invocation</returns>
		public override object DynamicInvoke(object[] args)
		{
			// The args parameter is ignored. Whatever a caller passes, even null or an empty
			// array, the delegate always receives the values captured at construction, so this
			// returns the same as Invoke().
			return Invoke();
		}
	}

	/// <summary>
	/// Establishes support for a default cached FuncAdapter
	/// </summary>
	public sealed class CachedFuncAdapter<T1, T2, TResult> : FuncAdapter<T1, T2, TResult>
	{
		/// <summary>
		/// One slot per type parameter, in declaration order: index 0 for T1, index 1 for T2.
		/// </summary>
		private readonly object[] _arguments = new object[2];

		/// <summary>
		/// Creates a CachedFuncAdapter using a supplied Func
		/// </summary>
		/// <param name="del">Delegate</param>
		/// <param name="arg1">First Argument</param>
		/// <param name="arg2">Second Argument</param>
		public CachedFuncAdapter(Func<T1, T2, TResult> del, T1 arg1, T2 arg2) : base(del)
		{
			// Slot order must match the casts in Invoke. Swapping the two would hand arg2 to the
			// T1 position and throw InvalidCastException whenever the types differ.
			_arguments[0] = arg1;
			_arguments[1] = arg2;
		}

		/// <summary>
		/// Creates a FuncAdapter using a supplied Object and MethodInfo
		/// </summary>
		/// <param name="obj">Object associated with Delegate</param>
		/// <param name="methodInfo">Method Info associated with Delegate</param>
		/// <param name="arg1">First Argument</param>
		/// <param name="arg2">Second Argument</param>
		public CachedFuncAdapter(object obj, MethodInfo methodInfo, T1 arg1, T2 arg2) : base(obj, methodInfo)
		{
			_arguments[0] = arg1;
			_arguments[1] = arg2;
		}

		/// <summary>
		/// Invokes the Func Delegate using supplied argument
		/// </summary>
		public TResult Invoke()
		{
			// Every call reads the same cached pair, so repeated calls pass identical arguments.
			// Results differ only if the delegate reads other state.
			return base.Invoke((T1)_arguments[0], (T2)_arguments[1]);
		}

		/// <summary>
		/// Invokes the process behind the Oject's Func Delegate
		/// </summary>
		/// <param name="args">Oject's arguments being passed to the delegate method</param>
		/// <returns>Returns result of delegate invocation</returns>
		public override object DynamicInvoke(object[] args)
		{
			// As in the one-argument form, args is not consulted and the cached values are used.
			return Invoke();
		}
	}

	/// <summary>
	/// Establishes support for a default cached FuncAdapter
	/// </summary>
	public sealed class CachedFuncAdapter<T1, T2, T3, TResult> : FuncAdapter<T1, T2, T3, TResult>
	{
		/// <summary>
		/// Three slots, with index i holding argument i + 1.
		/// </summary>
		private readonly object[] _arguments = new object[3];

		/// <summary>
		/// Creates a CachedFuncAdapter using a supplied Func
		/// </summary>
		/// <param name="del">Delegate</param>
		/// <param name="arg1">First Argument</param>
		/// <param name="arg2">Second Argument</param>
		/// <param name="arg3">Third Argument</param>
		public CachedFuncAdapter(Func<T1, T2, T3, TResult> del, T1 arg1, T2 arg2, T3 arg3) : base(del)
		{
			_arguments[0] = arg1;
			_arguments[1] = arg2;
			_arguments[2] = arg3;
		}

		/// <summary>
		/// Creates a FuncAdapter using a supplied Object and MethodInfo
		/// </summary>
		/// <param name="obj">Object associated with Delegate</param>
		/// <param name="methodInfo">Method Info associated with Delegate</param>
		/// <param name="arg1">First Argument</param>
		/// <param name="arg2">Second Argument</param>
		/// <param name="arg3">Third Argument</param>
		public CachedFuncAdapter(object obj, MethodInfo methodInfo, T1 arg1, T2 arg2, T3 arg3) : base(obj, methodInfo)
		{
			_arguments[0] = arg1;
			_arguments[1] = arg2;
			_arguments[2] = arg3;
		}

		/// <summary>
		/// Invokes the Func Delegate using supplied argument
		/// </summary>
		public TResult Invoke()
		{
			return base.Invoke((T1)_arguments[0], (T2)_arguments[1], (T3)_arguments[2]);
		}

		/// <summary>
		/// Invokes the process behind the Oject's Func Delegate
		/// </summary>
		/// <param name="args">Oject's arguments being passed to the delegate method</param>
		/// <returns>Returns result of delegate invocation</returns>
		public override object DynamicInvoke(object[] args)
		{
			return Invoke();
		}
	}

	/// <summary>
	/// Establishes support for a default cached FuncAdapter
	/// </summary>
	public sealed class CachedFuncAdapter<T1, T2, T3, T4, TResult> : FuncAdapter<T1, T2, T3, T4, TResult>
	{
		/// <summary>
		/// Four slots. The array size, the constructor stores and the casts in Invoke must all
		/// agree on this arity.
		/// </summary>
		private readonly object[] _arguments = new object[4];

		/// <summary>
		/// Creates a CachedFuncAdapter using a supplied Func
		/// </summary>
		/// <param name="del">Delegate</param>
		/// <param name="arg1">First Argument</param>
		/// <param name="arg2">Second Argument</param>
		/// <param name="arg3">Third Argument</param>
		/// <param name="arg4">Fourth Argument</param>
		public CachedFuncAdapter(Func<T1, T2, T3, T4, TResult> del, T1 arg1, T2 arg2, T3 arg3, T4 arg4) : base(del)
		{
			_arguments[0] = arg1;
			_arguments[1] = arg2;
			_arguments[2] = arg3;
			_arguments[3] = arg4;
		}

		/// <summary>
		/// Creates a FuncAdapter using a supplied Object and MethodInfo
		/// </summary>
		/// <param name="obj">Object associated with Delegate</param>
		/// <param name="methodInfo">Method Info associated with Delegate</param>
		/// <param name="arg1">First Argument</param>
		/// <param name="arg2">Second Argument</param>
		/// <param name="arg3">Third Argument</param>
		/// <param name="arg4">Fourth Argument</param>
		public CachedFuncAdapter(object obj, MethodInfo methodInfo, T1 arg1, T2 arg2, T3 arg3, T4 arg4) : base(obj, methodInfo)
		{
			_arguments[0] = arg1;
			_arguments[1] = arg2;
			_arguments[2] = arg3;
			_arguments[3] = arg4;
		}

		/// <summary>
		/// Invokes the Func Delegate using supplied argument
		/// </summary>
		public TResult Invoke()
		{
			return base.Invoke((T1)_arguments[0], (T2)_arguments[1], (T3)_arguments[2], (T4)_arguments[3]);
		}

		/// <summary>
		/// Invokes the process behind the Oject's Func Delegate
		/// </summary>
		/// <param name="args">Oject's arguments being passed to the delegate method</param>
		/// <returns>Returns result of delegate invocation</returns>
		public override object DynamicInvoke(object[] args)
		{
			return Invoke();
		}
	}
}

/*
 * Wraps a two-argument Func in the DelegateAdapter shape. DynamicInvoke unpacks the first two
 * array slots and forwards to Invoke. Invoke returns default(TResult) when the IsInvokable check
 * fails.
 */
using System;
using System.Reflection;
using Assets.Scripts.Utilities;

namespace ZALNOZA.ZALROVIO.Internal
{
    public class FuncAdapter<T1, T2, TResult> : FuncAdapterBase
    {
        public FuncAdapter()
        {
            _delegate = (arg1, arg2) => default(TResult);
        }

        public FuncAdapter(object obj, MethodInfo methodInfo)
        {
            _delegate = (Func<T1, T2, TResult>)Delegate.CreateDelegate(typeof(Func<T1, T2, TResult>), obj, methodInfo, true);
        }

        public FuncAdapter(Func<T1, T2, TResult> del)
        {
            _delegate = del;
        }

        public sealed override object Target { get { return _delegate.Target; } }

        public sealed override MethodInfo Method { get { return _delegate.Method; } }

        public override object DynamicInvoke(object[] args)
        {
            // Casting follows positional order: args[0] becomes T1 and args[1] becomes T2. A
            // shorter array or a mismatched type throws here.
            var arg1 = (T1)args[0];
            var arg2 = (T2)args[1];
            return Invoke(arg1, arg2);
        }

        public virtual TResult Invoke(T1 arg1, T2 arg2)
        {
            return _delegate.IsInvokable() ? _delegate(arg1, arg2) : default(TResult);
        }

        private readonly Func<T1, T2, TResult> _delegate;
    }
}

/*
 * Wraps a one-argument Func in the DelegateAdapter shape. DynamicInvoke unpacks args[0] and
 * forwards to Invoke. Invoke returns default(TResult) when the IsInvokable check fails.
 */
using System;
using System.Reflection;
using Assets.Scripts.Utilities;

namespace ZALNOZA.ZALROVIO.Internal
{
    public class FuncAdapter<T, TResult> : FuncAdapterBase
    {
        public FuncAdapter()
        {
            _delegate = arg => default(TResult);
        }

        public FuncAdapter(Func<T, TResult> del)
        {
            _delegate = del;
        }

        public FuncAdapter(object obj, MethodInfo methodInfo)
        {
            _delegate = (Func<T, TResult>)Delegate.CreateDelegate(typeof(Func<T, TResult>), obj, methodInfo, true);
        }

        public sealed override object Target { get { return _delegate.Target; } }

        public sealed override MethodInfo Method { get { return _delegate.Method; } }

        public override object DynamicInvoke(object[] args)
        {
            // args must have at least one element. A null value cast to a value-type T throws, as
            // does a value of an unrelated type.
            var arg = (T)args[0];
            return Invoke(arg);
        }

        public virtual TResult Invoke(T arg)
        {
            return _delegate.IsInvokable() ? _delegate(arg) : default(TResult);
        }

        private readonly Func<T, TResult> _delegate;
    }
}

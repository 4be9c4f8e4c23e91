/*
 * Wraps a zero-argument Func in the DelegateAdapter shape. The Func is either supplied directly or
 * built from a method, property getter or field found by reflection on an object. Invoke runs the
 * delegate only when the IsInvokable check passes and otherwise returns default(TResult).
 * DynamicInvoke ignores its arguments and forwards to Invoke.
 */
using System;
using System.Reflection;
using Assets.Scripts.Utilities;

namespace ZALNOZA.ZALROVIO.Internal
{
    public abstract class FuncAdapterBase : DelegateAdapter
    {
    }

    public class FuncAdapter<TResult> : FuncAdapterBase
    {
        public FuncAdapter()
        {
            _delegate = () => default(TResult);
        }

        public FuncAdapter(Func<TResult> del)
        {
            _delegate = del;
        }

        public FuncAdapter(object obj, MethodInfo methodInfo)
        {
            // throwOnBindFailure is true, so a method whose signature does not fit Func<TResult>
            // throws here instead of leaving the delegate null.
            _delegate = (Func<TResult>)Delegate.CreateDelegate(typeof(Func<TResult>), obj, methodInfo, true);
        }

        public FuncAdapter(object obj, PropertyInfo propertyInfo) : this(obj, propertyInfo.GetGetMethod())
        {
        }

        public FuncAdapter(object obj, FieldInfo fieldInfo)
        {
            // The field is read on each call, so later changes are seen. Target and Method then
            // describe this lambda rather than obj and the field, which affects equality.
            _delegate = () => (TResult)fieldInfo.GetValue(obj);
        }

        public FuncAdapter(object obj, MemberInfo memberInfo)
        {
            switch (memberInfo.MemberType)
            {
                case MemberTypes.Field:
                    var fieldInfo = (FieldInfo)memberInfo;
                    _delegate = () => (TResult)fieldInfo.GetValue(obj);
                    break;

                case MemberTypes.Property:
                    var propertyInfo = (PropertyInfo)memberInfo;
                    _delegate = (Func<TResult>)Delegate.CreateDelegate(typeof(Func<TResult>), obj, propertyInfo.GetGetMethod(), true);
                    break;

                case MemberTypes.Method:
                    var methodInfo = (MethodInfo)memberInfo;
                    _delegate = (Func<TResult>)Delegate.CreateDelegate(typeof(Func<TResult>), obj, methodInfo, true);
                    break;

                default:
                    // Any member kind other than field, property or method is rejected here.
                    throw new Exception("Cannot create a delegate for MemberInfo provided.");
            }
        }

        public sealed override object Target { get { return _delegate.Target; } }

        public sealed override MethodInfo Method { get { return _delegate.Method; } }

        public override object DynamicInvoke(object[] args)
        {
            return Invoke();
        }

        public TResult Invoke()
        {
            return _delegate.IsInvokable() ? _delegate() : default(TResult);
        }

        private readonly Func<TResult> _delegate;
    }
}

/*
 * Gives wrapped callables one shape (a target, a method and an untyped invoke) and builds concrete
 * adapters by reflection. The Create overloads route a field, property or method into one generic
 * path. That path builds a constructor signature from the adapter type's generic arguments, then
 * calls the matching constructor with the object, the member, an optional delay and the argument
 * values. Equality and hashing use only Target and Method. Two adapters that wrap the same method
 * on the same object therefore compare equal, which is what list removal by a freshly built
 * adapter depends on.
 */
using System;
using System.Reflection;
using Assets.Scripts.Utilities;
using UnityEngine;

namespace ZALNOZA.ZALROVIO.Internal
{
    [Preserve]
    public abstract class DelegateAdapter
    {
        public abstract object Target { get; }

        public abstract MethodInfo Method { get; }

        public abstract object DynamicInvoke(object[] args);

        public static DelegateAdapter Create(Type type, object obj, FieldInfo fieldInfo, object[] arguments)
        {
            return Create<FieldInfo>(type, obj, fieldInfo, arguments);
        }

        public static DelegateAdapter Create(Type type, object obj, PropertyInfo propertyInfo, object[] arguments)
        {
            return Create<PropertyInfo>(type, obj, propertyInfo, arguments);
        }

        public static DelegateAdapter Create(Type type, object obj, MethodInfo methodInfo, object[] arguments)
        {
            return Create<MethodInfo>(type, obj, methodInfo, arguments);
        }

        /// <summary>
        /// Each member kind is cast and sent to its typed overload. Events, constructors, nested
        /// types and every other kind throw ArgumentOutOfRangeException.
        /// </summary>
        public static DelegateAdapter Create(Type type, object obj, MemberInfo memberInfo, object[] arguments)
        {
            switch (memberInfo.MemberType)
            {
                case MemberTypes.Field:
                    var fieldInfo = (FieldInfo)memberInfo;
                    return Create(type, obj, fieldInfo, arguments);

                case MemberTypes.Property:
                    var propertyInfo = (PropertyInfo)memberInfo;
                    return Create(type, obj, propertyInfo, arguments);

                case MemberTypes.Method:
                    var methodInfo = (MethodInfo)memberInfo;
                    return Create(type, obj, methodInfo, arguments);

                default:
                    throw new ArgumentOutOfRangeException("memberInfo");
            }
        }

        /// <summary>
        /// A delay of 0 chooses the constructor form without a float delay parameter.
        /// </summary>
        public static DelegateAdapter Create<T>(Type type, object obj, T memberInfo, object[] arguments)
        {
            return Create(type, obj, memberInfo, 0f, arguments);
        }

        public static DelegateAdapter Create<T>(Type type, object obj, T memberInfo, float delay, object[] arguments)
        {
            // Example: a type deriving from ActionAdapterBase with generic arguments (int, string)
            // and delay 0.5 gives offset 0, suffix 3 and size 5, so the signature is (object, T,
            // float, int, string). Any other type skips its first generic argument.
            var typeArgs = type.GetGenericArguments();
            int actionOffset = typeof(ActionAdapterBase).IsAssignableFrom(type) ? 0 : 1;
            bool isDelayed = !Mathf.Approximately(delay, 0f);
            int suffixSize = isDelayed ? 3 : 2;
            int ctorParamsSize = typeArgs.Length + suffixSize - actionOffset;
            var ctorParams = new Type[ctorParamsSize];

            ctorParams[0] = typeof(object);
            ctorParams[1] = typeof(T);
            if (isDelayed)
                ctorParams[2] = typeof(float);
            for (int i = actionOffset; i < typeArgs.Length; i++)
                ctorParams[i + suffixSize - actionOffset] = typeArgs[i];

            // The values come from arguments, but the signature comes from the generic arguments.
            // The caller must supply one value per listed parameter, in order, or GetConstructor
            // finds nothing and returns null.
            var ctorArgs = new object[arguments.Length + suffixSize];
            ctorArgs[0] = obj;
            ctorArgs[1] = memberInfo;
            if (isDelayed)
                ctorArgs[2] = delay;
            for (var i = 0; i < arguments.Length; i++)
                ctorArgs[i + suffixSize] = arguments[i];

            var ctor = type.GetConstructor(ctorParams);
            return (DelegateAdapter)ctor.Invoke(ctorArgs);
        }

        public sealed override int GetHashCode()
        {
            // A static adapter has a null Target, which contributes 0, so its hash is the method's
            // hash alone.
            return (Target == null ? 0 : Target.GetHashCode()) ^ Method.GetHashCode();
        }

        public sealed override bool Equals(object other)
        {
            var adapter = other as DelegateAdapter;
            // Target is compared with object ==, which is reference equality, so only the very
            // same target instance matches.
            return adapter != null && adapter.Target == Target && adapter.Method == Method;
        }

        public static bool operator ==(DelegateAdapter del1, DelegateAdapter del2)
        {
            bool isDel1Null = ReferenceEquals(del1, null);
            // The left-null case is checked by reference, so the operator does not call itself. A
            // null right side fails the cast inside Equals and yields false.
            return isDel1Null ? ReferenceEquals(del2, null) : del1.Equals(del2);
        }

        public static bool operator !=(DelegateAdapter del1, DelegateAdapter del2)
        {
            return !(del1 == del2);
        }
    }
}

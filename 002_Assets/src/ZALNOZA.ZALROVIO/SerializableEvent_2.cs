/*
 * An event with two arguments that Unity can serialize. Each delegate stored in the inspector
 * becomes a SerializableAction<T1, T2> carrying its delay, object, member name and stored
 * arguments, while code subscribers are wrapped in an ActionAdapter<T1, T2>. Invoke puts both
 * arguments into the shared InvokeArguments array for the call and clears them after.
 */
using System;
using ZALNOZA.ZALROVIO.Internal;
using UnityEngine;

namespace ZALNOZA.ZALROVIO
{
    [Serializable]
    public class SerializableEvent<T1, T2> : SerializableEventBase
    {
        /// <summary>
        /// Sealed, so subclasses cannot change how a stored entry becomes a delegate.
        /// </summary>
        protected sealed override DelegateAdapter GetDelegate(SerializableDelegate del)
        {
            var ser = new SerializableAction<T1, T2>
            {
                Delay = del.Delay,
                Object = del.Object,
                MemberName = del.MemberName,
                Arguments = del.Arguments,
                UseCachedArguments = del.UseCachedArguments
            };

            return ser.GetDelegate();
        }

        public void Invoke(T1 arg1, T2 arg2)
        {
            InvokeArguments[0] = arg1;
            InvokeArguments[1] = arg2;
            DynamicInvoke(InvokeArguments);
            // Clear arguments array to avoid keeping hard reference to anything
            // that are no longer used.
            InvokeArguments[0] = null;
            InvokeArguments[1] = null;
        }

        public void Add(Action<T1, T2> subscriber)
        {
            var adapter = new ActionAdapter<T1, T2>(subscriber);
            Add(adapter);
        }

        public void Remove(Action<T1, T2> subscriber)
        {
            var adapter = new ActionAdapter<T1, T2>(subscriber);
            Remove(adapter);
        }

        /// <summary>
        /// Changes e in place and returns that same object, so e += handler keeps the subscribers
        /// already stored; a null e throws.
        /// </summary>
        public static SerializableEvent<T1, T2> operator +(SerializableEvent<T1, T2> e, Action<T1, T2> subscriber)
        {
            e.Add(subscriber);
            return e;
        }

        public static SerializableEvent<T1, T2> operator -(SerializableEvent<T1, T2> e, Action<T1, T2> subscriber)
        {
            e.Remove(subscriber);
            return e;
        }
    }
}

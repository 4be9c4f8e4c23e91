/*
 * A one-argument event. Serialized subscribers are converted through SerializableAction<T>, and
 * code subscribers are wrapped in ActionAdapter<T>. Invoke passes its argument in slot 0 of this
 * instance's InvokeArguments array and clears the slot afterwards. The operators change the event
 * in place and return the same instance.
 */
using System;
using ZALNOZA.ZALROVIO.Internal;
using UnityEngine;

namespace ZALNOZA.ZALROVIO
{
    [Serializable]
    public class SerializableEvent<T> : SerializableEventBase
    {
        protected sealed override DelegateAdapter GetDelegate(SerializableDelegate del)
        {
            // Settings are copied into a typed action so the member is resolved with one T
            // parameter. Enabled is left at its default because disabled entries were filtered
            // earlier.
            var ser = new SerializableAction<T>
            {
                Delay = del.Delay,
                Object = del.Object,
                MemberName = del.MemberName,
                Arguments = del.Arguments,
                UseCachedArguments = del.UseCachedArguments
            };

            return ser.GetDelegate();
        }

        public void Invoke(T arg)
        {
            InvokeArguments[0] = arg;
            DynamicInvoke(InvokeArguments);
            // Clear arguments array to avoid keeping hard reference to anything
            // that are no longer used.
            InvokeArguments[0] = null;
        }

        public void Add(Action<T> subscriber)
        {
            var adapter = new ActionAdapter<T>(subscriber);
            Add(adapter);
        }

        public void Remove(Action<T> subscriber)
        {
            var adapter = new ActionAdapter<T>(subscriber);
            // A new adapter is built only to compare by target and method. The first stored
            // adapter with the same pair is the one removed.
            Remove(adapter);
        }

        public static SerializableEvent<T> operator +(SerializableEvent<T> e, Action<T> subscriber)
        {
            e.Add(subscriber);
            return e;
        }

        public static SerializableEvent<T> operator -(SerializableEvent<T> e, Action<T> subscriber)
        {
            e.Remove(subscriber);
            return e;
        }
    }
}

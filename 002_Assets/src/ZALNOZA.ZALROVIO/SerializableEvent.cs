/*
 * A zero-argument event. Each serialized subscriber becomes an adapter by copying its settings
 * into a fresh SerializableAction and asking it for the delegate. Code subscribers are wrapped in
 * ActionAdapter. Removal relies on DelegateAdapter equality of target and method, so removing the
 * same method on the same object matches an existing entry. The + and - operators change the event
 * in place and return the same instance.
 */
using System;
using ZALNOZA.ZALROVIO.Internal;
using UnityEngine;

namespace ZALNOZA.ZALROVIO
{
    [Serializable]
    public class SerializableEvent : SerializableEventBase
    {
        protected sealed override DelegateAdapter GetDelegate(SerializableDelegate del)
        {
            // Enabled is not copied: disabled entries were already skipped by RebuildSubscribers,
            // and the new action defaults to enabled. The result is null when no adapter can be
            // built, and the caller skips it.
            var ser = new SerializableAction
            {
                Delay = del.Delay,
                Object = del.Object,
                MemberName = del.MemberName,
                Arguments = del.Arguments,
                UseCachedArguments = del.UseCachedArguments
            };

            return ser.GetDelegate();
        }

        public void Invoke()
        {
            DynamicInvoke(null);
        }

        public void Add(Action subscriber)
        {
            var adapter = new ActionAdapter(subscriber);
            this.Add(adapter);
        }

        public void Remove(Action subscriber)
        {
            var adapter = new ActionAdapter(subscriber);
            this.Remove(adapter);
        }

        public static SerializableEvent operator +(SerializableEvent e, Action subscriber)
        {
            e.Add(subscriber);
            return e;
        }

        public static SerializableEvent operator -(SerializableEvent e, Action subscriber)
        {
            e.Remove(subscriber);
            return e;
        }
    }
}

/*
 * Keeps an event's subscriber list. On the first Initialize, serialized subscribers are converted
 * into DelegateAdapters through the subclass's GetDelegate. Subscribers added from code join the
 * same runtime list. Add, Remove and DynamicInvoke call Initialize first, and nothing sets
 * _needsUpdate back to true, so the rebuild runs once per instance and never wipes code additions.
 * Invocation walks a copy of the list and logs each subscriber's exception without stopping the
 * rest.
 */
using System;
using System.Collections.Generic;
using RalneVia.DJLogging;
using ZALNOZA.ZALROVIO.Internal;
using UnityEngine;

namespace ZALNOZA.ZALROVIO
{
    [Serializable]
    public abstract class SerializableEventBase
    {
        [Serializable]
        private sealed class RuntimeSubscriberInfo
        {
            public readonly DelegateAdapter Subscriber;

            public RuntimeSubscriberInfo(DelegateAdapter subscriber)
            {
                Subscriber = subscriber;

                var obj = subscriber.Target;
                var methodInfo = subscriber.Method;

                _object = obj as UnityEngine.Object;

                // A null target means a static method. It is labelled by the declaring type's
                // name, and the method name gets a " (Static)" suffix.
                if (obj == null)
                {
                    _objectName = methodInfo.DeclaringType.Name;
                    _methodName = methodInfo.Name + " (Static)";
                }
                else
                {
                    _objectName = obj.ToString();
                    _methodName = methodInfo.Name;
                }
            }

            [SerializeField]
            private UnityEngine.Object _object;

            [SerializeField]
            private string _objectName;

            [SerializeField]
            private string _methodName;
        }

        [SerializeField]
        [HideInInspector]
        private string _typeName;

        [SerializeField]
        [HideInInspector]
        private List<RuntimeSubscriberInfo> _runtimeSubscriberInfo = new List<RuntimeSubscriberInfo>();

        protected abstract DelegateAdapter GetDelegate(SerializableDelegate del);

        [SerializeField]
        private SerializableDelegate[] _serializedSubscribers = new SerializableDelegate[0];

        private readonly List<DelegateAdapter> _subscribers = new List<DelegateAdapter>();

        /// <summary>
        /// This is per instance, unlike the static array shared by SerializableDelegate.
        /// </summary>
        protected readonly object[] InvokeArguments = new object[4];

        private static readonly List<SerializableEventBase> AllEvents = new List<SerializableEventBase>();

        private bool _needsUpdate = true;

        public void Initialize()
        {
            if (!_needsUpdate)
                return;

            RebuildSubscribers();
            _needsUpdate = false;
        }

        private void RebuildSubscribers()
        {
            _subscribers.Clear();

            // Clear sets the serialized array to null, so the rebuild has to tolerate that.
            if (_serializedSubscribers != null)
            {
                for (int i = 0; i < _serializedSubscribers.Length; ++i)
                {
                    var ser = _serializedSubscribers[i];
                    if (!ser.Enabled)
                        continue;

                    DelegateAdapter del;
                    try
                    {
                        del = GetDelegate(ser);
                    }
                    catch (Exception e)
                    {
                        // A subscriber that throws while being converted is logged and skipped;
                        // the others are still built.
                        DJLog.LogError("Error calling event! Subscriber % - % == %", ser.Object, ser.MemberName, e);
                        continue;
                    }

                    // A null result means the description could not produce an adapter, such as an
                    // empty member name, so it is left out.
                    if (del == null)
                        continue;

                    _subscribers.Add(del);
                }
            }
        }

        public void DynamicInvoke(object[] args)
        {
            Initialize();

            // Iterating over a copy means subscribers added or removed during the call take effect
            // on the next invoke.
            var subscribers = new List<DelegateAdapter>(_subscribers);

            for (int i = 0, n = subscribers.Count; i < n; i++)
            {
                var subscriber = subscribers[i];

                try
                {
                    subscriber.DynamicInvoke(args);
                }
                catch (Exception e)
                {
                    DJLog.LogError("Unable to invoke subscriber %-%: %", subscriber.Target, subscriber.Method.Name, e);
                }
            }
        }

        protected void Add(DelegateAdapter subscriber)
        {

            // A null adapter is ignored, so nothing null ever enters the list.
            if (subscriber == null)
                return;

            Initialize();

            _subscribers.Add(subscriber);

        }

        protected void Remove(DelegateAdapter subscriber)
        {
            Initialize();

            // List.Remove deletes only the first equal entry, so a method added twice needs two
            // removals.
            _subscribers.Remove(subscriber);
        }

        /// <summary>
        /// Removes all subscribers.
        /// </summary>
        public void Clear()
        {
            // If this runs before the first Initialize, the later rebuild sees a null array and
            // leaves only code-added subscribers.
            _serializedSubscribers = null;
            _subscribers.Clear();
        }
    }
}

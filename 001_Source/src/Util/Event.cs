/*
 * Provides events that take zero, one or two arguments. Each event keeps its listeners in a
 * dictionary under increasing integer IDs and hands every call to a host delegate together with
 * the listener's context. On Unity it also calls the single UnityEvt delegate afterwards. Add
 * returns the ID that Remove takes.
 */
using System;
using System.Collections.Generic;

namespace HeliumMetagame.Util
{
    /// <summary>
    /// Pairs a listener with the context object that is passed along when the listener is called.
    /// </summary>
    class Holder0
    {
        public Action action;
        public object context;

        public Holder0(Action action, object context)
        {
            this.action = action;
            this.context = context;
        }
    }

    public class Event0
    {
        readonly Dictionary<int, Holder0> listeners = new Dictionary<int, Holder0>();

        /// <summary>
        /// Holds the last issued ID. It is pre-incremented, so IDs start at 1 and are not reused
        /// after Remove.
        /// </summary>
        int index = 0;
        public Action UnityEvt = null;

        /// <summary>
        /// Throws when either the listener or the context is null.
        /// </summary>
        public int Add(Action listener, object context)
        {
            if (listener == null) throw new Exception("Listener was null!");
            if (context == null) throw new Exception("Context was null!");

            listeners.Add(++index, new Holder0(listener, context));
            return index;
        }
        public void Remove(int id)
        {
            // An unknown or already removed ID is ignored.
            listeners.Remove(id);
        }

        public void Invoke()
        {
            // The order of calls follows dictionary enumeration and is not fixed by this code.
            foreach (var info in listeners.Values)
            {
                Host.CallInContext0(info.action, info.context);
            }

            // UnityEvt runs after the registered listeners and only on the Unity platform; it
            // needs no context.
            if (Host.Platform == Platform.Unity)
                UnityEvt?.Invoke();
        }
    }

    class Holder1<T>
    {
        public Action<T> action;
        public object context;

        public Holder1(Action<T> action, object context)
        {
            this.action = action;
            this.context = context;
        }
    }

    public class Event1<T>
    {
        readonly Dictionary<int, Holder1<T>> listeners = new Dictionary<int, Holder1<T>>();

        int index = 0;
        public Action<T> UnityEvt = null;

        public int Add(Action<T> listener, object context)
        {
            if (listener == null) throw new Exception("Listener was null!");
            if (context == null) throw new Exception("Context was null!");

            listeners.Add(++index, new Holder1<T>(listener, context));
            return index;
        }
        public void Remove(int id)
        {
            listeners.Remove(id);
        }

        public void Invoke(T value)
        {
            foreach (var info in listeners.Values)
            {
                // Objectify only retypes the action as object so that it fits the host delegate.
                Host.CallInContext1(Host.Objectify(info.action), value, info.context);
            }

            if (Host.Platform == Platform.Unity)
                UnityEvt?.Invoke(value);
        }
    }

    class Holder2<T1, T2>
    {
        public Action<T1, T2> action;
        public object context;

        public Holder2(Action<T1, T2> action, object context)
        {
            this.action = action;
            this.context = context;
        }
    }

    public class Event2<T1, T2>
    {
        readonly Dictionary<int, Holder2<T1, T2>> listeners = new Dictionary<int, Holder2<T1, T2>>();

        int index = 0;
        public Action<T1, T2> UnityEvt = null;

        public int Add(Action<T1, T2> listener, object context)
        {
            if (listener == null) throw new Exception("Listener was null!");
            if (context == null) throw new Exception("Context was null!");

            listeners.Add(++index, new Holder2<T1, T2>(listener, context));
            return index;
        }
        public void Remove(int id)
        {
            listeners.Remove(id);
        }

        public void Invoke(T1 value, T2 delta)
        {
            foreach (var info in listeners.Values)
            {
                // Works the same way as Event1, passing both arguments through.
                Host.CallInContext2(Host.Objectify(info.action), value, delta, info.context);
            }

            if (Host.Platform == Platform.Unity)
                UnityEvt?.Invoke(value, delta);
        }
    }
}

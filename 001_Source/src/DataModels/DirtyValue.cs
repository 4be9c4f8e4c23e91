/*
 * Builds trees of change-tracked values in which a change to any node reaches every ancestor. Init
 * subscribes each parent's ChildModified to its children's OnChanged events, so a Change at a leaf
 * calls Change, or Change1, up the tree. DirtyArray and DirtyDict also publish typed Add, Modify
 * and Remove events. UserData wrappers carry one value plus LastUpdated and Permission strings.
 * Factory builds each of these types as a fresh instance through its Clone method. Before
 * serialization, PrepareForSerialization walks the tree depth first, deleting event fields and
 * bookkeeping fields and flattening dictionaries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using HeliumMetagame.Util;


namespace HeliumMetagame.DataModels
{               

    public abstract class DirtyValue
    {
        /// <summary>
        /// Parents subscribe to this in Init and pass themselves along, so after Init each child
        /// holds references back to its parent.
        /// </summary>
        public Event0 OnChanged = new Event0();

        // Pure classes will always be dirty in this new model, because we don't track changes -- 
        // we only track values, or bubble up the dirty flag.
        public bool Dirty = false;
        /// <summary>
        /// Set by DirtyArray.Add and DirtyDict.Add before the item's Init. Like Dirty, it is
        /// deleted by ClearNoisyVariables before serialization.
        /// </summary>
        public bool Added = false;

        /// <summary>
        /// The direct sub-values visited by Init, FixCircularReferences and
        /// PrepareForSerialization. Null marks a leaf, and each non-null entry is asserted to be
        /// non-null in every walk.
        /// </summary>
        protected abstract DirtyValue[] Children
        {
            get;
        }

        /// <summary>
        /// Subscribes this node's ChildModified to each child's OnChanged, then recurses into the
        /// child. One Init on the root therefore wires the whole tree, and afterwards a leaf change
        /// calls Change on each ancestor.
        /// </summary>
        public virtual void Init()
        {
            if (Children != null)
            {
                for (int i = 0; i < Children.Length; i++)
                {
                    DirtyValue child = Children[i];
                    Logger.Assert(child != null, "child " + i + " was null in '" + GetType().Name + "'.");
                    Logger.Assert(child.OnChanged != null, "child.OnChanged was null in '" + GetType().Name + "'. " + "Child: '" + child + "'.");
                    child.OnChanged.Add(ChildModified, this);
                    child.Init();
                }
            }
        }

        /// <summary>
        /// Runs depth first, children before self, and deletes only event fields through the
        /// overridable ClearUnserializableVariables. This removes the child-to-parent references
        /// that Init created, while data fields and the Dirty and Added flags stay in place.
        /// </summary>
        public void FixCircularReferences()
        {
            if (Children != null)
            {
                for (int i = 0; i < Children.Length; i++)
                {
                    DirtyValue child = Children[i];
                    Logger.Assert(child != null, "child " + i + " was null in '" + GetType().Name + "'.");
                    child.FixCircularReferences();
                }
            }

            ClearUnserializableVariables();
        }

        /// <summary>
        /// Children are processed before their parent. Each node then has its events stripped, its
        /// structure fixed and its noise fields deleted, in that order. On the CloudScript
        /// platform, a child that Host does not recognise as a DirtyValue is logged and aborts the
        /// walk with an exception.
        /// </summary>
        public void PrepareForSerialization()
        {
            if (Children != null)
            {
                for (int i = 0; i < Children.Length; i++)
                {
                    DirtyValue child = Children[i];
                    Logger.Assert(child != null, "child " + i + " was null in '" + GetType().Name + "'.");
                    if (Host.Platform == Platform.CloudScript && !Host.IsDirtyValue(child))
                    {
                        Logger.LogError("child " + i + " was not a dirtyValue in '" + GetType().Name + "'.");
                        throw new Exception();
                    }

                    child.PrepareForSerialization();
                }
            }

            ClearUnserializableVariables();
            FixSerializationStructure();
            ClearNoisyVariables();
        }

        /// <summary>
        /// Overrides delete their own event fields and must call base so that OnChanged is removed
        /// as well.
        /// </summary>
        protected virtual void ClearUnserializableVariables()
        {
            Host.DeleteVariable(this, "OnChanged");
        }

        protected virtual void ClearNoisyVariables()
        {
            Host.DeleteVariable(this, "Dirty");
            Host.DeleteVariable(this, "Added");
        }

        /// <summary>
        /// Empty hook that runs after the children have been prepared. DirtyDict overrides it to
        /// flatten its dictionary.
        /// </summary>
        protected virtual void FixSerializationStructure()
        {
        }

        /// <summary>
        /// Every leaf mutation passes through here. OnChanged listeners include the parent's
        /// ChildModified, which is how a change climbs the tree.
        /// </summary>
        protected void Change()
        {
            Dirty = true; // Legacy system; soon to be deprecated

            OnChanged.Invoke();
        }

        /// <summary>
        /// By default a parent treats any child change as its own change. The collections override
        /// this to also publish a Modify event.
        /// </summary>
        protected virtual void ChildModified()
        {
            Change();
        }

        /// <summary>
        /// Leaf types override this. Calling it on a type without an override throws.
        /// </summary>
        public virtual object AsSerializable()
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Change1 fires the untyped OnChanged first and the typed OnChangedValue second, so ancestors
    /// have already been notified when typed listeners run.
    /// </summary>
    public abstract class DirtyValue1<T> : DirtyValue
    {
        public Event1<T> OnChangedValue = new Event1<T>();

        protected override void ClearUnserializableVariables()
        {
            base.ClearUnserializableVariables();
            Host.DeleteVariable(this, "OnChangedValue");
        }

        protected void Change1(T value)
        {
            Change();

            OnChangedValue.Invoke(value);
        }
    }

    public enum CollectionEvent
    {
        Add,
        Modify,
        Remove,        
    }

    /// <summary>
    /// The backing array is replaced, not grown in place, because each Add reassigns list from the
    /// array that Host.ListAdd returns.
    /// </summary>
    public class DirtyArray<T> : DirtyValue1<ArrayEvent<T>> where T : DirtyValue
    {
        public T[] list;

        /// <summary>
        /// Steps run in this order: mark the item Added, Init it so its own subtree is wired,
        /// append it, announce Add with the item, then subscribe. Changes the item makes before
        /// that last subscription do not reach this array.
        /// </summary>
        public void Add(T value)
        {
            value.Added = true;
            value.Init();

            list = (T[])Host.ListAdd(list, value);
            Change1(new ArrayEvent<T>(CollectionEvent.Add, value));
            value.OnChanged.Add(ChildModified, this);
        }

        protected override void ChildModified()
        {
            // Modify events carry default(T), which is null here, so listeners learn that some
            // element changed but not which one.
            Change1(new ArrayEvent<T>(CollectionEvent.Modify, default(T)));
        }

        /// <summary>
        /// Stores the caller's array itself without copying it and without calling Init, so later
        /// writes to that array show up here.
        /// </summary>
        public void CloneArray(T[] list)
        {
            this.list = list;
        }

        /// <summary>
        /// Starts from an empty array, not null. If Host.Objectify yields null the result stays
        /// empty. Otherwise each element is passed through constructor (for example DString.New),
        /// so list holds new instances rather than the source's.
        /// </summary>
        public void Clone(DirtyArray<T> data, Func<T, T> constructor)
        {
            list = new T[0];
            T[] otherList = (T[])Host.Objectify(data);
            if (Host.IsNull(otherList))
                return;
            for (int i = 0; i < otherList.Length; i++)
            {
                T t = constructor(otherList[i]);
                list = (T[])Host.ListAdd(list, t);
            }
        }

        /// <summary>
        /// The cast succeeds because T is constrained to DirtyValue, so T[] converts to
        /// DirtyValue[] through array covariance. A null list yields null, which the walkers treat
        /// as a leaf.
        /// </summary>
        protected override DirtyValue[] Children { get { return (DirtyValue[])List(); } }

        public void Remove(T value)
        {
            list = (T[])Host.ListRemove(list, value);
            Change1(new ArrayEvent<T>(CollectionEvent.Remove, value));
            throw new NotImplementedException();
        }

        public T Get(int index)
        {
            return list[index];
        }

        /// <summary>
        /// Returns the live backing array; writes to it bypass the change events.
        /// </summary>
        public T[] GetAll()
        {
            return list;
        }

        public object List()
        {
            return list;
        }
    }

    public class ArrayEvent<T> where T : DirtyValue
    {
        public CollectionEvent Type;
        public T Value;

        public ArrayEvent(CollectionEvent type, T value)
        {
            Type = type;
            Value = value;
        }
    }

    public class DirtyDict<TKey, TVal> : DirtyValue1<DictEvent<TKey, TVal>>
        where TKey : class
        where TVal : DirtyValue
    {
        /// <summary>
        /// Flattened by FixSerializationStructure only after the values have been prepared, because
        /// that hook runs after the recursion.
        /// </summary>
        public Dictionary<TKey, TVal> dict;

        protected override void FixSerializationStructure()
        {
            base.FixSerializationStructure();
            dict = (Dictionary<TKey, TVal>)Host.FlattenDictStructure(dict);
        }

        /// <summary>
        /// Follows the same order as DirtyArray.Add. On a duplicate key, Dictionary.Add throws
        /// ArgumentException before any event fires, but after the value has already been marked
        /// Added and initialised.
        /// </summary>
        public void Add(TKey key, TVal value)
        {
            value.Added = true;
            value.Init();

            dict.Add(key, value);
            Change1(new DictEvent<TKey, TVal>(CollectionEvent.Add, key, value));
            value.OnChanged.Add(ChildModified, this);
        }

        public object Dict()
        {
            return dict;
        }

        /// <summary>
        /// Each read builds a new array from the dictionary's current values.
        /// </summary>
        protected override DirtyValue[] Children { get { return (DirtyValue[])Host.Objectify(dict.Values.ToArray()); } }

        protected override void ChildModified()
        {
            // Modify events carry a null key and a null value.
            Change1(new DictEvent<TKey, TVal>(CollectionEvent.Modify, default(TKey), default(TVal)));
        }

        public void Remove(TKey key)
        {
            TVal oldvalue = dict[key];
            dict.Remove(key);
            Change1(new DictEvent<TKey, TVal>(CollectionEvent.Remove, key, oldvalue));
            throw new NotImplementedException();
        }

        public TVal Get(TKey key)
        {
            // A missing key throws KeyNotFoundException.
            return dict[key];
        }

        public Dictionary<TKey, TVal> GetAll()
        {
            return dict;
        }

        public void Clone(DirtyDict<TKey, TVal> data, Func<TVal, TVal> constructor)
        {
            // Replacing both events drops any listener that was subscribed earlier. The dictionary
            // is then rebuilt by Host.ProcessDictionary using constructor.
            OnChanged = new Event0();
            OnChangedValue = new Event1<DictEvent<TKey, TVal>>();
            dict = (Dictionary<TKey, TVal>)Host.ProcessDictionary(data, (Func<object, object>)Host.Objectify(constructor));
        }
    }

    public class DictEvent<TKey, TVal> where TVal : DirtyValue
    {
        public CollectionEvent Type;
        public TKey Key;
        public TVal Value;

        public DictEvent(CollectionEvent type, TKey key, TVal value)
        {
            Type = type;
            Key = key;
            Value = value;
        }
    }

    public class UserData<T> : DirtyValue where T : DirtyValue
    {
        public T Value;
        public string LastUpdated;
        public string Permission;

        public UserData()
        {
        }

        public void Clone(UserData<T> data, Func<T, T> constructor)
        {
            // With no source, Value is constructor(null) (for example DInt.New(null) gives 0) and
            // LastUpdated and Permission stay null. With a source, data.Value is parsed as JSON
            // before it is passed to constructor.
            if (Host.IsNull(data)) // It's new data that doesn't exist yet! so we should fill it with the deafult instead.
                Value = constructor(null);
            else
            {
                Value = constructor((T)Host.ParseJson(data.Value));
                LastUpdated = data.LastUpdated;
                Permission = data.Permission;
            }
        }

        protected override DirtyValue[] Children { get { return new DirtyValue[] { (DirtyValue)Host.Objectify(Value) }; } }
    }

    public class UserDataArray<T> : UserData<DirtyArray<T>> where T : DirtyValue
    {
        /// <summary>
        /// With no source, the result is an empty array wrapper and constructor is never called.
        /// Otherwise the parsed array is rebuilt element by element.
        /// </summary>
        public void CloneArray(UserDataArray<T> data, Func<T, T> constructor)
        {
            if (Host.IsNull(data))
            {
                Value = Factory.DirtyArrayList(new T[0]);
                return;
            }
            Value = Factory.DirtyArray((DirtyArray<T>)Host.ParseJson(data.Value), constructor);
            LastUpdated = data.LastUpdated;
            Permission = data.Permission;
        }
    }

    public class UserDataDict<TKey, TVal> : UserData<DirtyDict<TKey, TVal>>
        where TKey : class
        where TVal : DirtyValue
    {
        public void CloneDict(UserDataDict<TKey, TVal> data, Func<TVal, TVal> constructor)
        {
            // With no source, the result is a wrapper around a new empty dictionary and
            // constructor is never called.
            if (Host.IsNull(data))
            {
                Value = new DirtyDict<TKey, TVal> { dict = new Dictionary<TKey, TVal>() };
                return;
            }
            Value = Factory.DirtyDict((DirtyDict<TKey, TVal>)Host.ParseJson(data.Value), constructor);
            LastUpdated = data.LastUpdated;
            Permission = data.Permission;
        }
    }

    /// <summary>
    /// Each method creates a new instance and fills it through that instance's Clone method. None
    /// of them calls Init, so the caller must wire change propagation.
    /// </summary>
    public static class Factory
    {
        public static DirtyArray<X> DirtyArray<X>(DirtyArray<X> data, Func<X, X> constructor)
            where X : DirtyValue
        {
            DirtyArray<X> newItem = new DirtyArray<X>();
            newItem.Clone(data, constructor);
            return newItem;
        }

        public static DirtyArray<X> DirtyArrayList<X>(X[] list)
            where X : DirtyValue
        {
            DirtyArray<X> newItem = new DirtyArray<X>();
            newItem.CloneArray(list);
            return newItem;
        }

        /// <summary>
        /// Calls constructor once per slot, so a count of 3 gives three separate instances. A count
        /// of 0 gives an empty array, and a negative count throws OverflowException when the array
        /// is created.
        /// </summary>
        public static DirtyArray<X> DirtyArrayListMulti<X>(Func<X> constructor, int count)
            where X : DirtyValue
        {
            DirtyArray<X> newItem = new DirtyArray<X>();
            X[] list = new X[count];
            for (int i = 0; i < count; i++)
                list[i] = constructor();
            newItem.CloneArray(list);
            return newItem;
        }

        public static DirtyDict<XKey, XVal> DirtyDict<XKey, XVal>(DirtyDict<XKey, XVal> data, Func<XVal, XVal> constructor)
            where XKey : class
            where XVal : DirtyValue
        {
            var newItem = new DirtyDict<XKey, XVal>();
            newItem.Clone(data, constructor);
            return newItem;
        }

        public static UserData<X> UserData<X>(UserData<X> data, Func<X, X> constructor)
            where X : DirtyValue
        {
            var newItem = new UserData<X>();
            newItem.Clone(data, constructor);
            return newItem;
        }

        public static UserDataArray<X> UserDataArray<X>(UserDataArray<X> data, Func<X, X> constructor)
            where X : DirtyValue
        {
            var newItem = new UserDataArray<X>();
            newItem.CloneArray(data, constructor);
            return newItem;
        }

        public static UserDataDict<XKey, XVal> UserDataDict<XKey, XVal>(UserDataDict<XKey, XVal> data, Func<XVal, XVal> constructor)
            where XKey : class
            where XVal : DirtyValue
        {
            var newItem = new UserDataDict<XKey, XVal>();
            newItem.CloneDict(data, constructor);
            return newItem;
        }
    }
}

/*
 * Holds the serialized description of a call (object, member name, argument values, delay, enabled
 * flag and cached-argument flag) and turns it into a DelegateAdapter only when needed. Setters for
 * the object, member name, arguments, cached-argument flag and delay set _needsUpdate when they
 * change the value, and Delay sets it on every assignment. Initialize rebuilds the adapter only
 * when _needsUpdate is set, calling ConstructAdapter for cached arguments and GetAdapter
 * otherwise. The base versions of both return null, so only subclasses produce adapters. Member
 * lookup searches instance and static, public and non-public members, and methods are matched
 * against GetArgumentTypes.
 */
using System;
using System.Reflection;
using ZALNOZA.ZALROVIO.Internal;
using UnityEngine;

namespace ZALNOZA.ZALROVIO
{
    [Serializable]
    public class SerializableDelegate
    {
        protected SerializableDelegate()
        {
        }

        /// <summary>
        /// Enabled does not mark the adapter for rebuild; it is only checked when DynamicInvoke
        /// runs.
        /// </summary>
        public bool Enabled { get { return _enabled; } set { _enabled = value; } }

        [SerializeField]
        private bool _enabled = true;

        /// <summary>
        /// Negative values clamp to 0 (e.g. -1 becomes 0). Every assignment forces a rebuild, even
        /// when the value is unchanged.
        /// </summary>
        public float Delay { get { return _delay; } set { _delay = Mathf.Clamp(value, 0f, float.MaxValue); _needsUpdate = true; } }

        [SerializeField]
        private float _delay;

        [SerializeField]
        [HideInInspector]
        private string _typeName;

        public UnityEngine.Object Object
        {
            get { return _object; }
            set
            {
                // This uses UnityEngine.Object's overloaded ==, so a destroyed object counts as
                // equal to null here.
                if (_object == value)
                    return;

                _object = value;
                _needsUpdate = true;
            }
        }

        [SerializeField]
        private UnityEngine.Object _object;

        public string MemberName
        {
            get { return _memberName; }
            set
            {
                if (_memberName == value)
                    return;

                _memberName = value;
                _needsUpdate = true;
            }
        }

        [SerializeField]
        private string _memberName;

        public Variant[] Arguments
        {
            get { return _arguments; }
            set
            {
                // This compares the array reference. Editing elements of the same array in place
                // does not trigger a rebuild.
                if (_arguments == value)
                    return;

                _arguments = value;
                _needsUpdate = true;
            }
        }

        [SerializeField]
        private Variant[] _arguments;

        public bool UseCachedArguments
        {
            get { return _useCachedArguments; }
            set
            {
                if (_useCachedArguments == value)
                    return;

                _useCachedArguments = value;
                _needsUpdate = true;
            }
        }

        [SerializeField]
        private bool _useCachedArguments;

        /// <summary>
        /// Target and Method read _delegate without calling Initialize, so they need a built
        /// adapter first (via Initialize, GetDelegate or DynamicInvoke).
        /// </summary>
        public object Target { get { return _delegate.Target; } }

        public object Method { get { return _delegate.Method; } }

        private DelegateAdapter _delegate;

        private const BindingFlags SearchFlags = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy;

        /// <summary>
        /// This is static, so one four-slot array is shared by every instance and subclass.
        /// </summary>
        protected static readonly object[] InvokeArguments = new object[4];

        private bool _needsUpdate = true;

        public void Initialize()
        {
            if (!_needsUpdate)
                return;

            // ReferenceEquals bypasses Unity's null check, so a destroyed object still gets this
            // far. A missing name, or one beginning with '!', leaves _needsUpdate set, and every
            // later call tries again.
            if (ReferenceEquals(_object, null) || string.IsNullOrEmpty(_memberName) || _memberName[0] == '!')
                return;

            _delegate = _useCachedArguments ? ConstructAdapter() : GetAdapter();

            // When no adapter could be built, _needsUpdate stays true. DynamicInvoke then returns
            // null and the next call retries.
            if (_delegate == null)
                return;

            _needsUpdate = false;
        }

        public DelegateAdapter GetDelegate()
        {
            Initialize();
            return _delegate;
        }

        public object DynamicInvoke(object[] args)
        {
            if (!Enabled)
                return null;
            
            Initialize();
            // _needsUpdate being false implies _delegate is non-null, because it is cleared only
            // after a successful build.
            return _needsUpdate ? null : _delegate.DynamicInvoke(args);
        }

        protected virtual DelegateAdapter ConstructAdapter()
        {
            return null;
        }

        protected virtual Type GetAdapterType()
        {
            return null;
        }

        protected virtual DelegateAdapter GetAdapter()
        {
            return null;
        }

        protected FieldInfo GetFieldInfo()
        {
            return Object.GetType().GetField(MemberName, SearchFlags);
        }

        protected PropertyInfo GetPropertyInfo()
        {
            return Object.GetType().GetProperty(MemberName, SearchFlags);
        }

        protected MethodInfo GetMethodInfo()
        {
            // Passing argument types selects one overload. With no stored arguments the types
            // array is empty, so only a parameterless overload matches.
            return Object.GetType().GetMethod(MemberName, SearchFlags, null, GetArgumentTypes(), null);
        }

        /// <summary>
        /// Lookup order is method, then field, then property. If none is found, this throws instead
        /// of returning null.
        /// </summary>
        protected MemberInfo GetMemberInfo()
        {
            MemberInfo member;

            member = GetMethodInfo();
            if (member != null)
                return member;

            member = GetFieldInfo();
            if (member != null)
                return member;

            member = GetPropertyInfo();
            if (member != null)
                return member;

            throw new Exception("Could not retrieve MemberInfo.");
        }

        protected object[] GetArgumentValues()
        {
            // This assumes _arguments is non-null; GetArgumentTypes, by contrast, handles null.
            var args = new object[_arguments.Length];
            for (int i = 0; i < args.Length; i++)
                args[i] = _arguments[i].Value;
            return args;
        }

        protected Type[] GetArgumentTypes()
        {
            // A null argument list is treated as zero arguments.
            if (_arguments == null)
                return new Type[0];

            var types = new Type[_arguments.Length];
            for (int i = 0; i < _arguments.Length; i++)
                types[i] = _arguments[i].GetType();
            return types;
        }
    }
}

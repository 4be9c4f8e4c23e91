using System;
using System.Globalization;
using UnityEngine;

namespace ZALNOZA.ZALROVIO
{
    /// <summary>
    /// One stored argument of any type, as picked in the inspector
    /// </summary>
    [Serializable]
    public class Variant
    {
        public Variant(Type type, object value)
        {
            _typeName = type.AssemblyQualifiedName;
            Value = value;
        }

        [SerializeField]
        private string _typeName;

        // The engine's serializer stores no field typed object: an engine object is kept as a reference, any other value as its text.
        [SerializeField]
        private UnityEngine.Object _object;

        [SerializeField]
        private string _value;

        public object Value
        {
            get
            {
                Type type = GetType();
                if (typeof(UnityEngine.Object).IsAssignableFrom(type)) { return _object; }
                if (string.IsNullOrEmpty(_value) && type != typeof(string)) { return null; }
                return type.IsEnum ? Enum.Parse(type, _value) : Convert.ChangeType(_value, type, CultureInfo.InvariantCulture);
            }
            set
            {
                _object = value as UnityEngine.Object;
                _value = value == null || _object != null ? null : Convert.ToString(value, CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// The type of the argument held, which the target method takes
        /// </summary>
        public new Type GetType()
        {
            return Type.GetType(_typeName);
        }
    }
}

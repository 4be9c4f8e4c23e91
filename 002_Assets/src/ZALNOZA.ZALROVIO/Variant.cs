using System;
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
            // The assembly-qualified name lets Type.GetType resolve the type outside this
            // assembly.
            _typeName = type.AssemblyQualifiedName;
            _value = value;
        }

        [SerializeField]
        private string _typeName;

        [SerializeField]
        private object _value;

        public object Value { get { return _value; } set { _value = value; } }

        /// <summary>
        /// The type of the argument held, which the target method takes
        /// </summary>
        public new Type GetType()
        {
            // Gives null when the stored name can no longer be resolved.
            return Type.GetType(_typeName);
        }
    }
}

using RalneVia.DJLogging;
using RalneVia.SingletonSystem;
using RalneVia.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace RalneVia
{
    /// <summary>
    /// Indicates that the field is filled with the singleton of its type once that singleton is available.
    /// </summary>
    public class SingletonRef : Attribute { }

    /// <summary>
    /// Indicates that the field takes a component of its type from the same object if there is one; it may stay empty.
    /// </summary>
    public class OptionalRef : Attribute { }

    /// <summary>
    /// Indicates that the field requires something of type. When a component has been instanced it will look a component itself for such a field.
    /// </summary>
    public class ComponentRef : Attribute
    {
        /// <summary>
        /// Cache keyed by concrete component type, then attribute type, holding the merged field
        /// list for the whole chain. These are unlocked Dictionaries, so lookups rely on coming
        /// from one thread, as Unity callbacks do.
        /// </summary>
        [NonSerialized] static Dictionary<Type, Dictionary<Type, FieldInfo[]>> allFields = new Dictionary<Type, Dictionary<Type, FieldInfo[]>>();
        /// <summary>
        /// Per-level cache of the fields found on a single type in the chain. It is shared by every
        /// subclass whose walk passes that type.
        /// </summary>
        [NonSerialized] static Dictionary<Type, Dictionary<Type, FieldInfo[]>> fieldsPerType = new Dictionary<Type, Dictionary<Type, FieldInfo[]>>();
        // Builds a per-type cache with fields with a specific attribute type T. This works with inheritance.
        static FieldInfo[] CreateAttributeFields<T>(Type type)
        {
            var fields = new List<FieldInfo>();

            //step up the inheritance chain upto (but excluding) Behaviour retreving all fields with this attribute, across all members fields(attributes are not inherited).
            var refType = typeof(T);
            // Private fields of a base class are returned only when that base type itself is
            // queried, which is why the chain is walked. Precondition: type derives from
            // UnityEngine.Behaviour. Otherwise BaseType reaches null and the dictionary lookup
            // throws.
            for (; type != typeof(UnityEngine.Behaviour); type = type.BaseType)
            {
                Dictionary<Type, FieldInfo[]> attributesPerType;
                if (!fieldsPerType.TryGetValue(type, out attributesPerType))
                {
                    attributesPerType = new Dictionary<Type, FieldInfo[]>();
                    fieldsPerType[type] = attributesPerType;
                }
                FieldInfo[] found;
                if (!attributesPerType.TryGetValue(refType, out found))
                {
                    found = type.GetFields(BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.FlattenHierarchy).Where(field => field.IsDefined(refType, true)).ToArray();
                    attributesPerType[refType] = found;
                }
                fields.AddRange(found);
            }
            return fields.ToArray();
        }

        //This is accessed for *every* Behaviour instance, so check which fields exist, cached per type!
        static FieldInfo[] GetAttributeFields<T> (Type type)
        {
            var attribute = typeof(T);
            // Only the three Ref attributes are valid as T.
            DJLog.Assert(attribute == typeof(ComponentRef) || attribute == typeof(OptionalRef) || attribute == typeof(SingletonRef), "Type parameter wasn't a valid Ref attribute: %", attribute.Name);
            Dictionary<Type, FieldInfo[]> attributesPerType;
            if (!allFields.TryGetValue(type, out attributesPerType)) { attributesPerType = new Dictionary<Type, FieldInfo[]>(); allFields[type] = attributesPerType; }

            FieldInfo[] fields;
            if (!attributesPerType.TryGetValue(attribute, out fields)) { fields = CreateAttributeFields<T>(type); attributesPerType[attribute] = fields; }

            return fields;
        }

        /// <summary>
        /// Sets ComponentRef fields on a component.
        /// </summary>
        public static void SetComponentRefs(MonoBehaviour behaviour)
        {
            var type = behaviour.GetType();

            var componentFields = GetAttributeFields<ComponentRef>(type);

            foreach (var field in componentFields)
            {
                object component = behaviour.GetComponent(field.FieldType);
                // A missing required component is logged but still written, so the field ends up
                // null.
                if (component == null) { DJLog.LogError("(%/%) We require a '%' component but we couldn't find one.", behaviour.gameObject.GetHierarchyPath(), type.Name, field.FieldType.Name); }

                field.SetValue(behaviour, component);
            }

            var optionalFields = GetAttributeFields<OptionalRef>(type);

            foreach (var field in optionalFields)
            {
                object component = behaviour.GetComponent(field.FieldType); //component is still Unity object wrapper
                field.SetValue(behaviour, component);
            }

            var singletonFields = GetAttributeFields<SingletonRef>(type);

            foreach (var field in singletonFields)
            {
                // Always registers with ExternalMainInstance; a Singletons value injected on the
                // component plays no part here.
                Singletons.ExternalMainInstance.Depend(field.FieldType, (s) => field.SetValue(behaviour, s)); // Delayed to ensure external singletons have been created first 2019-03-17
            }
        }

        /// <summary>
        /// Checks watherh ComponentRef fields exist on a component and generates relevant logs for those missing.
        /// </summary>
        public static void CheckComponentRefs(MonoBehaviour behaviour)
        {
            var type = behaviour.GetType();
            // Reads only and never assigns. OptionalRef and SingletonRef fields are not checked.
            var componentFields = GetAttributeFields<ComponentRef>(type);

            foreach (var field in componentFields)
            {
                object component = behaviour.GetComponent(field.FieldType);
                if (component == null) { DJLog.LogError("(%/%) We require a '%' component but we couldn't find one.", behaviour.gameObject.GetHierarchyPath(), type.Name, field.FieldType.Name); }
            }
        }
    }
}

/*
 * Gathers the platform-specific operations as static delegates assigned by the hosting side.
 * Through them the shared code can parse JSON, call listeners, edit lists and dictionaries, draw
 * random numbers and test for null without knowing the platform.
 */
using System;

using HeliumMetagame.DataModels;

namespace HeliumMetagame.Util
{
    public static class Host
    {
        public static Platform Platform;

        /// <summary>
        /// Like every delegate here, its users call it directly, so it must be set before they run.
        /// </summary>
        public static Func<object, object> ParseJson;

        public static Func<object, Func<object, object>, object> ProcessDictionary;

        public static Func<object, Func<object, object>, Func<object>, object> ProcessTypedDictionary;

        // Needed for dynamic invocation
        public static Func<object, string> GetTypeName;

        // Needed to bridge different delegates
        public static Action<Action, object> CallInContext0;

        public static Action<object, object, object> CallInContext1;

        public static Action<object, object, object, object> CallInContext2;

        // Lists
        public static Func<object, object, object> ListAdd;
        public static Func<object, int, object, object> ListSet;
        public static Func<object, object, object> ListRemove;


        // Some things change depending on the platform we absatract away
        // Dictionaries
        public static Action<object, string[]> DeleteVariables;
        public static Action<object, string> DeleteVariable;

        // Math
        public static Func<int, int, int> Random;

        // Serialization abstraction
        public static Func<object, object> FlattenDictStructure;

        public static Func<object, bool> IsNull;

        public static Func<object, bool> IsDirtyValue;

        public static object Objectify(object data)
        {
            return data;
        }

        /// <summary>
        /// This is a plain C# cast: a wrong type throws InvalidCastException, and null passes
        /// through for reference types.
        /// </summary>
        public static T Cast<T>(object o)
        {
            return (T)o;
        }
    }
}

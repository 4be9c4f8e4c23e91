// Stand-in for the PlayFab SDK: PlayFab.Json (the SDK's JSON helpers), handing on to Newtonsoft.Json.
using System;
using System.Collections.Generic;
using System.Reflection;
using HeliumMetagame.DataModels;
using HeliumMetagame.Util;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace PlayFab.Json
{
    /// <summary>The JSON entry point the game uses for its own objects and for PlayFab payloads.</summary>
    public static class JsonWrapper
    {
        public static string SerializeObject(object obj)
        {
            return JsonConvert.SerializeObject(obj, PlayFabJsonSettings.Settings);
        }

        public static T DeserializeObject<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json, PlayFabJsonSettings.Settings);
        }

        /// <summary>Untyped parse: objects become dictionaries, arrays lists, whole numbers ulong (long when negative), other numbers double.</summary>
        public static object DeserializeObject(string json)
        {
            if (json == null) return null;
            var reader = new JsonTextReader(new System.IO.StringReader(json)) { DateParseHandling = DateParseHandling.None };
            return PlayFabJsonSettings.ToPlain(JToken.ReadFrom(reader));
        }
    }

    public static class PlayFabSimpleJson
    {
        public static object DeserializeObject(string json, Type type)
        {
            return JsonConvert.DeserializeObject(json, type, PlayFabJsonSettings.Settings);
        }
    }

    /// <summary>The shared serializer settings: public fields and read-write properties; events and the
    /// rules' bookkeeping fields (Dirty, Added, originalValue) are left out, as the CloudScript side left them out.</summary>
    internal static class PlayFabJsonSettings
    {
        public static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            ContractResolver = new FieldsContractResolver(),
            Converters = { new StringEnumConverter() },
            NullValueHandling = NullValueHandling.Ignore,
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            DateParseHandling = DateParseHandling.None,
        };

        public static readonly JsonSerializer Serializer = JsonSerializer.Create(Settings);

        public static object ToPlain(JToken token)
        {
            switch (token.Type)
            {
                case JTokenType.Object:
                    // Objects become a plain Dictionary<string, object> and arrays a List<object>
                    // in this stub, unlike PlayFab's SimpleJson, whose untyped parse gives its own
                    // JsonObject and JsonArray types; code that reads them as IDictionary<string,
                    // object> or IList works with either.
                    var dict = new Dictionary<string, object>();
                    foreach (var p in (JObject)token) dict[p.Key] = ToPlain(p.Value);
                    return dict;
                case JTokenType.Array:
                    var list = new List<object>();
                    foreach (var t in (JArray)token) list.Add(ToPlain(t));
                    return list;
                case JTokenType.Integer:
                    var v = ((JValue)token).Value;
                    if (v is System.Numerics.BigInteger big) return (double)big;
                    long l = Convert.ToInt64(v);
                    return l >= 0 ? (object)(ulong)l : l;
                case JTokenType.Float: return Convert.ToDouble(((JValue)token).Value);
                case JTokenType.Null:
                case JTokenType.Undefined: return null;
                case JTokenType.Boolean: return (bool)token;
                default: return ((JValue)token).Value is string s ? s : token.ToString();
            }
        }

        class FieldsContractResolver : DefaultContractResolver
        {
            static readonly HashSet<string> Noisy = new HashSet<string> { "Dirty", "Added", "originalValue" };

            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                var members = new List<MemberInfo>();
                foreach (var f in objectType.GetFields(BindingFlags.Public | BindingFlags.Instance))
                    members.Add(f);
                // anonymous objects (e.g. a CloudScript FunctionParameter) are written through their read-only properties
                bool anonymous = objectType.IsDefined(typeof(System.Runtime.CompilerServices.CompilerGeneratedAttribute), false);
                foreach (var p in objectType.GetProperties(BindingFlags.Public | BindingFlags.Instance))
                    if (p.CanRead && p.GetIndexParameters().Length == 0 && (anonymous || p.GetSetMethod() != null))
                        members.Add(p);
                return members;
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var prop = base.CreateProperty(member, memberSerialization);
                var type = prop.PropertyType;
                if (IsEvent(type) || typeof(Delegate).IsAssignableFrom(type)
                    || (typeof(DirtyValue).IsAssignableFrom(member.DeclaringType) && Noisy.Contains(member.Name)))
                {
                    prop.Ignored = true;
                    return prop;
                }
                if (member is FieldInfo field && field.IsInitOnly)
                {
                    // readonly fields too (e.g. AssetDefinition): set through reflection
                    prop.ValueProvider = new ReflectionValueProvider(field);
                    prop.Writable = true;
                }
                return prop;
            }

            static bool IsEvent(Type t)
            {
                if (t == typeof(Event0)) return true;
                if (!t.IsGenericType) return false;
                var def = t.GetGenericTypeDefinition();
                return def == typeof(Event1<>) || def == typeof(Event2<,>);
            }
        }
    }
}

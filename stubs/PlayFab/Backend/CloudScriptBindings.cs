// Stand-in for the PlayFab backend: binds the HeliumMetagame Host delegates for the CloudScript side, as the client's
// MetagameBindings does (delegates the client already bound are left alone; both run in one process).
using System;
using System.Reflection;
using HeliumMetagame.DataModels;
using HeliumMetagame.Util;
using PlayFab.Json;

namespace PlayFab.Backend
{
    internal static class CloudScriptBindings
    {
        public static void Bind()
        {
            // Host.Platform stays Unity (its default): these are the C# rules, the same code path the client runs.
            Host.CallInContext0 = Host.CallInContext0 ?? ((action, context) => action());
            Host.CallInContext1 = Host.CallInContext1 ?? ((action, arg, context) => Invoke(action, arg));
            Host.CallInContext2 = Host.CallInContext2 ?? ((action, arg1, arg2, context) => Invoke(action, arg1, arg2));
            Host.GetTypeName = Host.GetTypeName ?? (o => o.GetType().Name);
            Host.ParseJson = Host.ParseJson ?? (o => JsonWrapper.DeserializeObject((string)o));
            Host.IsNull = Host.IsNull ?? (o => o == null);
            Host.Random = Host.Random ?? ((min, max) => { lock (PlayFabBackend.Random) return PlayFabBackend.Random.Next(min, max); });
            Host.ListAdd = Host.ListAdd ?? ListAdd;
            Host.IsDirtyValue = Host.IsDirtyValue ?? (o => o is DirtyValue);
            Host.FlattenDictStructure = Host.FlattenDictStructure ?? (o => o);
            Host.DeleteVariable = Host.DeleteVariable ?? ((o, name) => { });
            Host.DeleteVariables = Host.DeleteVariables ?? ((o, names) => { });
        }

        static void Invoke(object action, params object[] args)
        {
            try
            {
                ((Delegate)action).DynamicInvoke(args);
            }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }

        /// <summary>Appends an item to a typed array and returns the new array.</summary>
        static object ListAdd(object arrayObj, object item)
        {
            var array = (Array)arrayObj;
            var grown = Array.CreateInstance(array.GetType().GetElementType(), array.Length + 1);
            Array.Copy(array, grown, array.Length);
            grown.SetValue(item, array.Length);
            return grown;
        }
    }
}

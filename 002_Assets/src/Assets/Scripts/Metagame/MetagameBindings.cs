/*
 * Connects the HeliumMetagame library's Logger events and Host hooks to Unity and the local
 * logger, so the library can log, parse JSON, draw random numbers, call back listeners and edit
 * arrays here. Bind does all of the wiring. The array hooks leave the array they are given
 * unchanged and return a new array when they add or remove an item. The callback hooks try common
 * delegate shapes with direct casts first and fall back to reflection.
 */
using System;
using RalneVia.DJLogging;
using HeliumMetagame.Actions;
using HeliumMetagame.DataModels;
using HeliumMetagame.Util;
using PlayFab.Json;
using UnityEngine;

namespace Assets.Scripts.Metagame
{
    public static class MetagameBindings
    {
        public static void Bind()
        {
            HeliumMetagame.Util.Logger.EvtLogInfo += s => DJLog.LogInfo("(METAGAME) " + s);
            HeliumMetagame.Util.Logger.EvtLogWarning += s => DJLog.LogWarning("(METAGAME) " + s);
            HeliumMetagame.Util.Logger.EvtLogError += s => DJLog.LogError("(METAGAME) " + s);
            // The exception text goes on a new line after the message.
            HeliumMetagame.Util.Logger.EvtLogException += (s, exc) => DJLog.LogError("(METAGAME) " + s + "\n" + exc);
            
            // The context argument is ignored, and the callback runs at once on the calling
            // thread.
            Host.CallInContext0 = (action, o) => action();

            Host.CallInContext1 = CallInContext1;
            
            Host.CallInContext2 = CallInContext2;

            // Gives the short type name without its namespace, and throws on null.
            Host.GetTypeName = o => o.GetType().Name;
            // The input must be a string; any other type throws an InvalidCastException at the
            // cast.
            Host.ParseJson = o => JsonWrapper.DeserializeObject((string)o);
            
            Host.Platform = Platform.Unity;
            Host.IsNull = o => o == null;
            
            Host.Random = UnityEngine.Random.Range;

            Host.ListAdd = (arrayObj, itemObj) =>
            {
                // The item's type is tested before the array's type, so an EntityItem item with an
                // array that is not EntityItem[] throws at the cast. A null item matches no `is`
                // test and ends up in ListAddItem.
                if (itemObj is EntityItem)
                    return ListAddEntityItem(arrayObj, itemObj);
                if (itemObj is DString)
                    return ListAddDString(arrayObj, itemObj);
                if (arrayObj is Array)
                    return ListAddItem((Array)arrayObj, itemObj);
                
                throw new NotImplementedException();
            };

            Host.ListRemove = (arrayObj, itemObj) =>
            {
                var array = (Array)arrayObj;
                // IndexOf compares with Equals, so only the first matching element is removed; if
                // there is no match, the same array instance comes back.
                int index = Array.IndexOf(array, itemObj);
                if (index < 0)
                    return array;
                var shrunk = Array.CreateInstance(array.GetType().GetElementType(), array.Length - 1);
                Array.Copy(array, 0, shrunk, 0, index);
                // For [a, b, c], removing b gives index 1: a is copied first, then the one element
                // after b goes to index 1, giving [a, c].
                Array.Copy(array, index + 1, shrunk, index, array.Length - index - 1);
                return shrunk;
            };

            Host.IsDirtyValue = o => o is DirtyValue;
            // Deleting variables and flattening dictionaries shape the JSON on CloudScript; a C# object stays as it is.
            Host.DeleteVariable = (o, name) => { };
            Host.DeleteVariables = (o, names) => { };
            Host.FlattenDictStructure = o => o;
        }

        // Any other element type: a typed array one longer.
        private static object ListAddItem(Array array, object item)
        {
            // The new array keeps the original element type; for a string[] of length 2, the
            // result is a string[] of length 3 with the item at index 2.
            var grown = Array.CreateInstance(array.GetType().GetElementType(), array.Length + 1);
            Array.Copy(array, grown, array.Length);
            grown.SetValue(item, array.Length);
            return grown;
        }

        private static object ListAddEntityItem(object arrayObj, object itemObj)
        {
            var array = (EntityItem[])arrayObj;
            var item = (EntityItem) itemObj;
            
            // Array.Resize allocates a new array and changes only the local reference, so the
            // caller's array keeps its old length.
            Array.Resize(ref array, array.Length + 1);
            array[array.Length - 1] = item;
            return array;
        }
        
        private static object ListAddDString(object arrayObj, object itemObj)
        {
            var array = (DString[])arrayObj;
            var item = (DString) itemObj;
            
            Array.Resize(ref array, array.Length + 1);
            array[array.Length - 1] = item;
            return array;
        }

        private static void CallInContext1(object action, object arg, object context)
        {
            var iAction = action as Action<int>;
            var sAction = action as Action<string>;
            var fAction = action as Action<float>;
            var oAction = action as Action<object>;
            var arrayAction = action as Action<ArrayEvent<EntityItem>>;

            // Action<object> is checked first: through delegate variance it would also match
            // Action<string>, and that branch's cast would throw for a non-string argument. The
            // int and float casts unbox, so a boxed long or double throws.
            if (oAction != null)
                oAction(arg);
            else if (iAction != null)
                iAction((int) arg);
            else if (sAction != null)
                sAction((string) arg);
            else if (fAction != null)
                fAction((float) arg);
            else if (arrayAction != null)
                arrayAction((ArrayEvent<EntityItem>)arg);
            else if (action is Delegate)
                Invoke((Delegate)action, arg);
            else
                throw new ArgumentOutOfRangeException(action.GetType().ToString());
        }

        private static void CallInContext2(object action, object arg1, object arg2, object context)
        {
            var iAction = action as Action<int, int>;
            var sAction = action as Action<string, string>;
            var fAction = action as Action<float, float>;
            var oAction = action as Action<object, object>;
            var sIAction = action as Action<string, int>;

            if (oAction != null)
                oAction(arg1, arg2);
            else if (iAction != null)
                iAction((int) arg1, (int) arg2);
            else if (sAction != null)
                sAction((string) arg1, (string) arg2);
            else if (fAction != null)
                fAction((float) arg1, (float) arg2);
            else if (sIAction != null)
                sIAction((string) arg1, (int) arg2);
            else if (action is Delegate)
                Invoke((Delegate)action, arg1, arg2);
            else
                throw new ArgumentOutOfRangeException(action.GetType().ToString());
        }

        // Listeners of other value types (long, bool, PlayerStatistic, other ArrayEvents...).
        private static void Invoke(Delegate action, params object[] args)
        {
            try
            {
                action.DynamicInvoke(args);
            }
            catch (System.Reflection.TargetInvocationException e)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }
    }
}

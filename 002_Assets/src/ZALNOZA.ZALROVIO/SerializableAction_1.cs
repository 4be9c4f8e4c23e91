/*
 * A serialized one-argument action: Invoke places the argument in slot 0 of the static
 * InvokeArguments array, which all instances share and which is not cleared afterwards.
 */
using System;
using ZALNOZA.ZALROVIO.Internal;
using UnityEngine;

namespace ZALNOZA.ZALROVIO
{
    [Serializable]
    public class SerializableAction<T> : SerializableActionBase
    {
        protected sealed override DelegateAdapter GetAdapter()
        {
            return ActionAdapter.Create<T>(Object, GetMethodInfo(), Delay);
        }

        public void Invoke(T arg)
        {
            InvokeArguments[0] = arg;
            DynamicInvoke(InvokeArguments);
        }
    }
}

/*
 * A serialized four-argument action: Invoke fills all four slots of the static InvokeArguments
 * array, which every instance shares, then calls DynamicInvoke. That array has exactly four slots,
 * so this is the widest arity it can carry.
 */
using System;
using ZALNOZA.ZALROVIO.Internal;
using UnityEngine;

namespace ZALNOZA.ZALROVIO
{
    [Serializable]
    public class SerializableAction<T1, T2, T3, T4> : SerializableActionBase
    {
        protected sealed override DelegateAdapter GetAdapter()
        {
            return ActionAdapter.Create<T1, T2, T3, T4>(Object, GetMethodInfo(), Delay);
        }

        public void Invoke(T1 arg1, T2 arg2, T3 arg3, T4 arg4)
        {
            InvokeArguments[0] = arg1;
            InvokeArguments[1] = arg2;
            InvokeArguments[2] = arg3;
            InvokeArguments[3] = arg4;
            DynamicInvoke(InvokeArguments);
        }
    }
}

/*
 * A serialized zero-argument action: GetAdapter builds an ActionAdapter from the stored object,
 * resolved method and delay, and Invoke passes null arguments.
 */
using System;
using ZALNOZA.ZALROVIO.Internal;
using UnityEngine;

namespace ZALNOZA.ZALROVIO
{
    [Serializable]
    public class SerializableAction : SerializableActionBase
    {
        protected sealed override DelegateAdapter GetAdapter()
        {
            return ActionAdapter.Create(Object, GetMethodInfo(), Delay);
        }

        public void Invoke()
        {
            DynamicInvoke(null);
        }
    }
}

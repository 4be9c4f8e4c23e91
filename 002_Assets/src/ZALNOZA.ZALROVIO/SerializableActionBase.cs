/*
 * For serialized actions using cached arguments, builds the adapter with the stored argument
 * values fixed in, along with the object, method and delay.
 */
using System;
using ZALNOZA.ZALROVIO.Internal;

namespace ZALNOZA.ZALROVIO
{
    [Serializable]
    public abstract class SerializableActionBase : SerializableDelegate
    {
        protected sealed override DelegateAdapter ConstructAdapter()
        {
            return ActionAdapter.Create(Object, GetMethodInfo(), Delay, GetArgumentValues());
        }
    }
}

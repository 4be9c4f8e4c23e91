/*
 * A non-generic SerializableEvent<string>, so Unity can serialize it as a field.
 */
using System;
using ZALNOZA.ZALROVIO;

namespace Assets.Scripts.Utilities
{
    [Serializable]
    public class StringEvent : SerializableEvent<string>
    {

    }
}

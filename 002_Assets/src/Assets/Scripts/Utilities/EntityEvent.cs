/*
 * A non-generic SerializableEvent<Entity>, so Unity can serialize it as a field.
 */
using System;
using Assets.Scripts.Battles.Entities.Data;
using ZALNOZA.ZALROVIO;

namespace Assets.Scripts.Utilities
{
    [Serializable]
    public class EntityEvent : SerializableEvent<Entity>
    {

    }
}

/*
 * Defines empty serializable classes that fix the type arguments of SerializableEvent for four
 * payloads: an int with a Vector2, a Vector2, a GameObject, and a GameObject with a float. None
 * adds members, so each differs from the others only in its type arguments.
 */
using System;
using ZALNOZA.ZALROVIO;
using UnityEngine;

namespace Assets.Scripts.Utilities
{
    [Serializable]
    public class IntVector2Event : SerializableEvent<int, Vector2>
    {

    }

    [Serializable]
    public class Vector2Event : SerializableEvent<Vector2>
    {

    }

    [Serializable]
    public class GameObjectEvent : SerializableEvent<GameObject>
    {

    }

    [Serializable]
    public class GameObjectFloatEvent : SerializableEvent<GameObject, float>
    {

    }
}

/*
 * Concrete serializable UnityEvent subclasses for int, float, GameMode and EntityId, since the
 * inspector cannot serialize generic UnityEvent fields directly.
 */
namespace Assets.Scripts.Utilities
{
    using Battles.Entities;
    using Battles.MatchManagement.GameModes;
    using System;
    using UnityEngine.Events;

    [Serializable]
    public class UnityEvent_Int : UnityEvent<int>
    {
    }

    [Serializable]
    public class UnityEvent_Float : UnityEvent<float>
    {
    }

    [Serializable]
    public class UnityEvent_GameMode : UnityEvent<GameMode>
    {
    }

    [Serializable]
    public class UnityEvent_EntityId : UnityEvent<EntityId>
    {
    } 
}

using Assets.Scripts.Utilities;
using UnityEngine;

namespace Assets.Scripts.Battles.Players.Ai
{
    /// <summary>
    /// Each ScriptedAi instantiates its own copy, so fields can hold per-AI state.
    /// </summary>
    public abstract class ScriptedAiBehaviour : DJScriptableObject
    {
        /// <summary>The behaviour's copy for one AI, started on the server with it.</summary>
        public virtual void Begin(ScriptedAi ai)
        {
        }

        /// <summary>Each frame of the AI on the server.</summary>
        public virtual void Tick(ScriptedAi ai)
        {
        }
    }
}

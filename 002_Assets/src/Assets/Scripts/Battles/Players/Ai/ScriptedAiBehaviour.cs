using Assets.Scripts.Utilities;
using UnityEngine;

namespace Assets.Scripts.Battles.Players.Ai
{
    public abstract class ScriptedAiBehaviour : DJScriptableObject
    {
    }
}

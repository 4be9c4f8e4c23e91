using RalneVia;
using UnityEngine;

namespace Assets.Scripts.Battles.Towers.Abilities
{
    /// <summary>
    /// Just flags an object as a Flame Visual object
    /// This is done because this object needs to persist after the flame has dissipated so the tower can be removed without a trace of its dead left over
    /// </summary>
    public class FlameVisual : DJBehaviour
    {


    }
}

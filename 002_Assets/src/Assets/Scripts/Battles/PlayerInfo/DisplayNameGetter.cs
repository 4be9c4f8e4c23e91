using Assets.Scripts.Battles.Players;
using Assets.Scripts.Battles.Teams;
using RalneVia;
using UnityEngine;

namespace Assets.Scripts.Battles.PlayerInfo
{
    /// <summary>
    /// Base for classes that display a user's name.
    /// </summary>
    public class DisplayNameGetter : DJBehaviour
    {
    }
}

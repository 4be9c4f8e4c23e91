/*
 * Declares an empty DJBehaviour component with no fields or behaviour.
 */
using Assets.Scripts.Battles.Entities.Bootstrapping;
using Assets.Scripts.Battles.Entities.Bootstrapping.Data;
using RalneVia;
using UnityEngine;

namespace Assets.Scripts.Battles.Grids
{
    public class EntityGridSettings : DJBehaviour
    {
    }
}

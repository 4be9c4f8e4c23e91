/*
 * Component that only holds an array of PathPoints for a ship placement location; it has no
 * behaviour of its own.
 */
using RalneVia;
using UnityEngine;

namespace Assets.Scripts.Battles.AI
{
    public class AiShipPlacementLocation : DJBehaviour
    {
        public PathPoint[] StartPoints;
    }
}

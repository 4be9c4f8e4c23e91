/*
 * One entity found on a path: how far along it is, its team, whether it is on the viewer's own
 * team, and its AoI radius. Comparison uses RatioFromShip only.
 */
using Assets.Scripts.Battles.Teams;
using UnityEngine;

namespace Assets.Scripts.Battles.AI
{
    public class PathOccupant : System.IComparable<PathOccupant>
    {
        public float DistanceFromShip;
        public float RatioFromShip;
        public int LastPathIndex;
        public float AoiRadius;
        public TeamID Team;
        public bool Mine;
        public GameObject Occupant;

        public int CompareTo(PathOccupant orderToCompare)
        {
            // Any instance ranks after null, and equal ratios compare as 0, so List.Sort may leave
            // such occupants in either order.
            if (orderToCompare == null)
                return 1;

            else if (orderToCompare.RatioFromShip < this.RatioFromShip)
                return 1;

            else if (orderToCompare.RatioFromShip > this.RatioFromShip)
                return -1;

            else
                return 0;
        }
    }
}

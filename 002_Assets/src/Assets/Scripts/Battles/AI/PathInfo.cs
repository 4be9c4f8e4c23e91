/*
 * One route as an ordered list of PathPoints, together with its total length and a list of
 * occupants that AiPathsUser clears and refills.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Battles.AI
{
    public class PathInfo
    {
        public PathInfo(List<PathPoint> points)
        {
            Points = points;

            // The length is summed once here, so moving points later does not change it; a single
            // point gives 0.
            for (int i = 0; i < Points.Count - 1; i++)
            {
                Distance += Vector2.Distance(Points[i].transform.position, Points[i + 1].transform.position);
            }

            Occupants = new List<PathOccupant>();
        }

        public float Distance { get; private set; }
        public List<PathPoint> Points { get; private set; }

        public List<PathOccupant> Occupants;
    }
}

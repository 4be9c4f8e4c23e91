/*
 * Holds a scene's starting path points. Through a context-menu action, it fills in each point's
 * Previous links by walking the Next links outward from every start.
 */
using System.Collections.Generic;
using UnityEngine;
using RalneVia;

namespace Assets.Scripts.Battles.AI
{
    public class AiPaths : DJBehaviour
    {
        [SerializeField]
        private PathPoint[] startingPoints;

        public PathPoint[] StartingPoints
        {
            get { return startingPoints; }
        }

        private HashSet<PathPoint> pointCache;

        /// <summary>
        /// Editor-time step: run it after editing the point graph so that the Previous lists match
        /// the Next links.
        /// </summary>
        [ContextMenu("Post Edit Process")]
        public void PostEditProcess()
        {
            HookupPoints();
        }

        private void HookupPoints()
        {
            for (int i = 0; i < startingPoints.Length; i++)
            {
                startingPoints[i].HookupPoints();
            }
        }
    }
}

/*
 * Node of an editor-built path graph, linked through serialized Next and Previous lists. It draws
 * itself and its Next links as red gizmos. When added or reset, it renames itself from its
 * instance ID. HookupPoints walks the Next links recursively and adds this point to each
 * successor's Previous list.
 */
using System.Collections.Generic;
using UnityEngine;
using RalneVia;

namespace Assets.Scripts.Battles.AI
{
    public class PathPoint : DJBehaviour
    {
        [SerializeField]
        private List<PathPoint> previous;
        [SerializeField]
        private List<PathPoint> next;

        public List<PathPoint> Previous
        {
            get { return previous; }
        }

        public List<PathPoint> Next
        {
            get { return next; }
        }

        private void OnDrawGizmos()
        {
            Gizmos.color = new Color(.9f, .1f, .1f, .75f);
            Gizmos.DrawSphere(transform.position, .2f);

            Gizmos.color = new Color(.9f, .1f, .1f, 1f);
            foreach (PathPoint point in next)
            {
                if (point != null)
                {
                    Gizmos.DrawLine(transform.position, point.transform.position);
                }
            }
        }

        private void Reset()
        {
            SetName();
        }

        [ContextMenu("Set Name")]
        private void SetName()
        {
            // Uses the first four digits of the absolute instance ID, so -123456 gives Point-1234.
            // An ID with fewer than four digits makes Substring throw.
            name = "Point-" + Mathf.Abs(GetInstanceID()).ToString().Substring(0, 4);
        }

        /// <summary>
        /// The Contains check keeps Previous free of duplicates when several routes reach the same
        /// point. Recursion needs Next links without cycles.
        /// </summary>
        public void HookupPoints()
        {
            for (int i = 0; i < next.Count; i++)
            {
                var nextPoint = next[i];

                if (nextPoint == null)
                    continue;

                if (!nextPoint.Previous.Contains(this))
                    nextPoint.Previous.Add(this);

                nextPoint.HookupPoints();
            }
        }
    }
}

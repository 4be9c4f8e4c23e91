/*
 * Turns a graph of PathPoints into every start-to-end route and records which entities sit on each
 * route and how far along they are. SetStartingPoints expands branches into separate PathInfo
 * objects. UpdatePaths then sweeps a circle along every segment, keeps each collider's best
 * segment hit, and stores the results as PathOccupant entries sorted by RatioFromShip. Paths are
 * refreshed again whenever the TerrainManager reports a change. The raycast buffer and the
 * collider cache are fields shared by all paths, and each UpdatePath call reuses them.
 */
using System.Collections.Generic;
using Assets.Scripts.Battles.BattleData;
using Assets.Scripts.Battles.Maps;
using Assets.Scripts.Battles.Stats;
using Assets.Scripts.Battles.Teams;
using Assets.Scripts.Utilities;
using RalneVia;
using UnityEngine;

namespace Assets.Scripts.Battles.AI
{
    public partial class AiPathsUser : DJBehaviour
    {
        public const float NearBuffer = 15;
        /// <summary>
        /// Scales an entity's AoI radius stat before it is intersected with a segment; for example,
        /// 10 becomes 9.
        /// </summary>
        public const float AoiRadiusMultiplier = 0.9f;

        [SerializeField]
        private float occupantDetectionRadius;
        [SerializeField]
        private Stat aoiRadius;
        [SerializeField]
        private LayerMask occupantAoiMask;

        [ComponentRef]
        private Team team;

        /// <summary>
        /// Null until SetStartingPoints runs; UpdatePaths returns early before then.
        /// </summary>
        public List<PathInfo> Paths { get; private set; }

        /// <summary>
        /// Fixed at 20 entries, so a segment sweep records at most 20 colliders.
        /// </summary>
        private RaycastHit2D[] nonAllocHits;

        /// <summary>
        /// Best hit per collider across all segments of one path; it is cleared at the start of
        /// every UpdatePath.
        /// </summary>
        private Dictionary<Collider2D, HitTuple> hitCache;

        private struct HitTuple
        {
            public Vector2 ClosestPoint;
            public float DistanceToClosestPointSq;
            public float DistanceFromShip;
            public Collider2D Occupant;
            public int LastPathIndex;
        }

        /// <summary>
        /// The handler ignores the changed position and radius and recomputes occupants on every
        /// path.
        /// </summary>
        void Start()
        {
            Singletons.Get<TerrainManager>().OnTerrainChanged += (position, radius) =>
            {
                // update your paths no matter what
                UpdatePaths();
            };
        }

        /// <summary>
        /// Buffers are allocated in the constructor, so they exist before any Unity callback runs.
        /// </summary>
        public AiPathsUser()
        {
            hitCache = new Dictionary<Collider2D, HitTuple>();
            nonAllocHits = new RaycastHit2D[20];
        }

        /// <summary>
        /// Each start point gets its own build list, and branching happens inside BuildPathPoints,
        /// so one start can yield several paths.
        /// </summary>
        public void SetStartingPoints(PathPoint[] points)
        {
            Paths = new List<PathInfo>();
            foreach (var point in points)
            {
                List<PathPoint> pathPoints = new List<PathPoint>();
                BuildPathPoints(point, pathPoints);
            }
            
            // populate paths
            UpdatePaths();
        }

        public void UpdatePaths()
        {
            if (Paths == null) return;

            foreach (PathInfo path in Paths)
            {
                UpdatePath(path);
            }
        }

        /// <summary>
        /// distAccum holds the summed length of the segments before the current one. Segment i is
        /// swept from point i towards point i+1 for exactly that segment's length.
        /// </summary>
        private void UpdatePath(PathInfo path)
        {
            float distAccum = 0;
            path.Occupants.Clear();

            hitCache.Clear();

            for (int i = 0; i < path.Points.Count - 1; i++)
            {
                Vector3 pathPointA = path.Points[i].transform.position;
                Vector3 pathPointB = path.Points[i + 1].transform.position;
                Vector3 dif = pathPointB - pathPointA;

                int results = Physics2D.CircleCastNonAlloc(pathPointA, occupantDetectionRadius, dif, nonAllocHits, dif.magnitude, occupantAoiMask);
                for (int j = 0; j < results && j < nonAllocHits.Length; j++)
                {
                    var hit = nonAllocHits[j];

                    // entity radius * 0.9 (get aoiRadius stat)
                    float aoiRadiusStat = hit.transform.root.GetComponent<StatLoader>().GetValue(aoiRadius);
                    float radiusForThisHit = (aoiRadiusStat * AoiRadiusMultiplier);

                    // get the intersection point of the path + the entity
                    Vector2 result;
                    bool intersected = GameMath.ClosestIntersection(hit.transform.position, radiusForThisHit, pathPointA, pathPointB, out result);

                    // Colliders that the sweep touches but whose reduced circle does not meet the
                    // segment are skipped.
                    if (!intersected)
                    {
                        continue;
                    }

                    HitTuple tuple = new HitTuple();
                    float ratioFromA;

                    tuple.ClosestPoint = GameMath.GetClosestPointOnLineSegment(pathPointA, pathPointB, hit.transform.position, out ratioFromA);

                    tuple.DistanceToClosestPointSq = (tuple.ClosestPoint - (Vector2)hit.transform.position).sqrMagnitude;
                    tuple.DistanceFromShip = distAccum + ratioFromA;


                    tuple.Occupant = hit.collider;
                    
                    // This assignment replaces the one above: the stored distance is the length
                    // before this segment plus GameMath.NegativeSqrt of ratioFromA.
                    tuple.DistanceFromShip = distAccum + GameMath.NegativeSqrt(ratioFromA);

                    tuple.LastPathIndex = i;

                    HitTuple currentHit;
                    // When a collider is hit on several segments, the hit whose closest point lies
                    // nearest its centre is kept; on a tie, the later segment wins.
                    if (hitCache.TryGetValue(hit.collider, out currentHit))
                    {
                        if (tuple.DistanceToClosestPointSq > currentHit.DistanceToClosestPointSq)
                            continue;
                    }

                    hitCache[hit.collider] = tuple;   
                }
                
                distAccum += Vector2.Distance(pathPointA, pathPointB);
            }

            foreach (var item in hitCache)
            {
                HitTuple tuple = item.Value;

                PathOccupant occupant = new PathOccupant();

                // Dividing by the path's total length means a path whose points all coincide
                // divides by zero.
                occupant.RatioFromShip = tuple.DistanceFromShip / path.Distance;
                occupant.DistanceFromShip = tuple.DistanceFromShip;
                occupant.Occupant = tuple.Occupant.transform.root.gameObject;
                occupant.AoiRadius = occupant.Occupant.transform.root.GetComponent<StatLoader>().GetValue(aoiRadius);

                // The occupant's root object must carry a Team component; Mine compares it with
                // this object's team.
                Team cachedTeam = occupant.Occupant.GetComponent<Team>();
                occupant.Team = cachedTeam.TeamIdentifier;
                occupant.Mine = cachedTeam.TeamIdentifier == team.TeamIdentifier;
                occupant.LastPathIndex = item.Value.LastPathIndex;

                path.Occupants.Add(occupant);

                // Draws a line in the Scene view for 10 seconds from the closest path point to the
                // occupant, white for own team and red otherwise.
                Debug.DrawLine(tuple.ClosestPoint, occupant.Occupant.transform.position, occupant.Mine ? Color.white : Color.red, 10);
            }

            // Ascending RatioFromShip through PathOccupant.CompareTo, so the smallest ratio comes
            // first.
            path.Occupants.Sort();
        }

        /// <summary>
        /// Depth-first expansion. The point is appended; a point with no Next ends a path; each
        /// extra branch gets a copy of the list so far, and the first branch reuses the list
        /// itself. Example: A→B with B→C and B→D adds [A,B,D] first and then [A,B,C]. The Next
        /// links must not form a cycle, because recursion stops only at a point with no Next.
        /// </summary>
        private void BuildPathPoints(PathPoint point, List<PathPoint> currentBuild)
        {
            if (point == null)
            {
                if (currentBuild.Count > 0)
                {
                    LogError(
                        "Error building path! Point % had a null next value.",
                        currentBuild[currentBuild.Count - 1].name);
                }
                else
                {
                    LogError("Error building path! Starting point was null");
                }
                return;
            }

            currentBuild.Add(point);

            if (point.Next.Count == 0)
            {
                // build path
                Paths.Add(new PathInfo(currentBuild));
                return;
            }

            for (int i = 1; i < point.Next.Count; i++)
            {
                // dupe the build list
                List<PathPoint> cache = new List<PathPoint>(currentBuild);
                // give the new list to the new path
                BuildPathPoints(point.Next[i], cache);
            }

            // give your current list to the first point
            BuildPathPoints(point.Next[0], currentBuild);
        }
    }

}

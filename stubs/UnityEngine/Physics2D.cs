// Stand-in for the Unity engine's 2D physics queries (Physics2D, Collider2D and its circle, box and polygon shapes, RaycastHit2D,
// ContactFilter2D): queries test plain geometry against the live, enabled colliders in world space (position, rotation about z and
// scale of their transforms). There is no simulation: nothing moves and no collision messages are sent.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public struct RaycastHit2D
	{
		public Collider2D collider { get; set; }
		public Vector2 point { get; set; }
		public Vector2 normal { get; set; }
		public Vector2 centroid { get; set; }
		public float distance { get; set; }
		public float fraction { get; set; }
		/// <summary>
		/// This gives the collider's transform even when the collider is attached to a Rigidbody2D;
		/// Unity's RaycastHit2D.transform gives the Rigidbody2D's transform first and falls back to
		/// the collider's.
		/// </summary>
		public Transform transform { get { return collider != null ? collider.transform : null; } }
		public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
	}

	public struct ContactFilter2D
	{
		public bool useTriggers, useLayerMask, useDepth;
		public LayerMask layerMask;
		public float minDepth, maxDepth;
		public ContactFilter2D NoFilter() { useTriggers = true; useLayerMask = useDepth = false; return this; }
		public void SetLayerMask(LayerMask mask) { layerMask = mask; useLayerMask = true; }
		public void ClearLayerMask() { useLayerMask = false; }
		/// <summary>
		/// useDepth, minDepth and maxDepth are ignored here, unlike Unity, which keeps only
		/// colliders whose z lies in that range when useDepth is set.
		/// </summary>
		internal bool Accepts(Collider2D c)
		{
			return (useTriggers || !c.isTrigger) && (!useLayerMask || ((1 << c.gameObject.layer) & layerMask) != 0);
		}
	}

	/// <summary>A collider's world shape: a circle (center, radius) or a polygon (vertices), with the geometry the queries need.</summary>
	internal sealed class Shape2D
	{
		public Vector2 Center;
		public float Radius;
		public Vector2[] Points;

		public static Shape2D Circle(Vector2 c, float r) { return new Shape2D { Center = c, Radius = r }; }
		public static Shape2D Polygon(params Vector2[] points) { return new Shape2D { Points = points, Center = points.Length == 0 ? Vector2.zero : points.Aggregate((a, b) => a + b) / points.Length }; }
		public static Shape2D Box(Vector2 center, Vector2 size, float angle)
		{
			Quaternion q = Quaternion.Euler(0, 0, angle);
			Vector2 h = size * 0.5f;
			return Polygon(new[] { new Vector2(-h.x, -h.y), new Vector2(h.x, -h.y), new Vector2(h.x, h.y), new Vector2(-h.x, h.y) }.Select(p => center + (Vector2)(q * p)).ToArray());
		}

		static float Cross(Vector2 a, Vector2 b) { return a.x * b.y - a.y * b.x; }
		static Vector2 ClosestOnSegment(Vector2 p, Vector2 a, Vector2 b)
		{
			Vector2 e = b - a;
			float t = e.sqrMagnitude < 1e-12f ? 0f : Mathf.Clamp01(Vector2.Dot(p - a, e) / e.sqrMagnitude);
			return a + e * t;
		}
		IEnumerable<(Vector2 a, Vector2 b)> Edges() { for (int i = 0; i < Points.Length; i++) { yield return (Points[i], Points[(i + 1) % Points.Length]); } }

		public bool Contains(Vector2 p)
		{
			if (Points == null) { return (p - Center).sqrMagnitude <= Radius * Radius; }
			bool inside = false;
			foreach (var (a, b) in Edges()) { if ((a.y > p.y) != (b.y > p.y) && p.x < a.x + (p.y - a.y) * (b.x - a.x) / (b.y - a.y)) { inside = !inside; } }
			return inside;
		}
		public Vector2 Closest(Vector2 p)
		{
			if (Points == null) { Vector2 d = p - Center; return d.sqrMagnitude < 1e-12f ? Center + Vector2.right * Radius : Center + d.normalized * Radius; }
			return Edges().Select(e => ClosestOnSegment(p, e.a, e.b)).OrderBy(c => (c - p).sqrMagnitude).FirstOrDefault();
		}
		/// <summary>Distance from p to the shape; 0 inside it.</summary>
		public float Distance(Vector2 p) { return Contains(p) ? 0f : (Closest(p) - p).magnitude; }

		public bool Overlaps(Shape2D o)
		{
			if (Points == null) { return o.Distance(Center) <= Radius; }
			if (o.Points == null) { return Distance(o.Center) <= o.Radius; }
			if (Points.Any(o.Contains) || o.Points.Any(Contains)) { return true; }
			return Edges().Any(e => o.Edges().Any(f => RaySegment(e.a, e.b - e.a, f.a, f.b) <= 1f));
		}

		static float RayCircle(Vector2 o, Vector2 d, Vector2 c, float r)
		{
			Vector2 f = o - c;
			float b = Vector2.Dot(f, d), cc = f.sqrMagnitude - r * r;
			if (cc <= 0f) { return 0f; }
			float disc = b * b - cc;
			if (disc < 0f) { return float.PositiveInfinity; }
			float t = -b - Mathf.Sqrt(disc);
			return t >= 0f ? t : float.PositiveInfinity;
		}
		static float RaySegment(Vector2 o, Vector2 d, Vector2 a, Vector2 b)
		{
			Vector2 e = b - a;
			float denom = Cross(d, e);
			if (Mathf.Abs(denom) < 1e-12f) { return float.PositiveInfinity; }
			float t = Cross(a - o, e) / denom, u = Cross(a - o, d) / denom;
			return t >= 0f && u >= 0f && u <= 1f ? t : float.PositiveInfinity;
		}

		/// <summary>Distance along the unit direction d at which a circle of radius r moving from o first touches the shape (0 when it starts touching).</summary>
		public float Cast(Vector2 o, Vector2 d, float r)
		{
			if (Distance(o) <= r) { return 0f; }
			if (d == Vector2.zero) { return float.PositiveInfinity; }
			if (Points == null) { return RayCircle(o, d, Center, Radius + r); }
			float best = float.PositiveInfinity;
			foreach (var (a, b) in Edges())
			{
				Vector2 n = Vector2.Perpendicular((b - a).normalized) * r;
				best = Mathf.Min(best, Mathf.Min(RaySegment(o, d, a + n, b + n), RaySegment(o, d, a - n, b - n)));
				if (r > 0f) { best = Mathf.Min(best, Mathf.Min(RayCircle(o, d, a, r), RayCircle(o, d, b, r))); }
			}
			return best;
		}

		public Bounds Bounds()
		{
			if (Points == null) { return new Bounds(Center, new Vector3(Radius * 2, Radius * 2, 0)); }
			var b = new Bounds(Points[0], Vector3.zero);
			foreach (Vector2 p in Points) { b.Encapsulate(p); }
			return b;
		}
	}

	public abstract class Collider2D : Behaviour
	{
		public bool isTrigger { get; set; }
		public Vector2 offset { get; set; }
		public float density { get; set; } = 1f;
		public Bounds bounds { get { return WorldShape().Bounds(); } }
		internal abstract Shape2D WorldShape();
		internal float Scale { get { Vector3 s = transform.lossyScale; return Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y)); } }
		internal Vector2 World(Vector2 local) { return transform.TransformPoint(local + offset); }
		public bool OverlapPoint(Vector2 point) { return WorldShape().Contains(point); }
		public bool IsTouching(Collider2D other) { return other != null && WorldShape().Overlaps(other.WorldShape()); }
		/// <summary>A zero direction finds the colliders this one overlaps; otherwise its bounding circle is cast.</summary>
		public int Cast(Vector2 direction, ContactFilter2D contactFilter, RaycastHit2D[] results, float distance = float.PositiveInfinity)
		{
			Shape2D shape = WorldShape();
			var found = new List<RaycastHit2D>();
			// Only this collider itself is left out here; Unity's Collider2D.Cast also ignores
			// colliders attached to the same Rigidbody2D.
			foreach (Collider2D c in Physics2D.Live().Where(c => c != this && contactFilter.Accepts(c)))
			{
				Shape2D other = c.WorldShape();
				if (direction == Vector2.zero) { if (shape.Overlaps(other)) { found.Add(Physics2D.Hit(c, other, shape.Center, Vector2.zero, 0f, 0f, 0f)); } continue; }
				float r = shape.Bounds().extents.magnitude;
				float t = other.Cast(shape.Center, direction.normalized, r);
				if (t <= distance) { found.Add(Physics2D.Hit(c, other, shape.Center, direction.normalized, t, r, distance)); }
			}
			return Physics2D.Fill(found.OrderBy(h => h.distance), results);
		}
	}

	public class CircleCollider2D : Collider2D
	{
		public float radius { get; set; } = 0.5f;
		internal override Shape2D WorldShape() { return Shape2D.Circle(World(Vector2.zero), radius * Scale); }
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size { get; set; } = Vector2.one;
		/// <summary>
		/// edgeRadius is stored but never used by WorldShape, so the box keeps sharp corners; Unity
		/// rounds the box's corners by this radius.
		/// </summary>
		public float edgeRadius { get; set; }
		internal override Shape2D WorldShape()
		{
			Vector2 h = size * 0.5f;
			return Shape2D.Polygon(new[] { new Vector2(-h.x, -h.y), new Vector2(h.x, -h.y), new Vector2(h.x, h.y), new Vector2(-h.x, h.y) }.Select(World).ToArray());
		}
	}

	/// <summary>Only the first path takes part in queries.</summary>
	public class PolygonCollider2D : Collider2D
	{
		readonly List<Vector2[]> paths = new List<Vector2[]> { new[] { new Vector2(-0.5f, -0.5f), new Vector2(0.5f, -0.5f), new Vector2(0.5f, 0.5f), new Vector2(-0.5f, 0.5f) } };
		public int pathCount { get { return paths.Count; } set { while (paths.Count < value) { paths.Add(new Vector2[0]); } if (paths.Count > value) { paths.RemoveRange(value, paths.Count - value); } } }
		public Vector2[] points { get { return paths.Count > 0 ? paths[0].ToArray() : new Vector2[0]; } set { if (paths.Count == 0) { paths.Add(null); } paths[0] = value.ToArray(); } }
		public Vector2[] GetPath(int index) { return paths[index].ToArray(); }
		public void SetPath(int index, Vector2[] points) { pathCount = Math.Max(pathCount, index + 1); paths[index] = points.ToArray(); }
		internal override Shape2D WorldShape() { return Shape2D.Polygon(points.Select(World).ToArray()); }
	}

	public static class Physics2D
	{
		public const int IgnoreRaycastLayer = 1 << 2;
		public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
		public const int AllLayers = -1;
		public static Vector2 gravity { get; set; } = new Vector2(0, -9.81f);
		public static bool queriesHitTriggers { get; set; } = true;
		public static bool queriesStartInColliders { get; set; } = true;
		public static bool autoSimulation { get; set; } = true;
		/// <summary>
		/// This does nothing here; in Unity it sets whether colliders on the two layers collide in
		/// the simulation, which this stub does not run.
		/// </summary>
		public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true) { }

		internal static IEnumerable<Collider2D> Live()
		{
			foreach (GameObject go in GameObject.All.ToArray())
			{
				if (!go.activeInHierarchy) { continue; }
				foreach (Component c in go.components) { if (c is Collider2D col && col.enabled && !col.destroyed) { yield return col; } }
			}
		}
		static IEnumerable<Collider2D> Live(int layerMask) { return Live().Where(c => ((1 << c.gameObject.layer) & layerMask) != 0 && (queriesHitTriggers || !c.isTrigger)); }

		internal static int Fill<T>(IEnumerable<T> found, T[] results)
		{
			int n = 0;
			foreach (T item in found) { if (n >= results.Length) { break; } results[n++] = item; }
			return n;
		}

		internal static RaycastHit2D Hit(Collider2D c, Shape2D shape, Vector2 origin, Vector2 dir, float t, float radius, float maxDistance)
		{
			Vector2 centroid = origin + dir * t;
			Vector2 point = shape.Contains(centroid) ? centroid : shape.Closest(centroid);
			// When the centroid lies on the surface, as a ray's does, point and centroid can
			// coincide, and the normal then falls back to the reverse of the direction; Unity
			// reports the surface normal there.
			Vector2 normal = (centroid - point).sqrMagnitude > 1e-12f ? (centroid - point).normalized : -dir;
			return new RaycastHit2D { collider = c, point = point, normal = normal, centroid = centroid, distance = t, fraction = float.IsInfinity(maxDistance) || maxDistance <= 0 ? 0f : t / maxDistance };
		}

		static RaycastHit2D[] CastAll(Vector2 origin, float radius, Vector2 direction, float distance, int layerMask)
		{
			Vector2 d = direction.sqrMagnitude > 0f ? direction.normalized : Vector2.zero;
			var hits = new List<RaycastHit2D>();
			foreach (Collider2D c in Live(layerMask))
			{
				Shape2D shape = c.WorldShape();
				float t = shape.Cast(origin, d, radius);
				if (t <= distance && (t > 0f || queriesStartInColliders)) { hits.Add(Hit(c, shape, origin, d, t, radius, distance)); }
			}
			return hits.OrderBy(h => h.distance).ToArray();
		}

		/// <summary>
		/// minDepth and maxDepth are ignored by every query from here down; Unity keeps only
		/// colliders whose z lies between them.
		/// </summary>
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity) { return CastAll(origin, 0f, direction, distance, layerMask).FirstOrDefault(); }
		public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity) { return CastAll(origin, 0f, direction, distance, layerMask); }
		public static int RaycastNonAlloc(Vector2 origin, Vector2 direction, RaycastHit2D[] results, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity) { return Fill(CastAll(origin, 0f, direction, distance, layerMask), results); }
		public static RaycastHit2D Linecast(Vector2 start, Vector2 end, int layerMask = DefaultRaycastLayers, float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity) { return CastAll(start, 0f, end - start, (end - start).magnitude, layerMask).FirstOrDefault(); }
		public static int LinecastNonAlloc(Vector2 start, Vector2 end, RaycastHit2D[] results, int layerMask = DefaultRaycastLayers, float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity) { return Fill(CastAll(start, 0f, end - start, (end - start).magnitude, layerMask), results); }
		public static RaycastHit2D CircleCast(Vector2 origin, float radius, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity) { return CastAll(origin, radius, direction, distance, layerMask).FirstOrDefault(); }
		public static int CircleCastNonAlloc(Vector2 origin, float radius, Vector2 direction, RaycastHit2D[] results, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity) { return Fill(CastAll(origin, radius, direction, distance, layerMask), results); }

		static IEnumerable<Collider2D> Overlapping(Shape2D query, int layerMask) { return Live(layerMask).Where(c => c.WorldShape().Overlaps(query)); }
		public static Collider2D OverlapPoint(Vector2 point, int layerMask = DefaultRaycastLayers, float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity) { return Live(layerMask).FirstOrDefault(c => c.OverlapPoint(point)); }
		public static int OverlapPointNonAlloc(Vector2 point, Collider2D[] results, int layerMask = DefaultRaycastLayers, float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity) { return Fill(Live(layerMask).Where(c => c.OverlapPoint(point)), results); }
		public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask = DefaultRaycastLayers, float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity) { return Overlapping(Shape2D.Circle(point, radius), layerMask).FirstOrDefault(); }
		public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = DefaultRaycastLayers, float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity) { return Overlapping(Shape2D.Circle(point, radius), layerMask).ToArray(); }
		public static int OverlapCircleNonAlloc(Vector2 point, float radius, Collider2D[] results, int layerMask = DefaultRaycastLayers, float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity) { return Fill(Overlapping(Shape2D.Circle(point, radius), layerMask), results); }
		public static Collider2D OverlapBox(Vector2 point, Vector2 size, float angle, int layerMask = DefaultRaycastLayers, float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity) { return Overlapping(Shape2D.Box(point, size, angle), layerMask).FirstOrDefault(); }
		public static int OverlapBoxNonAlloc(Vector2 point, Vector2 size, float angle, Collider2D[] results, int layerMask = DefaultRaycastLayers, float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity) { return Fill(Overlapping(Shape2D.Box(point, size, angle), layerMask), results); }
		public static Collider2D OverlapArea(Vector2 pointA, Vector2 pointB, int layerMask = DefaultRaycastLayers, float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity) { return Overlapping(Shape2D.Box((pointA + pointB) / 2f, Vector2.Max(pointA, pointB) - Vector2.Min(pointA, pointB), 0f), layerMask).FirstOrDefault(); }
		public static int OverlapAreaNonAlloc(Vector2 pointA, Vector2 pointB, Collider2D[] results, int layerMask = DefaultRaycastLayers, float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity) { return Fill(Overlapping(Shape2D.Box((pointA + pointB) / 2f, Vector2.Max(pointA, pointB) - Vector2.Min(pointA, pointB), 0f), layerMask), results); }
	}
}

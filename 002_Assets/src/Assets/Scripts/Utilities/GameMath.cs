using System;
using Assets.Scripts.Battles;
using RalneVia.DJLogging;
using UnityEngine;
using UnityEngine.Networking;
using Random = UnityEngine.Random;

namespace Assets.Scripts.Utilities {
    public static partial class GameMath {
		/// <summary>
		/// Hits lie on the infinite line through both ends, so one can fall outside the segment; of
		/// two hits the one nearer lineStart wins.
		/// </summary>
		public static bool ClosestIntersection(Vector2 circle, float radius, Vector2 lineStart, Vector2 lineEnd, out Vector2 result) {
			Vector2 first;
			Vector2 second;
			
			var intersectionCount = FindLineCircleIntersections(circle, radius, lineStart, lineEnd, out first, out second);

			if (intersectionCount == 1) {
				// Only one intersection, return it. 
				result = first;
				return true;
			}
			if (intersectionCount == 2) {
				// Otherwise, measure both and take the one that is closest.
				var firstDist = Distance(first, lineStart);
				var secondDist = Distance(second, lineStart);

				if (firstDist < secondDist) {
					result = first;
					return true;
				}
				result = second;
				return true;
			}

			result = Vector2.zero;
			return false;
		}

		/// <summary>
		/// Radians in, unit vector out: 0 gives (1,0), PI/2 gives (0,1).
		/// </summary>
		public static Vector2 AngleToVector(float radians) {
			return new Vector2(Mathf.Cos(radians), Mathf.Sin(radians));
		}

		/**
		 * Finds where the line through [point1] and [point2] crosses the circle; returns how many points it found (0, 1 or 2).
		 */
		private static int FindLineCircleIntersections(Vector2 circle, float radius, Vector2 point1, Vector2 point2, out Vector2 intersection1, out Vector2 intersection2) {
			float dx = point2.x - point1.x;
			float dy = point2.y - point1.y;
			// Solves |point1 + t(point2 - point1) - circle|² = r² as A t² + B t + C = 0; A near
			// zero means the two points coincide.
			float A = dx * dx + dy * dy;
			float B = 2 * (dx * (point1.x - circle.x) + dy * (point1.y - circle.y));
			float C = (point1.x - circle.x) * (point1.x - circle.x) + (point1.y - circle.y) * (point1.y - circle.y) - radius * radius;
			float det = B * B - 4 * A * C;

			if (A <= 0.0000001f || det < 0) {
				// No real solutions.
				intersection1 = new Vector2(float.NaN, float.NaN);
				intersection2 = new Vector2(float.NaN, float.NaN);
				return 0;
			}
			if (det == 0) {
				// One solution: the line touches the circle.
				float t = -B / (2 * A);
				intersection1 = new Vector2(point1.x + t * dx, point1.y + t * dy);
				intersection2 = new Vector2(float.NaN, float.NaN);
				return 1;
			}
			// Two solutions.
			float t1 = (-B + Mathf.Sqrt(det)) / (2 * A);
			float t2 = (-B - Mathf.Sqrt(det)) / (2 * A);
			// Unit circle at the origin, line (-2,0) to (2,0): det is 64, t1 0.75 gives (1,0), t2
			// 0.25 gives (-1,0).
			intersection1 = new Vector2(point1.x + t1 * dx, point1.y + t1 * dy);
			intersection2 = new Vector2(point1.x + t2 * dx, point1.y + t2 * dy);
			return 2;
		}

		private static double Distance(Vector2 p1, Vector2 p2) {
			return Math.Sqrt(Math.Pow(p2.x - p1.x, 2) + Math.Pow(p2.y - p1.y, 2));
		}

		/**
		 * Returns the dot product of AP and AB, i.e. how far the projection
		 * of [P] lies along the line from [A] to [B], scaled by the length of AB.
		 */
		public static float GetDistanceOfClosestPointOnLineSegment(Vector2 A, Vector2 B, Vector2 P) {
			Vector2 AP = P - A;                                 // Vector from A to P   
			Vector2 AB = B - A;                                 // Vector from A to B 

			// distance along line
			var distanceAlongLine = Vector2.Dot(AP, AB);
			return distanceAlongLine;
		}

		/// <summary>
		/// distanceAlongLine is the raw dot product, not a length. A=(0,0), B=(2,0), P=(1,5) gives
		/// 2, ratio 2/4 = 0.5, point (1,0). A and B must differ.
		/// </summary>
		public static Vector2 GetClosestPointOnLineSegment(Vector2 A, Vector2 B, Vector2 P, out float distanceAlongLine) {
			Vector2 AB = B - A;                                 // Vector from A to B 
			
			// get distance along line
			distanceAlongLine = GetDistanceOfClosestPointOnLineSegment(A, B, P);

			// get squared length of the line
			float magAB2 = AB.sqrMagnitude;
			
			// calculate the normalized projected distance
			var distanceRatio = distanceAlongLine / magAB2;

			// clamp to the segment's endpoints
			if (distanceRatio < 0) {
				return A;                                         // before A
			} else if (distanceRatio > 1) {
				return B;                                         // after B
			}

			// otherwise, return the projected point
			return A + AB * distanceRatio;
		}

        /// <summary>
        /// A square root that keeps the sign: -9 gives -3, 4 gives 2.
        /// </summary>
        public static float NegativeSqrt(float value) {
            return Mathf.Sign(value) * Mathf.Sqrt(Mathf.Abs(value));
        }

        /// <summary>
        /// Angle is in radians; speed is x·sqrt(g(1+tan²θ) / (2(x·tanθ - y))), which needs tanθ
        /// &gt; y/x and a nonzero x gap. With gravity -10, 10 across, level, 45°: speed 10, result
        /// about (7.07, 7.07).
        /// </summary>
        public static Vector2 CalculateTrajectoryFromAngle(Vector2 me, Vector2 target, float gravity, float angle) {
            // Positive gravity is mirrored: the heights swap, the solve uses |g|, and the y result
            // is flipped back.
            var invert = gravity > 0;
            if (invert) {
                var copy = target.y;
                target.y = me.y;
                me.y = copy;
            }
            gravity = Mathf.Abs(gravity);
            //Calculate distance to target
            var deltaPos = target - me;
            deltaPos.x = Mathf.Abs(deltaPos.x);
            //Calculate the velocity needed to throw the object to the target at specified angle.
            var velocity = Mathf.Sqrt(gravity) * Mathf.Sqrt(deltaPos.x) * Mathf.Sqrt(Mathf.Tan(angle) * Mathf.Tan(angle) + 1) / Mathf.Sqrt(2 * Mathf.Tan(angle) - 2 * deltaPos.y / deltaPos.x);
            //Extract the X  Y componenent of the velocity
            var result = new Vector2(Mathf.Cos(angle), Mathf.Sin(angle)) *  velocity;
            if (target.x < me.x) {
                result.x *= -1;
            }
            if (invert) {
                result.y *= -1;
            }
            return result;
        }
    }
}

// Stand-in for Destructible2D (namespace Destructible2D): the destructible terrain component and the collider's threading switch; no alpha data is kept, so stamping changes nothing and raises nothing.
using System;
using System.Collections;
using UnityEngine;

namespace Destructible2D
{
	public class D2dDestructible : MonoBehaviour
	{
		public event Action<Vector2, Vector2> OnAlphaDataModifiedWorld;
		public static Matrix4x4 CalculateStampMatrix(Vector2 position, Vector2 size, float angle) { return Matrix4x4.TRS(position, Quaternion.Euler(0, 0, angle), size); }
		public static IEnumerator StampAll(Matrix4x4 matrix, Texture2D stampTex, float hardness, Vector2 position, Vector2 size, LayerMask layerMask) { yield break; }
	}

	public class D2dPolygonCollider : MonoBehaviour
	{
		public static bool DoThreadedD2d = true;
	}
}

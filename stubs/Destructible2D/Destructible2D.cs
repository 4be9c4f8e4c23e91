// Stand-in for Destructible2D (namespace Destructible2D): the destructible terrain component and the collider's threading switch; no alpha data is kept, so stamping changes nothing and raises nothing.
using System;
using UnityEngine;

namespace Destructible2D
{
	public class D2dDestructible : MonoBehaviour
	{
		public event Action<Vector2, Vector2> OnAlphaDataModifiedWorld;
	}

	public class D2dPolygonCollider : MonoBehaviour
	{
		public static bool DoThreadedD2d = true;
	}
}

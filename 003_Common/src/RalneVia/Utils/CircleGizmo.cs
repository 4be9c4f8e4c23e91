/*
 * Draws an editor wire sphere at the object's position plus an offset.
 */
using UnityEngine;

namespace RalneVia.Utils
{
	public class CircleGizmo : DJBehaviour
	{
		[SerializeField]
		private Vector2 offset;

		[SerializeField]
		private float radius;

		[SerializeField]
		private Color color = Color.green;

		private void OnDrawGizmos()
		{
			Gizmos.color = color;
			// Neither radius nor offset is scaled by the transform, so the gizmo keeps its size
			// when the object is scaled.
			Gizmos.DrawWireSphere(transform.position + (Vector3)offset, radius);
		}
	}
}

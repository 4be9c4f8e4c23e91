/*
 * Draws an editor wire rectangle around the object, sized by the transform's scale.
 */
using UnityEngine;

namespace RalneVia.Utils
{
	public class BoxGizmo : DJBehaviour
	{
		[SerializeField]
		private Vector2 offset;

		[SerializeField]
		private Vector2 size;

		[SerializeField]
		private Color color = Color.green;

		private void OnDrawGizmos()
		{
			Gizmos.color = color;
			// Only size is multiplied by localScale. The offset is added unscaled in world units,
			// rotation is ignored, and the Vector2 size becomes a box with zero depth.
			Gizmos.DrawWireCube(transform.position + (Vector3)offset, new Vector2(transform.localScale.x * size.x, transform.localScale.y * size.y));
		}
	}
}

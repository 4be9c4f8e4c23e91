/*
 * Draws a wire sphere of the configured radius and colour at this object's position in the
 * editor's Scene view.
 */
using RalneVia;
using UnityEngine;

namespace Assets.Scripts.UI
{
	public class TestSize : DJBehaviour
	{
		[SerializeField]
		private Color drawColor;
		[SerializeField]
		private float size = 1.0f;

		private void OnDrawGizmos()
		{
			//modify gizmos
			Gizmos.color = drawColor;
			//draw the line
			Gizmos.DrawWireSphere(transform.position, size);
		}
	}
}

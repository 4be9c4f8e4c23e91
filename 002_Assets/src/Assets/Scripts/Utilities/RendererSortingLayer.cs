using RalneVia;
using UnityEngine;

namespace Assets.Scripts.Utilities
{
	/// <summary>
	/// This makes a renderer in the sorting layer do what we want, and update in the editor
	/// so we can see if our sorting layers do what we want
	/// </summary>
	public class RendererSortingLayer : DJBehaviour
	{
		[SerializeField] private string sortingLayer;
		[SerializeField] private int orderInLayer;

		protected override void OnValidate()
		{
			base.OnValidate();

			// Runs in edit mode only. In play mode the renderer keeps whatever sorting values it
			// already has.
			if (Application.isPlaying) { return; }

			var ren = GetComponent<Renderer>();

			if (ren == null)
			{
				return;
			}

			// Writes happen only when the values differ, so repeated validation leaves matching
			// renderers untouched.
			if (ren.sortingLayerName != sortingLayer)
			{
				ren.sortingLayerName = sortingLayer;
			}

			if (ren.sortingOrder != orderInLayer)
			{
				ren.sortingOrder = orderInLayer;
			}
		}
	}
}

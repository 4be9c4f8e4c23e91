/*
 * Copies a stored alpha onto the sprite color every frame, edit mode included, so animations or
 * callers can fade it.
 */
using RalneVia;
using UnityEngine;

namespace Assets.Scripts.Utilities
{
	[ExecuteInEditMode]
	public class SpriteAlphaAnimator : DJBehaviour
	{
		[SerializeField] private float alpha;
		[ComponentRef] private SpriteRenderer sprite;

		public float Alpha
		{
			set { this.alpha = value; }
		}

		// Update is called once per frame
		void Update()
		{
			// Skips writes within 0.01.
			if (System.Math.Abs(sprite.color.a - alpha) > .01)
			{
				var color = sprite.color;
				sprite.color = new Color(color.r, color.g, color.b, alpha);
			}
		}
	}
}

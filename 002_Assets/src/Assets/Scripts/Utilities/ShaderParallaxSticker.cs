using RalneVia;
using UnityEngine;
using Extensions = Assets.Scripts.Utilities.Extensions;

namespace Assets.Scripts.Utilities
{
	/// <summary>
	/// Used to attach an object in a scene relative to the camera position, used in conjunction with a
	/// parallax material vro.
	/// </summary>
	public class ShaderParallaxSticker : DJBehaviour
	{
		[SerializeField] private ShaderParallax parallax;
		[SerializeField] private int layerID;
		/// <summary>
		/// Should be in world size of visible sprite area
		/// </summary>
		[SerializeField] private Vector3 relativePosition;
		/// <summary>
		/// By default it is 1.
		/// </summary>
		[SerializeField] private Vector2 relativeScale = Vector2.one;

		private ParallaxLayer layer;

		void Start()
		{
			// The layer is looked up once, so layerID must be valid for parallax by Start.
			this.layer = parallax[layerID];
		}

		void LateUpdate()
		{
			var targetPosition = -(Vector3)this.layer.Offset + this.relativePosition;
			var scale = this.layer.Scale;

			targetPosition.x /= scale.x;
			// Recentres after dividing by the scale. With scale 2 the shift is 1 × 0.5 × 0.5 =
			// 0.25.
			targetPosition.x -= (scale.x - 1) * (1 / scale.x) * .5f;

			targetPosition.y /= scale.y;
			targetPosition.y -= (scale.y - 1) * (1 / scale.y) * .5f;

			// Converts into the parallax object's local units.
			var localScale = parallax.transform.localScale;

			targetPosition.x *= localScale.x;
			targetPosition.y *= localScale.y;

			Vector2 targetScale;
			// Inverse of the layer scale keeps the sticker's apparent size. Scale 2 with
			// relativeScale 1 gives 0.5.
			targetScale.x = 1 / scale.x * relativeScale.x;
			targetScale.y = 1 / scale.y * relativeScale.y;

			transform.localScale = targetScale;
			transform.localPosition = targetPosition;
		}
	}
}

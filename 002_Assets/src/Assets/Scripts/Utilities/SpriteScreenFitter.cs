using RalneVia;
using UnityEngine;

namespace Assets.Scripts.Utilities
{
	/// <summary>
	/// This scales the object to fit to the screen. Usually we use this to scale sprites or
	/// quads to the screen.
	/// </summary>
	public class SpriteScreenFitter : DJBehaviour
	{
		[SerializeField] private bool fit;
		[SerializeField] private float multiplier = 1.1f;

		private Camera sceneCamera;

		private void Fit()
		{
			var ortho = sceneCamera.orthographicSize;

			var sr = GetComponent<SpriteRenderer>();
			// Half the sprite height in world units. Ortho 5 and sprite height 2 give 5 / 1 × 1.1
			// = 5.5.
			var spriteSize = sr.sprite.bounds.size.y / 2;

			transform.localScale = Vector3.one * multiplier * (ortho / spriteSize);

		}

		protected override void Awake()
		{
			base.Awake();
			sceneCamera = Camera.main;
			Fit();
		}

		protected override void OnValidate()
		{
			if (sceneCamera == null)
			{
				sceneCamera = Camera.main;
			}

			base.OnValidate();
			if (fit)
			{
				fit = false;
				Fit();
			}
		}
	}
}

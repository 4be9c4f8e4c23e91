using Assets.Scripts.Utilities.Extensions;
using RalneVia;
using UnityEngine;

namespace Assets.Scripts.Utilities
{
	/// <summary>
	/// This scales the object to fit to the screen. Usually we use this to scale sprites or
	/// quads to the screen.
	/// </summary>
	[ExecuteInEditMode]
	public class ScreenFitter : DJBehaviour
	{
		[SerializeField] private bool fit;
		[SerializeField] private float aspect;
		[SerializeField] private float multiplier = 1.1f;

		private Camera sceneCamera;

		private void Fit()
		{
			// Orthographic size is half the view height. For example, size 5 gives height 10, and
			// aspect 1.5 with multiplier 1.1 gives scale (16.5, 11, 1.1).
			var h = sceneCamera.orthographicSize * 2;
			transform.localScale = new Vector3(h * aspect, h, 1) * multiplier;
		}

		protected override void Awake()
		{
			base.Awake();
			sceneCamera = Camera.main;
			Fit();
		}

		private void LateUpdate()
		{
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
				// Works as an inspector button: it is cleared straight away, so each tick fits
				// exactly once.
				fit = false;
				Fit();
			}

			var mr = GetComponent<MeshRenderer>();
			if (mr == null)
			{
				return;
			}
			var t = mr.sharedMaterial.mainTexture;
			if (t == null)
			{
				return;
			}
			// 1.0f forces float division, so 1920 by 1080 gives about 1.78 and not 1.
			aspect = 1.0f * t.width / t.height;
		}
	}
}

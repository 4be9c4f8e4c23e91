using Assets.Scripts.Battles.CameraComponents.Flipping;
using RalneVia;
using RalneVia.Utils;
using System;
using UnityEngine;
using Extensions = Assets.Scripts.Utilities.Extensions;

namespace Assets.Scripts.Utilities
{
	/// <summary>
	/// This is a way to parallax layered shader based sprites. This takes a renderer that must have a material
	/// that uses the ShaderParallax shader, an array of arrays of named offset/scale values (corresponding to number
	/// of layers in the shader). OrthoSizeFrom/To is used to scale the parallax effect with zoom.
	/// </summary>
	public partial class ShaderParallax : DJBehaviour
	{
		/// <summary>
		/// This is an easy way to kill your framerate. Must have a ShaderParallax shared sprite shader.
		/// </summary>
		[ComponentRef] private Renderer r;
		[SerializeField] private Camera target;
		/// <summary>
		/// The parallax-depth min factor. Should be set to the smallest expected camera ortho size.
		/// </summary>
		[Tooltip("Depth-parallax factor min. Should be set to the smallest expected camera ortho size"), SerializeField] private float linearSizeFrom;
		/// <summary>
		///  The parallax-depth max factor. Should be set to the largest expected camera ortho size.
		/// </summary>
		[Tooltip("Depth-parallax factor max. Should be set to the largest expected camera ortho size"), SerializeField] private float linearSizeTo;
		[SerializeField] private ParallaxLayer[] layers;
		[SerializeField] private Vector2 offset;
		[SerializeField] private Vector2 axis = Vector2.one;

		private Material mat;

		public ParallaxLayer this[int index] => layers[index];

		void Start()
		{
			// Renderer.material gives this renderer its own material instance, so these writes do
			// not change other renderers.
			mat = r.material;
			foreach (var layer in layers)
			{
				// Each layer needs its property id from Init before Update. Start runs before the
				// first LateUpdate.
				layer.Init();
			}
		}

		//tell the material what we want
		void LateUpdate()
		{
			var pos = (Vector2)target.transform.position + offset;
			if (CameraFlipSetting.Flip)
			{
				// Mirrors horizontal scrolling when the camera is flipped.
				pos.x *= -1;
			}

			// Camera ortho size is mapped from linearSizeFrom..linearSizeTo onto 0..1, so zooming
			// changes each layer's scale.
			var linearSize = Extensions.MathExtensions.Map(target.orthographicSize, linearSizeFrom, linearSizeTo, 0f, 1f);
			foreach (var layer in layers)
			{
				layer.Update(mat, pos, axis, linearSize);
			}
		}
	}

	[Serializable]
	public class ParallaxLayer
	{
		[SerializeField] private string name;
		[SerializeField] private float followFactor;
		[SerializeField] private float size = 1;
		[SerializeField] private float linearSizeFactor = 1;

		private int id;

		public Vector2 Offset { get; private set; }
		public Vector2 Scale { get; private set; }

		public void Init()
		{
			id = Shader.PropertyToID(name);
		}

		public void Update(Material mat, Vector2 pos, Vector2 axis, float linearSize)
		{
			// Example: size 1, linearSize 0.5, linearSizeFactor 1 gives scale 1.5.
			this.Scale = Vector2.one * (size + linearSize * linearSizeFactor);
			// Subtracting (Scale/2 - 0.5) keeps scaling centred. Example: pos (2,0), followFactor
			// 0.1, axis (1,1), scale 1.5 gives offset (-0.05, -0.25).
			this.Offset = new Vector2(pos.x * followFactor * axis.x, pos.y * followFactor * axis.y) - (this.Scale / 2 - Vector2.one * .5f);

			mat.SetTextureScale(id, this.Scale);
			mat.SetTextureOffset(id, this.Offset);
		}
	}
}

/*
 * Every LateUpdate, after the frame's updates, pushes the inspector colour onto a
 * SkeletonRenderer's skeleton and onto a SkeletonGraphic's colour, whichever this object has.
 */
using Spine.Unity;
using UnityEngine;

namespace Assets.External.Spine.DJExtensions
{
	/**
	 * Tints the skeleton on this GameObject (SkeletonRenderer or SkeletonGraphic) with a colour.
	 */
	public class SpineColouring : MonoBehaviour
	{
		public Color color = Color.white;

		private SkeletonRenderer render;
		private SkeletonGraphic graphic;

		/// <summary>
		/// The components are looked up only once, so components added later are never tinted.
		/// </summary>
		private void Awake()
		{
			render = GetComponent<SkeletonRenderer>();
			graphic = GetComponent<SkeletonGraphic>();
		}

		private void LateUpdate()
		{
			// The skeleton is checked as well as the renderer, because a renderer can exist
			// without one.
			if (render != null && render.skeleton != null)
			{
				render.skeleton.SetColor(color);
			}
			if (graphic != null)
			{
				graphic.color = color;
			}
		}
	}
}

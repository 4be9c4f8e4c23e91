/*
 * Exposes a UI Image through a public, inspector-assigned Renderer field.
 */
using RalneVia;
using UnityEngine.UI;

namespace Assets.Scripts.Battles.Entities.ChildrenObjects
{
	public class ImageObject : DJBehaviour
	{
		public Image Renderer;
	}
}

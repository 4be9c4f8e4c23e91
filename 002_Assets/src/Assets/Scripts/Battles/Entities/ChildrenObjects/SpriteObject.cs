/*
 * Exposes a SpriteRenderer through a public, inspector-assigned Renderer field.
 */
using RalneVia;
using Spine.Unity;
using UnityEngine;

namespace Assets.Scripts.Battles.Entities.ChildrenObjects
{
	public class SpriteObject : DJBehaviour
	{
		public SpriteRenderer Renderer;
	}
}

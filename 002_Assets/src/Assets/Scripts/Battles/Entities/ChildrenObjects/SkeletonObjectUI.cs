/*
 * Exposes a UI Spine SkeletonGraphic through a public, inspector-assigned field.
 */
using RalneVia;
using Spine.Unity;

namespace Assets.Scripts.Battles.Entities.ChildrenObjects
{
	public class SkeletonObjectUI : DJUIBehaviour
	{
		public SkeletonGraphic SkeletonChildObject;
	}
}

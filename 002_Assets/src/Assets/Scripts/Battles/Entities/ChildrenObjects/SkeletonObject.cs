/*
 * Exposes a child Spine SkeletonAnimation through a public, inspector-assigned field.
 */
using RalneVia;
using Spine.Unity;

namespace Assets.Scripts.Battles.Entities.ChildrenObjects
{
	public class SkeletonObject : DJBehaviour
	{
		public SkeletonAnimation SkeletonChildObject;
	}
}

/*
 * Empty marker component that carries the TagComponent attribute and has no behaviour.
 */
using Assets.Scripts.UI;
using RalneVia;

namespace Assets.Scripts.UI.Tags
{
	[TagComponent]
	public class TagDevelopmentOnly : DJBehaviour
	{
	}
}

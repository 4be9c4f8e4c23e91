/*
 * Exposes a UI Image for a health bar, assigned in the inspector.
 */
using RalneVia;
using UnityEngine.UI;

namespace Assets.Scripts.Battles.Entities.ChildrenObjects
{
	public class HealthBar : DJBehaviour
	{
		public Image HealthBarImage;
	}
}

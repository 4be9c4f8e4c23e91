/*
 * Scales the UI drag threshold with screen density at Awake.
 */
using RalneVia;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Assets.Scripts.Utilities
{
	public class CanvasDpiDragThreshold : DJBehaviour
	{
		[SerializeField]
		public float divisor = 10;

		protected override void Awake()
		{
			base.Awake();
			// For example, 320 dpi with divisor 10 gives a threshold of 32 pixels; the cast
			// truncates any fraction.
			EventSystem.current.pixelDragThreshold = (int)(Screen.dpi / divisor);
		}
	}
}

/*
 * Sets a RectTransform's anchored y and keeps its x.
 */
using UnityEngine;

namespace Assets.Scripts.Battles.MatchOpening
{
	public static class RectTransformExtensions
	{
		public static void SetAnchoredPositionY(this RectTransform rectTransform, float y)
		{
			Vector2 position = rectTransform.anchoredPosition;
			position.y = y;
			// anchoredPosition returns a struct copy, so the edited value must be assigned back.
			rectTransform.anchoredPosition = position;
		}
	}
}

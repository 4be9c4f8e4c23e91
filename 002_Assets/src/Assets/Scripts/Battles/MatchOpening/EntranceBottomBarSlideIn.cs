/*
 * Slides three bottom-bar elements (the chat button, energy display and hotbar) down out of view
 * and back up again. Awake records each element's anchored Y as its shown position and then hides
 * all three at once, so the bar starts off screen. ShowBottomBar and HideBottomBar either set the
 * positions directly and rebuild the bar's layout, or tween them over tweenDuration. The hidden
 * position is always the recorded Y plus bottomBarTweenDistance.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using RalneVia;

namespace Assets.Scripts.Battles.MatchOpening
{
	public class EntranceBottomBarSlideIn : DJBehaviour
	{
		[SerializeField]
		private RectTransform bottomBar;
		[SerializeField]
		private RectTransform chatButton;
		private float chatButtonInitialY;
		[SerializeField]
		private RectTransform energyDisplay;
		private float energyDisplayInitialY;
		[SerializeField]
		private RectTransform hotbar;
		private float hotbarInitialY;

		/// <summary>
		/// Offset added to each shown Y to get its hidden Y; with the default -345, an element
		/// shown at y = 20 hides at y = -325.
		/// </summary>
		[SerializeField]
		private float bottomBarTweenDistance = -345;
		[SerializeField]
		private float tweenDuration = 0.5f;

		/// <summary>
		/// The shown positions must be read before HideBottomBar moves the elements, or the hidden
		/// Y would be recorded as the shown one.
		/// </summary>
		protected override void Awake()
		{
			chatButtonInitialY = chatButton.anchoredPosition.y;
			energyDisplayInitialY = energyDisplay.anchoredPosition.y;
			hotbarInitialY = hotbar.anchoredPosition.y;

			HideBottomBar(true);
		}

		public void ShowBottomBar(bool immediate = false)
		{
			if (immediate)
			{
				chatButton.SetAnchoredPositionY(chatButtonInitialY);
				energyDisplay.SetAnchoredPositionY(energyDisplayInitialY);
				hotbar.SetAnchoredPositionY(hotbarInitialY);
				// Forces the layout under bottomBar to update in this frame instead of at the next
				// layout pass.
				LayoutRebuilder.ForceRebuildLayoutImmediate(bottomBar);
			}
			else
			{
				// OutBack overshoots past the shown position slightly before settling on it.
				chatButton.DOAnchorPosY(chatButtonInitialY, tweenDuration).SetEase(Ease.OutBack);
				energyDisplay.DOAnchorPosY(energyDisplayInitialY, tweenDuration).SetEase(Ease.OutBack);
				hotbar.DOAnchorPosY(hotbarInitialY, tweenDuration).SetEase(Ease.OutBack);
			}
		}

		public void HideBottomBar(bool immediate = false)
		{
			if (immediate)
			{
				chatButton.SetAnchoredPositionY(chatButtonInitialY + bottomBarTweenDistance);
				energyDisplay.SetAnchoredPositionY(energyDisplayInitialY + bottomBarTweenDistance);
				hotbar.SetAnchoredPositionY(hotbarInitialY + bottomBarTweenDistance);
				LayoutRebuilder.ForceRebuildLayoutImmediate(bottomBar);
			}
			else
			{
				// InBack first moves slightly up, then accelerates down to the hidden position.
				chatButton.DOAnchorPosY(chatButtonInitialY + bottomBarTweenDistance, tweenDuration).SetEase(Ease.InBack);
				energyDisplay.DOAnchorPosY(energyDisplayInitialY + bottomBarTweenDistance, tweenDuration).SetEase(Ease.InBack);
				hotbar.DOAnchorPosY(hotbarInitialY + bottomBarTweenDistance, tweenDuration).SetEase(Ease.InBack);
			}
		}
	}
}

/*
 * Scrolls a shop menu so that a referenced scene element comes into view. When the MenuLauncher
 * reports a loaded menu, the handler finds the ScrollRect inside that menu and starts a coroutine.
 * After a configured delay, the coroutine tweens the horizontal scroll toward the element. Awake
 * subscribes to the launcher and OnDestroy unsubscribes.
 */
using System.Collections;
using Assets.Scripts.Funding;
using RalneVia;
using Assets.Scripts.SceneElements;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using DG.Tweening;

namespace Assets.Scripts.UI
{
	public class ShopRectScroller : DJBehaviour
	{
		[FormerlySerializedAs("verticalPosition")]
		[SerializeField]
		private float horizontalPosition;
		[SerializeField]
		private SceneElementReference scrollTo;
		[SerializeField]
		private float timeBeforeScrolling;
		[SerializeField]
		private float customScale;
		[ComponentRef]
		private MenuLauncher launcher;

		[SerializeField]
		private float tweenTimeForScroll = 0.5f;

		private WaitForSeconds waitBeforeScrolling;
		private ScrollRect rect;

		protected override void Awake()
		{
			base.Awake();

			// The wait is built once here, so changing timeBeforeScrolling after Awake has no
			// effect.
			waitBeforeScrolling = new WaitForSeconds(timeBeforeScrolling);

			launcher.OnMenuLoaded += OnMenuLoaded;
		}

		void OnMenuLoaded(GameObject obj, bool transition)
		{
			// A later load replaces rect, so a coroutine that is still waiting scrolls whichever
			// ScrollRect was loaded last.
			rect = obj.GetComponentInChildren<ScrollRect>();
			StartCoroutine(ScrollRect(transition));
		}

		void OnDestroy()
		{
			launcher.OnMenuLoaded -= OnMenuLoaded;
		}

		private IEnumerator ScrollRect(bool transition)
		{
			if (transition)
				rect.horizontalNormalizedPosition = 0;
            
			yield return waitBeforeScrolling;

			var target = SceneElements.SceneElements.Get(scrollTo).GetComponent<RectTransform>();

			var parent = target.parent.GetComponent<RectTransform>();
			var container = parent.parent.GetComponent<RectTransform>();

			var parentLayout = parent.GetComponent<HorizontalLayoutGroup>();
			
			var canvasScale = target.GetComponentInParent<Canvas>().scaleFactor;
			var refResolution = target.GetComponentInParent<CanvasScaler>().referenceResolution;

			// The numerator is the target's left edge: its anchored x, minus its pivot share of
			// its width, minus half the layout spacing. It is divided by the parent's width minus
			// an adjusted container width. The result is clamped to 0..1 before the tween.
			var normalized = ((target.anchoredPosition.x - target.rect.width * target.pivot.x - parentLayout.spacing / 2) /
			                  (parent.rect.width - container.rect.width * (1f + refResolution.y / refResolution.x - canvasScale) * (1 + customScale)));
			
			DOTween.Sequence()
			.Append(rect.DOHorizontalNormalizedPos(Mathf.Clamp01(normalized), tweenTimeForScroll))
			;
		}
	}
}

/*
 * Moves a tutorial hand pointer across a UI canvas through a list of world positions. ShowPointer
 * clears old state and stores the targets. Each LateUpdate then moves a guide transform toward the
 * current target and projects it onto the canvas for the hand. On arrival the index advances
 * cyclically and a Tap or fade coroutine starts. That coroutine sets the shared frozen flag, which
 * pauses movement until it ends. HidePointer stops the coroutines and clears that state.
 */
using System.Collections;
using System.Collections.Generic;
using Asset.Scripts.Tutorial.Pointer;
using Assets.Scripts.Battles;
using Assets.Scripts.Spine;
using RalneVia;
using RalneVia.SingletonSystem;
using RalneVia.Utils;
using Spine;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;
using Event = Spine.Event;

namespace Assets.Scripts.Tutorial.Pointer
{
	/// <summary>
	/// Tap presses at every target. Drag fades in on arrival at each target whose next index is not
	/// 0, and fades out when the index wraps to 0. With targets [A, B] it fades in at A, slides to
	/// B and fades out there.
	/// </summary>
	public enum PointerType
	{
		Tap,
		Drag,
	}

	public partial class PointerManager : DJBehaviour, Singleton
	{
		[SerializeField][Space][Header("Spine Related")]
		private SpineAnimationState loopingPress;
		[SerializeField]  private SpineAnimationState pressDown;
		[SerializeField]  private SpineAnimationState pressUp;
		[SerializeField]  private SkeletonGraphic spineColour;
		[SerializeField] private SkeletonDataAsset spineData;

		[SerializeField][Space][Header("UI Related")]
		private RectTransform handTransform;
		[SerializeField] private RectTransform canvasRectTransform;
		[SerializeField] private Transform guideTransform;

		[SerializeField][Space][Header("Timing")] 
		private float fadeSpeed = 4;
		[SerializeField] private float pointerSpeed = 5;
		[SerializeField] private float freezeTime = .25f;


		[SerializeField] [SpineAnimation(dataField:"spineData")]
		private string pointerUp = "PRESS_UP";
		[SerializeField] [SpineAnimation(dataField:"spineData")]
		private string pointerDown = "PRESS_DOWN";
		[SerializeField] [SpineAnimation(dataField: "spineData")]
		private string pointerHeld = "PRESS_HELD"; 
		[SerializeField] [SpineAnimation(dataField:"spineData")]
		private string pointerPressLoop = "PRESS_LOOP";
		[SerializeField] [SpineAnimation(dataField:"spineData")]
		private string thumbsUp = "THUMBS_UP";
		[SerializeField][Space][Header("Misc")]
		private float nearnessThreshold = .001f;
		
		/// <summary>
		/// Built once in Awake from freezeTime, so changing freezeTime at runtime does not alter
		/// the pause length.
		/// </summary>
		private WaitForSeconds freezeWait;
		
		/// <summary>
		/// True while a coroutine runs; LateUpdate does nothing then, so the hand holds still
		/// during taps and fades.
		/// </summary>
		private bool frozen;

		private int currentTargetIndex;

		private PointerType currentPointerType;

		private Vector2 uiOffset;

		private Vector2[] targetTransforms;
		
		[ComponentRef]
		private SkeletonGraphicSpinePlayer handAnimationController;


		/// <summary>
		/// Scales viewport coordinates (0..1) by the canvas size, then subtracts half that size,
		/// treating the canvas centre as the local origin. For example, canvas 1080x1920 and
		/// viewport (0.5, 0.25) give (540, 480) − (540, 960) = (0, −480).
		/// </summary>
		private void MoveHandToPosition(Vector3 pos)
		{
			uiOffset = new Vector2(canvasRectTransform.sizeDelta.x / 2, canvasRectTransform.sizeDelta.y / 2);
			Vector2 viewPortPoint = Camera.main.WorldToViewportPoint(pos);
			Vector2 proportionalPosition = new Vector2(viewPortPoint.x * canvasRectTransform.sizeDelta.x, viewPortPoint.y * canvasRectTransform.sizeDelta.y);
			handTransform.localPosition = proportionalPosition - uiOffset;
		}

		public void ShowPointer(PointerType pointerType, params Vector2[] tfs )
		{
			// Stops coroutines from the previous sequence so a stale frozen flag or fade cannot
			// leak into the new one.
			HidePointer();
			targetTransforms = tfs;
			currentPointerType = pointerType;
			// With null or empty targets the hand stays at alpha 0 and LateUpdate returns early.
			if (!tfs.IsNullOrEmpty())
			{
				guideTransform.position = tfs[0];
				MoveHandToPosition(tfs[0]);
			}
		}

		public void HidePointer()
		{
			StopAllCoroutines();
			frozen = false;
			SetAlpha(0);
			currentTargetIndex = 0;
			targetTransforms = null;
		}

		private void LateUpdate()
		{
			if (targetTransforms.IsNullOrEmpty() || frozen)
			{
                return;
            }
			Vector2 movingTowards = targetTransforms[currentTargetIndex];
			// Index 0 snaps instead of gliding, so after a wrap the hand jumps back to the first
			// target.
			if (currentTargetIndex == 0)
			{
				guideTransform.position = movingTowards;
				MoveHandToPosition(movingTowards);
			}
			else
			{
				// Uses unscaled time, so gliding continues when Time.timeScale is 0, while the
				// fades below use scaled deltaTime.
				guideTransform.position = Vector2.MoveTowards(guideTransform.position, movingTowards, pointerSpeed * Time.unscaledDeltaTime);
				MoveHandToPosition(guideTransform.position);
			}

			// Squared distance, so the threshold is in squared units: 0.001 means within about
			// 0.032.
			if (guideTransform.position.SqrDistance(movingTowards) < nearnessThreshold)
			{
				// The index wraps cyclically: with 3 targets, arriving at index 2 sets it to 0.
				currentTargetIndex = (currentTargetIndex + 1) % targetTransforms.Length; 
				switch (currentPointerType)
				{
					case PointerType.Tap:
						StartCoroutine(Tap());
						break;
					case PointerType.Drag:
						if(currentTargetIndex==0)
							StartCoroutine(FadeOut());
						else
						{
						StartCoroutine(FadeIn());
						}
						break;
				}
			}
		}

		private void SetAlpha(float a)
		{
			a = Mathf.Clamp01(a);
			var spineColor = spineColour.color;
			spineColor.a = a;
			spineColour.color = spineColor;
		}

		/// <summary>
		/// Shows the press-down pose frozen at time scale 0 while alpha rises at fadeSpeed per
		/// second (4 takes a quarter second). It then resumes the animation and waits freezeWait
		/// before releasing movement.
		/// </summary>
		private IEnumerator FadeIn()
		{
			frozen = true;
			handAnimationController.SetAnimation(pointerDown);
			handAnimationController.SetTimeScale(0);
			SetAlpha(0);
			var time = 0f;
			while (time < 1f)
			{
				time += Time.deltaTime*fadeSpeed;
				SetAlpha(time);
				yield return null;
			}
			SetAlpha(1);
			handAnimationController.SetTimeScale(1);
			yield return freezeWait;
			frozen = false;
		}

		/// <summary>
		/// Plays press-up at full alpha, waits freezeWait, then fades to 0 before allowing movement
		/// again.
		/// </summary>
		private IEnumerator FadeOut()
		{
			frozen = true;
			SetAlpha(1);
			handAnimationController.SetAnimation(pointerUp);
			yield return freezeWait;
			var time = 1f;
			while (time > 0f)
			{
				time -= Time.deltaTime*fadeSpeed;
				SetAlpha(time);
				yield return null;
			}

			SetAlpha(0);
			frozen = false;
		}

		private IEnumerator Tap()
		{
			frozen = true;
			SetAlpha(1);
			handAnimationController.SetAnimation(pointerDown);
			yield return freezeWait;
			handAnimationController.SetAnimation(pointerUp);
			yield return freezeWait;
			frozen = false;
		}
		protected override void Awake()
		{
			base.Awake();
			Singletons.Register(this);
			
			freezeWait = new WaitForSeconds(freezeTime);
		}

		private void OnDestroy()
		{
			// Skips unregistering while the app is closing.
			if(!App.Closing)
			Singletons.Remove<PointerManager>();
		}
	}
}

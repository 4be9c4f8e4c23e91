/*
 * Singleton that animates a tutorial character and a speech bubble in and out of the UI. Anchors,
 * bubble tail and mirroring are chosen from the requested screen side and positions. Each Show or
 * Hide stops every coroutine on this component before starting one sequence, so a newer request
 * cuts off an older animation. The shared fields visible, lastScreenSide and lastDudeAnchors let a
 * repeat Show at the same side and spot swap only the bubble text. Scaling runs on unscaled time,
 * so it still plays while game time is stopped.
 */
using System;
using System.Collections;
using Assets.External.Localization.Scripts.Localization.Core;
using Assets.External.Localization.Scripts.Localization.Data;
using Assets.Scripts.Battles;
using Assets.Scripts.Utilities;
using RalneVia;
using RalneVia.SingletonSystem;
using TMPro;
using UnityEngine;

namespace Assets.Scripts.Tutorial.Dude
{
	public partial class DudeManager : DJBehaviour, Singleton
	{
		[SerializeField]
		private RectTransform dudeImage;

		[SerializeField]
		private RectTransform dudeRect;

		[SerializeField]
		private RectTransform dudePaddingRect;

		[SerializeField]
		private RectTransform bubbleRect;

		[SerializeField]
		private RectTransform textRect;

		[SerializeField]
		private TextMeshProUGUI textSetter;

		[SerializeField]
		private GameObject topTail;

		[SerializeField]
		private GameObject sideTail;

		[SerializeField]
		private GameObject bottomTail;

		[SerializeField]
		private AnimationCurve dudeCurve;

		[SerializeField]
		private AnimationCurve textCurve;

		/// <summary>
		/// Multiplies animation progress, so each grow or shrink lasts about 1/speed seconds; speed
		/// 2 gives roughly half a second.
		/// </summary>
		[SerializeField]
		private float speed = 1;

		[SerializeField]
		private Position defaultDudePos;

		[SerializeField]
		private Position defaultBubblePos = Position.Middle;

		/// <summary>
		/// Set when a show sequence starts and cleared only when HideAll finishes; Hide returns
		/// early while it is false.
		/// </summary>
		private bool visible;
		private ScreenSide lastScreenSide;
		/// <summary>
		/// Anchors from the last completed show, used to decide whether the character has to move.
		/// </summary>
		private Vector4 lastDudeAnchors;

		public void Show(ScreenSide screenSide, ContentId content)
		{
			Show(screenSide, content, defaultDudePos, defaultBubblePos);
		}

		public void Show(ScreenSide screenSide, ContentId content, Position dudePos, Position bubblePos)
		{
			// Stopping first leaves only one sequence driving the rects; the new sequence starts
			// its curves from its own starting values.
			StopAllCoroutines();
			StartCoroutine(StartShowAll(screenSide, content, dudePos, bubblePos));
		}

		public void Hide()
		{
			if (!visible)
				return;

			StopAllCoroutines();
			StartCoroutine(HideAll());
		}

		private IEnumerator StartShowAll(ScreenSide screenSide, ContentId content, Position dudePos,
		                                 Position bubblePos)
		{
			Vector4 dudeAnchors;
			// Each Vector4 packs anchorMin in x,y and anchorMax in z,w; the character always fills
			// the right half of the width, and Middle, for example, spans heights 0.35 to 0.65.
			switch (dudePos)
			{
				case Position.Top:
					dudeAnchors = new Vector4(0.5f, 0.6f, 1, 0.9f);
					break;
				case Position.Middle:
					dudeAnchors = new Vector4(0.5f, 0.35f, 1, 0.65f);
					break;
				case Position.Bottom:
					dudeAnchors = new Vector4(0.5f, 0.1f, 1, 0.4f);
					break;
				default:
					throw new ArgumentOutOfRangeException(nameof(dudePos), dudePos, null);
			}

			Vector4 bubbleAnchors;
			GameObject tail;
			// Bubble anchors are relative to its parent: Top spans y 1 to 2 and Middle spans x -1
			// to 0. The tail used is the one named for the opposite edge.
			switch (bubblePos)
			{
				case Position.Top:
					tail = bottomTail;
					bubbleAnchors = new Vector4(0, 1, 1, 2);
					break;
				case Position.Middle:
					tail = sideTail;
					bubbleAnchors = new Vector4(-1, 0, 0, 1);
					break;
				case Position.Bottom:
					tail = topTail;
					bubbleAnchors = new Vector4(0, 0, 1, -1);
					break;
				default:
					throw new ArgumentOutOfRangeException(nameof(bubblePos), bubblePos, null);
			}

			// All tails are turned off before the chosen one is turned on, so exactly one is
			// shown.
			topTail.SetActive(false);
			sideTail.SetActive(false);
			bottomTail.SetActive(false);
			tail.SetActive(true);

			if (visible)
			{
				// The Vector4 difference converts to Vector2, so only anchorMin is compared;
				// because x is always 0.5, Top against Middle differs by 0.25 in y, squared
				// 0.0625, which is above 0.01, so the character is hidden and shown again.
				if (screenSide == lastScreenSide &&
					Vector2.SqrMagnitude(dudeAnchors - lastDudeAnchors) <= 0.01f)
				{
					// The character stays put while the bubble shrinks, takes its new anchors and
					// text, and then grows back.
					yield return StartCoroutine(HideRect(bubbleRect, textCurve));

					SetPositions(dudeAnchors, bubbleAnchors);

					textSetter.text = Singletons.Get<LocalizationManager>().GetLocalizedTextString(content);
					yield return StartCoroutine(ShowRect(bubbleRect, textCurve));
				}
				else
				{
					yield return StartCoroutine(HideAll());
					// Set before ShowAll so that a Hide arriving during the grow animation is not
					// ignored.
					visible = true;
					SetPositions(dudeAnchors, bubbleAnchors);
					yield return StartCoroutine(ShowAll(screenSide, content, dudeAnchors, bubbleAnchors));
				}
			}
			else
			{
				visible = true;
				SetPositions(dudeAnchors, bubbleAnchors);
				yield return StartCoroutine(ShowAll(screenSide, content, dudeAnchors, bubbleAnchors));
			}

			// Recorded only when the sequence runs to the end; if it is stopped early, the earlier
			// values stay.
			visible = true;
			lastScreenSide = screenSide;
			lastDudeAnchors = dudeAnchors;
		}

		private IEnumerator HideAll()
		{
			// Both shrinks run in parallel, and waiting on each in turn ends when the slower one
			// finishes; only then is visible cleared.
			Coroutine hideText = StartCoroutine(HideRect(bubbleRect, textCurve));
			Coroutine hideDude = StartCoroutine(HideRect(dudePaddingRect, dudeCurve));
			yield return hideText;
			yield return hideDude;
			visible = false;
		}

		private void SetPositions(Vector4 dudeAnchors, Vector4 bubbleAnchors)
		{
			dudeImage.anchorMin = dudeAnchors.GetXY();
			dudeImage.anchorMax = dudeAnchors.GetZW();
			bubbleRect.anchorMin = bubbleAnchors.GetXY();
			bubbleRect.anchorMax = bubbleAnchors.GetZW();
		}


		private IEnumerator ShowAll(ScreenSide screenSide, ContentId content, Vector4 dudeAnchors,
		                            Vector4 bubbleAnchors)
		{
			SetPositions(dudeAnchors, bubbleAnchors);

			// Left mirrors the character and the text horizontally through a negative x scale on
			// dudeRect and textRect, which are not the rects EvalScale animates, so growing and
			// shrinking never undo the flip.
			if (screenSide == ScreenSide.Left)
			{
				dudeRect.localScale = new Vector2(-1, 1);
				textRect.localScale = new Vector2(-1, 1);
			}
			else
			{
				dudeRect.localScale = new Vector2(1, 1);
				textRect.localScale = new Vector2(1, 1);
			}

			Coroutine drawShowSequence = StartCoroutine(ShowRect(dudePaddingRect, dudeCurve));
			textSetter.text = Singletons.Get<LocalizationManager>().GetLocalizedTextString(content);
			Coroutine drawTextBox = StartCoroutine(ShowRect(bubbleRect, textCurve));
			yield return drawShowSequence;
			yield return drawTextBox;
		}

		private IEnumerator ShowRect(RectTransform rect, AnimationCurve curve)
		{
			float time = 0;
			// The do-while always runs at least one frame; on the last step time passes 1, and
			// because EvalScale clamps it the final frame lands exactly on the curve's value at 1.
			do
			{
				time += Time.unscaledDeltaTime * speed;
				EvalScale(rect, curve, time);
				yield return null;
			} while (time < 1);
		}

		private IEnumerator HideRect(RectTransform rect, AnimationCurve curve)
		{
			// Mirror of ShowRect: it counts down from 1 and ends on the curve's value at 0.
			float time = 1;
			do
			{
				time -= Time.unscaledDeltaTime * speed;
				EvalScale(rect, curve, time);
				yield return null;
			} while (time > 0);
		}

		private void EvalScale(RectTransform rect, AnimationCurve curve, float time)
		{
			// Sets only x and y to the curve value and keeps z; a curve value of 0 collapses the
			// rect.
			float value = curve.Evaluate(Mathf.Clamp01(time));
			Vector3 scale = rect.localScale;
			scale.x = value;
			scale.y = value;
			rect.localScale = scale;
		}


		protected override void Awake()
		{
			base.Awake();
			Singletons.Register(this);
		}


		private void OnDestroy()
		{
			if (!App.Closing)
			{
				Singletons.Remove<DudeManager>();
			}
		}
	}
}

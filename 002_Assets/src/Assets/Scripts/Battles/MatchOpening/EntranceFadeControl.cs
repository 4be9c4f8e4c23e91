/*
 * Fades a covering image by driving its alpha from an animation curve, clamped to 0..1, until the
 * time of the curve's last key. InstantlyReveal skips the fade by setting alpha to 0 at once.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using RalneVia;

namespace Assets.Scripts.Battles.MatchOpening
{
	public class EntranceFadeControl : DJBehaviour
	{
		[SerializeField]
		private Image fadeInImage;

		[SerializeField]
		private AnimationCurve fadeInCurve;

		public IEnumerator FadeIn()
		{
			float time = 0f;
			// Assumes the curve has at least one key.
			float endTime = fadeInCurve[fadeInCurve.length - 1].time;

			Color fadeColor = fadeInImage.color;

			while (time < endTime)
			{
				float value = fadeInCurve.Evaluate(time);
				value = Mathf.Clamp(value, 0, 1);
				fadeColor.a = value;
				fadeInImage.color = fadeColor;

				// Time advances by frame time, so the fade lasts as long as the curve in seconds.
				time += Time.deltaTime;
				yield return null;
			}
		}

		public void InstantlyReveal()
		{
			Color fadeColor = fadeInImage.color;
			fadeColor.a = 0.0f;
			fadeInImage.color = fadeColor;
		}
	}
}

using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Battles;
using DG.Tweening;
using UnityEngine;
using RalneVia;
using RalneVia.SingletonSystem;

namespace Assets.Scripts.UI
{
	public class ScreenFader : DJBehaviour, Singleton
	{
		/// <summary>
		/// Backing reference to the canvas group for fading.
		/// </summary>
		[SerializeField] private CanvasGroup faderCanvasGroup;

		/// <summary>
		/// true when the fade is in progress.
		/// </summary>
		[HideInInspector]
		public bool IsFading = false;

		/// <summary>
		/// On Awake, call awake on base, then register this fader to the application as the singleton
		/// instance.
		/// </summary>
		protected override void Awake()
		{
			base.Awake();
			Singletons.Register(this);
		}
		
		private void OnDestroy()
		{
			// The singleton registration is removed only outside of application shutdown.
			if (!App.Closing)
				Singletons.Remove<ScreenFader>();
		}

		/// <summary>
		/// Executes a fade of the screen, with the arguments needed. This is a automatical fade, don't use
		/// this if you want to break it up in chunks for a loading sequence.
		/// </summary>
		public Sequence Fade(float finalAlpa, float duration)
		{
			// IsFading stays true until the sequence's OnComplete runs.
			IsFading = true;

			// Raycasts are blocked while the fade runs, so clicks cannot reach the UI underneath.
			faderCanvasGroup.blocksRaycasts = true;

			return DOTween.Sequence()
			              .Append(faderCanvasGroup.DOFade(finalAlpa, duration))
			              .OnComplete(() =>
				              {
					              faderCanvasGroup.blocksRaycasts = false;
					              IsFading = false;
				              });
		}

		public void FadeIn(float duration)
		{
			// The fader object is activated first so the fade to opaque is visible.
			faderCanvasGroup.gameObject.SetActive(true);
		       
			Fade(1f, duration);
		}

		public IEnumerator FadeOut(float duration)
		{
			// Deactivation waits for the fade, otherwise the overlay would disappear at once
			// instead of fading.
			yield return Fade(0f, duration).WaitForCompletion();

			faderCanvasGroup.gameObject.SetActive(false);
		}
	}
}

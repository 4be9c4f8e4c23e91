/*
 * Shakes the battle camera as a registered singleton. Shake calls add up intensity. Each frame,
 * Update turns the current intensity into a random-direction offset on CameraLerp and then decays
 * it.
 */
using System.Collections.Generic;
using Assets.Scripts.Battles.CameraComponents;
using RalneVia;
using RalneVia.SingletonSystem;
using UnityEngine;

namespace Assets.Scripts.Battles.Effects
{
	public class ScreenShake : DJBehaviour, Singleton
	{
		[SerializeField]
		private float shakeDamp;

		[ComponentRef]
		private CameraLerp lerp;

		private float curIntensity;

		public void Shake(float intensity)
		{
			this.curIntensity += intensity;
		}

		private void Update()
		{
			lerp.ShakeOffset   = Random.insideUnitCircle.normalized * this.curIntensity;
			// Eases intensity toward zero each frame. With shakeDamp 5 and a 0.02 step, 1.0
			// becomes 0.9.
			this.curIntensity = Mathf.Lerp(this.curIntensity, 0f, this.shakeDamp * Time.fixedDeltaTime);
		}

		protected override void Awake()
		{
			base.Awake();

			base.Singletons.Register(this);
		}

		private void OnDestroy()
		{
			if (App.Closing)
			{
				return;
			}
			base.Singletons.Remove<ScreenShake>();
		}
	}
}

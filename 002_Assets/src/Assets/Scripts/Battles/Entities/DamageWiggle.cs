/*
 * Nudges the bootstrapped visual in the hit direction when the entity is damaged, then eases it
 * back to rest along wiggleCurve. A new hit stops the running wiggle and starts another.
 */
using System.Collections;
using Assets.Scripts.Battles.Entities.Bootstrapping;
using Assets.Scripts.Battles.Entities.Bootstrapping.Data;
using Assets.Scripts.Battles.Entities.Healths;
using RalneVia;
using UnityEngine;
using UnityEngine.Networking;

namespace Assets.Scripts.Battles.Entities
{
	public partial class DamageWiggle : DJBehaviour
	{
		[SerializeField]
		private Vector2 wiggleClamp;
		private GameObject visual;

		[SerializeField]
		private float wiggleModifier;

		[SerializeField]
		private BootstrapId visualId;
		[SerializeField]
		private float		lerpSpeed;

		[SerializeField]
		private AnimationCurve wiggleCurve;

		[ComponentRef]
		private HealthProxy health;

		[ComponentRef]
		private Bootstrapper boot;
		
		private Coroutine wiggle;

		public DamageWiggle()
		{
			this.wiggleClamp.x = 0.2f;
			this.wiggleClamp.y = 0.7f;
		}

		private void OnDamage(float damage, Vector2 direction)
		{
			if (this.wiggle != null)
			{
				this.StopCoroutine(this.wiggle);
			}

			this.wiggle = this.StartCoroutine(Wiggle(damage, direction));
		}
		
		private IEnumerator Wiggle(float damage, Vector2 direction)
		{
			float time = 0f;
			direction = direction.normalized;

			// Damage scales the push, clamped to wiggleClamp. With wiggleModifier 0.05, 10 damage
			// gives 0.5, while 100 damage gives 5, which the default clamp cuts to 0.7.
			float wiggleAmount = Mathf.Clamp(damage * this.wiggleModifier, this.wiggleClamp.x, this.wiggleClamp.y);
			Vector2 wigglePosition = direction * wiggleAmount;

			while (time < 1f)
			{
				// Progress runs from 0 to 1 at lerpSpeed per second, so lerpSpeed 4 lasts about
				// 0.25 s; a lerpSpeed of zero or less never ends.
				time += Time.deltaTime * this.lerpSpeed;
				var eval = this.wiggleCurve.Evaluate(time);

				visual.transform.localPosition = Vector2.Lerp(wigglePosition, Vector2.zero, this.lerpSpeed * Time.deltaTime) * eval;
				yield return null;
			}

			// Snaps back to rest and clears the handle so the next hit does not try to stop a
			// finished coroutine.
			this.visual.transform.localPosition = Vector2.zero;
			this.wiggle = null;
		}
		
		private void Start()
		{
			this.visual = this.boot.Get(this.visualId);
			this.Assert(this.visual, "Couldn't get turret visual from bootstrapper.");
		}

		private void OnEnable()
		{
			this.health.Origin.OnDamageEvt += this.OnDamage;
		}

		private void OnDisable()
		{
			this.health.Origin.OnDamageEvt -= this.OnDamage;
		}
	}
}

/*
 * Plays hit feedback when the entity takes damage. Start places a debris particle system under the
 * bootstrapped visual. If a Spine hit effect prefab is set, Start also places an instance of it
 * under the root. OnDamage then aims and restarts the particles and plays the hit animation. The
 * damage handler is attached in OnEnable and removed in OnDisable.
 */
using Assets.Scripts.Battles.Entities.Bootstrapping;
using Assets.Scripts.Battles.Entities.Bootstrapping.Data;
using Assets.Scripts.Battles.Entities.Healths;
using Assets.Scripts.Battles.Towers;
using RalneVia;
using RalneVia.DJLogging;
using Spine.Unity;
using UnityEngine;
using UnityEngine.Networking;

namespace Assets.Scripts.Battles.Entities
{
	public partial class DamageParticles : DJBehaviour
	{
		[SerializeField]
		private GameObject debrisParticlePrefab;
		[SerializeField]
		private GameObject spineEffect;
		private GameObject cachedSpineEffect;

		[SerializeField]
		private BootstrapId rootId;

		[SerializeField] 
		private BootstrapId	visualId;

		[ComponentRef]
		private HealthProxy health;

		[ComponentRef] 
		private Bootstrapper boot;

		[ComponentRef] 
		private BuildingOffset offset;

		private ParticleSystem particle;

		private SkeletonAnimation skeletonAnimation;
		private global::Spine.AnimationState spineAnimationState;
		[SerializeField]
		string hitName = "Hit";

		private void OnDamage(float damage, Vector2 direction)
		{
			// The 2D direction becomes a Vector3 with z = 0, so the particle system's forward
			// points along the hit.
			this.particle.transform.forward = direction.normalized;
			// Stopping first restarts the burst even if the previous one is still playing.
			particle.Stop();
			particle.Play();
			if (this.spineEffect != null)
			{
				this.spineAnimationState.SetAnimation(0,this.hitName, false);

			}			
		}

		private void Start()
		{
			var target = this.boot.Get(this.visualId);

			var particleObject = GameObject.Instantiate(this.debrisParticlePrefab, target.transform);
			particleObject.transform.localPosition = Vector2.zero;

			particle = particleObject.GetComponent<ParticleSystem>();

			if (this.spineEffect != null)
			{
				var parent = this.boot.Get(this.rootId);
				this.cachedSpineEffect = GameObject.Instantiate(this.spineEffect, parent.transform, false);
				var cachedSpineEffectPosition = this.cachedSpineEffect.transform.position;
				// Lowers the effect in world space by the collider radius; with radius 0.5 it sits
				// 0.5 units below where it spawned.
				cachedSpineEffectPosition.y -= this.offset.ColliderRadius;
				cachedSpineEffect.transform.position = cachedSpineEffectPosition;
				this.skeletonAnimation =
					this.cachedSpineEffect.GetComponent<SkeletonAnimation>();
				this.skeletonAnimation.Initialize(true);
				this.spineAnimationState = this.skeletonAnimation.AnimationState;
			}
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

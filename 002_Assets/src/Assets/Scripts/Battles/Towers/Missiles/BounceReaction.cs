/*
 * Bounces a missile off colliders that carry CollideBounce. React may run for several hits in one
 * frame and only sums their bounciness and normals. EndHits then turns the sums into one reflected
 * direction, counts the bounce, and starts a cooldown. Physics steps count the cooldown down, and
 * IsValid rejects new hits until it runs out.
 */
using Assets.Scripts.Battles.Entities;
using Assets.Scripts.Battles.Entities.Healths;
using Assets.Scripts.Battles.Missiles;
using RalneVia;
using UnityEngine;
using UnityEngine.Networking;

namespace Assets.Scripts.Battles.Towers.Missiles
{
	public partial class BounceReaction : CollisionReaction
	{
		[ComponentRef]
		private LocalPhysicsStep physics;
		[ComponentRef]
		private Movement movement;
		[ComponentRef]
		private MissileCollision collision;
		[ComponentRef]
		private DestructionHandler destructionHandler;
		[SerializeField]
		private float bounce = 1f;
		[SerializeField]
		private float bounceCooldown = 0.05f;
		[SerializeField]
		private int maxBounces = 3;

		private float curBounceCooldown;
		private float averageBounciness;
		private int averageCount;
		private bool hitThisFrame;
		private int currentBounceCount;
		private Vector2 normal;

		protected override bool IsValid(RaycastHit2D hit)
		{
			return base.IsValid(hit) && curBounceCooldown <= 0 && hit.collider.GetComponent<CollideBounce>();
		}

		protected override void React(RaycastHit2D hit, bool simulating)
		{
			if(!simulating)
			{
				var deflector = hit.collider.GetComponent<Deflector>();
				if(deflector != null)
				{
					deflector.RaiseOnDeflect();
				}
			}
			var colBounce = hit.collider.GetComponent<CollideBounce>();
			averageBounciness += colBounce.Bounciness;
			averageCount += 1;
			hitThisFrame = true;
			this.normal += hit.normal;
		}

		public override void EndHits()
		{
			if (!hitThisFrame)
				return;

			// Averages over the frame's hits: bounciness 1 and 0.5 give 0.75, and the summed
			// normals are normalized into one reflection normal.
			var aveBounce = averageBounciness / averageCount;

			var bounceVec = Vector2.Reflect(movement.MoveDirection, normal.normalized) * bounce * aveBounce;
			averageCount = 0;
			averageBounciness = 0;
			currentBounceCount += 1;
			// With maxBounces 3 the third bounce destroys the missile, running its reactions.
			if (currentBounceCount == maxBounces)
			{
				destructionHandler.MissileDestroy(new RaycastHit2D { point = transform.position }, doReactions: true);
			}
			movement.MoveDirection = bounceVec;
			collision.Reset();
			// Sums start from zero for the next frame's hits.
			normal = Vector2.zero;
			curBounceCooldown = bounceCooldown;
			hitThisFrame = false;
		}

		private void OnPhysicsStep(float dt)
		{
			curBounceCooldown -= dt;
		}

		public override void Start()
		{
			hitThisFrame = false;
			// A negative cooldown lets the first hit bounce straight away.
			curBounceCooldown = -1f;
			currentBounceCount = 0;
		}

		private void OnEnable()
		{
			physics.OnPhysicsStep += OnPhysicsStep;
		}
		private void OnDisable()
		{
			physics.OnPhysicsStep -= OnPhysicsStep;
		}
	}
}

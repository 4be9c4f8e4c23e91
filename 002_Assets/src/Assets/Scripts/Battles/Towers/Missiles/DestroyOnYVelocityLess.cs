/*
 * Destroys the missile once its movement direction points lower than a set upward component,
 * checking on each local physics step, but only after a minimum time has passed.
 */
using Assets.Scripts.Battles.Entities;
using RalneVia;
using UnityEngine;

namespace Assets.Scripts.Battles.Towers.Missiles
{
	public class DestroyOnYVelocityLess : MissileComponent
	{
		[SerializeField] private float normalizedYVelocity;
		[SerializeField] private float minimumTime;

		[ComponentRef] private LocalPhysicsStep physics;
		[ComponentRef] private DestructionHandler destructionHandler;
		[ComponentRef] private Movement movement;

		private float curTime;

		private void OnPhysicsStep(float dt)
		{
			curTime += dt;
			// Only the direction's y counts, not speed. With normalizedYVelocity 0 and minimumTime
			// 0.5, a missile that starts falling at 0.6 s is destroyed on that step.
			if (movement.MoveDirection.normalized.y < normalizedYVelocity && curTime > minimumTime)
			{
				destructionHandler.MissileDestroy(new RaycastHit2D
				{
					point = transform.position,
				});
			}
		}

		public override void Start()
		{
			curTime = 0;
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

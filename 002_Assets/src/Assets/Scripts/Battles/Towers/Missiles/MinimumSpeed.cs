/*
 * Puts a slow missile to sleep. When its move-direction magnitude stays below minimumSpeed for
 * longer than minimumSpeedTime, this component disables itself and asks Activator to turn off the
 * disableOnSleep objects.
 */
using Assets.Scripts.Battles.Entities;
using Assets.Scripts.Utilities.Activating;
using RalneVia;
using UnityEngine;

namespace Assets.Scripts.Battles.Towers.Missiles
{
	public class MinimumSpeed : DJNetworkBehaviour
	{
		[SerializeField] private float minimumSpeed;
		[SerializeField] private float minimumSpeedTime;
		[SerializeField] private Object[] disableOnSleep;

		[ComponentRef] private LocalPhysicsStep physics;
		[ComponentRef] private Movement movement;
		
		private float currentTimer;
		
		private void OnPhysicsStep(float dt)
		{
			if (movement.MoveDirection.magnitude < minimumSpeed)
			{
				currentTimer += dt;
			}
			else
			{
				// Any step at or above the threshold resets the timer, so only continuous slowness
				// counts.
				currentTimer = 0f;
			}

			if (currentTimer > minimumSpeedTime)
			{
				enabled = false;
				Activator.Request(this, disableOnSleep, false);
			}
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

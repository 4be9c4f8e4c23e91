/*
 * Destroys the missile at its own position once the time summed over physics steps reaches
 * timeBeforeDestruction. The done flag makes this fire only once per run, and Start clears both
 * fields so each run or simulation starts over.
 */
using Assets.Scripts.Battles.Entities;
using Assets.Scripts.Utilities.ComponentFiltering;
using RalneVia;
using UnityEngine;

namespace Assets.Scripts.Battles.Towers.Missiles
{
	[UtilityTag]
	public class DestroyOverTime : MissileComponent
	{
		[SerializeField] private float timeBeforeDestruction;

		[ComponentRef] private LocalPhysicsStep physics;
		[ComponentRef] private DestructionHandler destructionHandler;
		
		private bool done;
		private float currentTime;

		private void OnPhysicsStep(float dt)
		{
			if (done)
			{
				return;
			}

			currentTime += dt;

			// Because the check is >=, a zero delay destroys the missile on the first step.
			if (currentTime >= timeBeforeDestruction)
			{
				done = true;
				destructionHandler.MissileDestroy(new RaycastHit2D
				{
					point = transform.position,
				});
			}
		}

		public override void Start()
		{
			done = false;
			currentTime = 0;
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

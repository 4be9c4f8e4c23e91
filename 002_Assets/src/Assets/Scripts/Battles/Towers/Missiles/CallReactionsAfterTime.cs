/*
 * Fires its reactions once, at the missile's current position, after time seconds of accumulated
 * physics steps; Start resets the timer and the flag.
 */
using Assets.Scripts.Battles.Entities;
using RalneVia;
using UnityEngine;

namespace Assets.Scripts.Battles.Towers.Missiles
{
	public class CallReactionsAfterTime : MissileComponent
	{
		[SerializeField]
		private float time;
		[SerializeField]
		private MissileReaction[] reactions;
		[ComponentRef]
		private LocalPhysicsStep physics;

		private float currentTime;
		private bool reacted;

		private void OnPhysicsStep(float dt)
		{
			currentTime += dt;
			// reacted keeps later steps from firing again once the time has passed.
			if(!reacted && currentTime >= time)
			{
				reacted = true;
				foreach(var reaction in reactions)
				{
					reaction.TryReact(new RaycastHit2D { point = transform.position });
				}
			}
		}

		public override void Start()
		{
			currentTime = 0;
			reacted = false;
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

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

		private void OnPhysicsStep(float dt)
		{
			currentTime += dt;
			if(currentTime >= time)
			{
				foreach(var reaction in reactions)
				{
					reaction.TryReact(new RaycastHit2D { point = transform.position });
				}
			}
		}

		public override void Start()
		{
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

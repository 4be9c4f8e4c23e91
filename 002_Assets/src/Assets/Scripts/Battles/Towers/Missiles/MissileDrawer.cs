/*
 * Runs a missile's logic offline to preview its path. Simulate resets the collision and every
 * MissileComponent, then drives the local physics step by hand. After each step it passes the
 * position, whether a collision reset happened, and that step's hits to the callback, and it stops
 * early once a component clears ShouldContinue.
 */
using Assets.Scripts.Battles.Entities;
using Assets.Scripts.Battles.Missiles;
using RalneVia;
using RalneVia.Utils;
using UnityEngine;

namespace Assets.Scripts.Battles.Towers.Missiles
{
	public class MissileDrawer : DJBehaviour
	{
		[ComponentRef] private MissileCollision collision;
		[ComponentRef] private LocalPhysicsStep physics;

		private ArcDrawer drawer;

		public ArcDrawer Drawer
		{
			get => drawer;
			set
			{
				drawer = value;
				OnDrawerSet.Fire();
			}
		}

		public OneTimeEvent OnDrawerSet = new OneTimeEvent();
		[System.NonSerialized]
		public bool ShouldContinue;
		[System.NonSerialized]
		public bool Simulating;

		private MissileComponent[] missileComponents;
		private bool jumped;

		protected override void Awake()
		{
			base.Awake();

			missileComponents = GetComponents<MissileComponent>();
		}

		private void OnReset()
		{
			jumped = true;	
		}
		
		private void PreSim()
		{
			collision.Reset();
			collision.PrepareForSimulation();

			foreach (var missileComponent in missileComponents)
			{
				missileComponent.Start();
			}

			ShouldContinue = true;

			jumped = false;

			collision.OnReset += OnReset;
		}

		private void PostSim()
		{
			collision.OnReset -= OnReset;
		}

		public int Simulate(int steps, float dt, SampleCallback callback)
		{
			PreSim();

			// Step our physics
			int i = 0;
			// Returns the number of steps run. With 100 steps and a destruction on step 40, it
			// returns 41, because i is still incremented after that step.
			for (; i < steps && ShouldContinue; i++)
			{
				jumped = false;
				physics.RaiseOnPhysicsStep(dt);
				callback?.Invoke(i, transform.position, jumped, collision.HitsThisSample);
			}

			PostSim();
			return i;
		}
	}
}

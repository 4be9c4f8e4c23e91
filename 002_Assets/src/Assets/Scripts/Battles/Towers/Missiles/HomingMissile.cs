/*
 * Steers the missile toward the network-synced Target on each movement step, setting its move
 * direction to the direction to the target scaled by homingStrength. Both stats load through
 * StatLoader.Depend, and steering starts only after both callbacks have run.
 */
using Assets.Scripts.Battles.BattleData;
using Assets.Scripts.Battles.Entities;
using Assets.Scripts.Battles.Stats;
using RalneVia;
using RalneVia.Utils;
using UnityEngine;
using UnityEngine.Networking;

namespace Assets.Scripts.Battles.Towers.Missiles
{
	public partial class HomingMissile : DJNetworkBehaviour
	{
		[SyncVar] public GameObject Target;
		[SerializeField] private Stat homingRadiusStat;
		[SerializeField] private Stat homingStrengthStat;

		[ComponentRef] private StatLoader stats;
		[ComponentRef] private Movement movement;

		private StatValue homingRadius;
		private StatValue homingStrength;

		private bool ready;

		private void PhysicsUpdate(float dt)
		{
			// Don't do anything until our stats are loaded and we have a valid target

			if (!ready
			    || Target == null || !Target.activeSelf)
			{
				return;
			}

			// The previous direction is replaced each step, not blended with the new one.
			movement.MoveDirection = ((Vector2)transform.position.GetDirectionTo(Target.transform.position) * homingStrength.Value);
		}

		private void Start()
		{
			// Each callback sets ready only if the other stat has already arrived, so whichever
			// callback runs second turns homing on.
			stats.Depend(homingRadiusStat, r =>
			{
				homingRadius = r;
				if (homingStrength != null)
				{
					ready = true;
				}
			});
			stats.Depend(homingStrengthStat, s =>
			{
				homingStrength = s;
				if (homingRadius != null)
				{
					ready = true;
				}
			});
		}

		private void OnEnable()
		{
			GetComponent<Movement>().OnMovementStep += PhysicsUpdate;
		}

		private void OnDisable()
		{
			if (!App.Closing)
			{
				GetComponent<Movement>().OnMovementStep -= PhysicsUpdate;
			}
		}
	}
}

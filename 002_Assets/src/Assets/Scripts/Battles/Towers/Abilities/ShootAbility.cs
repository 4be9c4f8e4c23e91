/*
 * Gives each missile from the sibling spawn ability its launch velocity. The spawn event passes
 * the current aim and power to InitObject, which records the parent tower, adds random spread on
 * the server and sets the movement direction.
 */
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.Networking;
using RalneVia;
using RalneVia.Utils;
using Assets.Scripts.Utilities;
using Assets.Scripts.Battles.BattleData;
using Assets.Scripts.Battles.Entities;
using Assets.Scripts.Battles.Missiles;
using Assets.Scripts.Utilities.ComponentFiltering;

namespace Assets.Scripts.Battles.Towers.Abilities
{
	[AbilityTag]
	public class ShootAbility : RalneVia.DJBehaviour
	{
		public event System.Action<GameObject> OnShoot;

		[SerializeField] float offset;
		[ComponentRef] SpawnAbility spawn;
		[ComponentRef] Aimer aimer;
		[ComponentRef] StatLoader statLoader;
		[FormerlySerializedAs("spreadStat")] [SerializeField]
		Stats.Stat optionalSpreadStat;

		void OnSpawn(GameObject obj)
		{
			InitObject(obj, aimer.Direction, aimer.Power, false);
			OnShoot.Fire(obj);
		}

		/// <summary>
		/// With simulating true, the movement is set up even off the server; otherwise clients only
		/// record the parent tower.
		/// </summary>
		public void InitObject(GameObject obj, Vector2 direction, float power, bool simulating)
		{
			obj.GetComponent<MissileCollision>().ParentTower = gameObject;

			if (NetworkServer.active && optionalSpreadStat != null)
			{
				Stats.StatValue spread = statLoader.Get(optionalSpreadStat);
				// The spread is split evenly around the aim: a spread value of 10 rotates the
				// direction by a random amount between -5 and 5.
				direction = direction.Rotate(Random.Range(-spread.Value / 2, spread.Value / 2));
			}

			if (simulating || NetworkServer.active)
			{
				Entities.Movement movement = obj.GetComponent<Entities.Movement>();
				direction = Aimer.GetOffsetDirection(direction, offset) * power;
				movement.MoveDirection = direction;

				// Objects that have already spawned on the network get the direction pushed to
				// clients by RPC.
				if (NetworkServer.active && movement.Spawned)
				{
					movement.RpcSetMoveDirection(direction);
				}
			}
		}

		void Start()
		{
			spawn.OnSpawn.Add(OnSpawn);
		}
	}
}

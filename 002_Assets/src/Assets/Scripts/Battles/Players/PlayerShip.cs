/*
 * Waits for the entity spawner to report a dropped entity that has ShipDestruction and keeps it as
 * Ship. On the server it then stops the AutoPlaceShip countdown.
 */
using RalneVia;
using UnityEngine;
using UnityEngine.Networking;
using Assets.Scripts.Utilities.ComponentFiltering;
using Assets.Scripts.Battles.Towers.Ship;
using Assets.Scripts.Developer;

namespace Assets.Scripts.Battles.Players
{
    /// <summary>
    /// Detects when the player's Ship has dropped, and stores a reference
    /// to it.
    /// </summary>
	[PlayerTag]
	public class PlayerShip : DJBehaviour
    {
        /// <summary>
        /// Null until a ship has dropped.
        /// </summary>
        public GameObject Ship { get; private set; }

        [ComponentRef]
        private EntitySpawner spawner;

        private void OnEntityDropped(GameObject entity)
        {
            // Dropped entities without ShipDestruction are ignored.
            if (entity.GetComponent<ShipDestruction>())
            {
                Ship = entity;
                spawner.OnEntitySpawned -= OnEntityDropped;

                if (NetworkServer.active)
                {
                    var autoPlace = GetComponent<AutoPlaceShip>();
                    autoPlace.StopCountDown();
                }
            }
        }

        private void Start()
        {
            spawner.OnEntityDropped += OnEntityDropped;
        }
    }
}

/*
 * Turns a hologram placed on the server into a random turret from the owning player's deck, then
 * removes itself. Start filters the deck by the blacklist, spawns the chosen entity shifted for
 * its size, tags it with SpawnedFromHologram and tells clients to show an owner-only indicator.
 * Once the spawned turret's stats load, each listed stat gets a modification equal to this
 * hologram's value, its cost stat gets the hologram cost modifier, and the hologram object is
 * destroyed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Battles.BattleData;
using Assets.Scripts.Battles.Entities;
using Assets.Scripts.Battles.Entities.Data;
using Assets.Scripts.Battles.Players;
using Assets.Scripts.Battles.Stats;
using Assets.Scripts.Battles.Teams;
using Assets.Scripts.Metagame;
using Assets.Scripts.Tutorial;
using RalneVia;
using UnityEngine;
using UnityEngine.Networking;

namespace Assets.Scripts.Battles.Towers.Hologram
{
    public partial class Hologram : DJNetworkBehaviour
    {
        [ComponentRef]
        private PlayerID playerId;

        [ComponentRef]
        private StatLoader statLoader;

        [SerializeField]
        private EntityId[] turretBlacklist;

        [SerializeField]
        private Stat[] stats;

        [SerializeField]
        private Stat costModifier;

        [SerializeField]
        private Stat hologramCostModifier;

        [SerializeField]
        private GameObject indicator;

        /// <summary>
        /// Runs on every client; only a client whose team ownership resolves to Mine adds the
        /// indicator, placed at the turret's base by negating its collider radius vector.
        /// </summary>
        [ClientRpc]
        private void RpcTurretNotify(GameObject clonedGameObject)
        {
            Team team = clonedGameObject.GetComponent<Team>();

            team.OnOwnershipSet.Event += ownership =>
            {
                if (ownership == Ownership.Mine)
                {
                    GameObject showable = Instantiate(indicator, clonedGameObject.transform);
                    showable.transform.localPosition = -clonedGameObject.GetComponent<BuildingOffset>().ColliderRadiusVector;
                }
            };
        }

        private void Start()
        {
            if (!NetworkServer.active)
            {
                return;
            }

            var filtered = new List<Entity>();

            foreach (var entity in Singletons.Get<PlayerEntityDecks>().Decks[playerId.ID].Values)
            {
                bool allow = true;

                foreach (var blacklisted in turretBlacklist)
                {
                    if (entity.UnityID == blacklisted)
                    {
                        allow = false;
                    }
                }

                if (allow)
                {
                    filtered.Add(entity);
                }
            }

            EntitySpawner spawner = playerId.Player.GetComponent<EntitySpawner>();

            // Random.Range with ints excludes the upper bound, so any filtered index can be
            // chosen.
            var chosen = filtered[UnityEngine.Random.Range(0, filtered.Count)];

            // The difference in collider radius vectors keeps the turret's base where the
            // hologram's base was; for example, radii of 1.5 and 0.5 lift the spawn point by 1
            // along up.
            Vector3 offset = (chosen.Prefab.GetComponent<BuildingOffset>().ColliderRadiusVector - GetComponent<BuildingOffset>().ColliderRadiusVector);
            GameObject spawned = spawner.SpawnEntity(chosen, transform.position + offset);

            spawned.AddComponent<SpawnedFromHologram>();
            RpcTurretNotify(spawned);

            StatLoader otherStatLoader = spawned.GetComponent<StatLoader>();

            //Mod then set hologram
            otherStatLoader.OnStatsLoaded += () =>
            {
                foreach (Stat stat in stats)
                {
                    StatValue otherStat = otherStatLoader.Get(stat);

                    // Stats the spawned turret lacks are skipped.
                    if (otherStat != null)
                    {
                        float currentValue = statLoader.Get(stat).Value;

                        otherStat.AddModification(new StatModification(currentValue));
                    }
                }

                otherStatLoader.Get(costModifier).AddModification(new StatModification(statLoader.Get(hologramCostModifier).Value));

                spawned.name = "Hologram(Clone)";

                // The hologram is destroyed only after the turret's stats have loaded, so the
                // copied values are read before it goes.
                NetworkServer.Destroy(gameObject);
            };
        }
    }
}

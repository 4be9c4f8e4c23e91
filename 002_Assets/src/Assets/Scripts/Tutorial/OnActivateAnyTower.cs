/*
 * Fires a one-shot tutorial event the first time any ability on a tower of the configured team
 * activates. On enable it collects every AbilityManager already in the scene, then listens to the
 * global spawner for new ones. Each match is kept in a list and subscribed, and that list drives
 * unsubscription on disable.
 */
using System.Collections.Generic;
using Assets.Scripts.Battles.Entities;
using Assets.Scripts.Battles.Teams;
using Assets.Scripts.Battles.Towers;
using Assets.Scripts.Utilities;
using RalneVia.Utils;
using UnityEngine;

namespace Assets.Scripts.Tutorial
{
    public class OnActivateAnyTower : TutorialReaction
    {
        [SerializeField] private TeamID teamId;
        [SerializeField] private EmptyEvent onActivateTower;

        private List<AbilityManager> abilities = new List<AbilityManager>();

        private void OnAbilityActivate()
        {
            if (Done)
            {
                return;
            }

            Done = true;
            onActivateTower.Invoke();
        }

        /// <summary>
        /// Team filter: only abilities whose TeamProxy origin reports teamId are tracked, and null
        /// is ignored so spawned entities without an AbilityManager simply pass through.
        /// </summary>
        private void ProcessAbility(AbilityManager ability)
        {
            if (ability == null)
            {
                return;
            }

            if (ability.GetComponent<TeamProxy>().Origin.TeamIdentifier == teamId)
            {
                abilities.Add(ability);
                ability.OnAbilityActivate += OnAbilityActivate;
            }
        }

        private void OnEntitySpawned(GameObject entity)
        {
            var ab = entity.GetComponent<AbilityManager>();

            // Skips abilities already tracked, so an entity found by the scene scan and later
            // reported by the spawner is not subscribed twice.
            if (!abilities.Contains(ab))
            {
                ProcessAbility(ab);
            }
        }

        private void OnEnable()
        {
            AbilityManager[] abs = FindObjectsOfType<AbilityManager>();

            foreach (AbilityManager ab in abs)
            {
                ProcessAbility(ab);
            }

            Singletons.Depend<GlobalEntitySpawner>(s => { s.OnEntitySpawned += OnEntitySpawned; });
        }

        private void OnDisable()
        {
            Singletons.Depend<GlobalEntitySpawner>(s => { s.OnEntitySpawned -= OnEntitySpawned; });

            foreach (AbilityManager ab in abilities)
            {
                ab.OnAbilityActivate -= OnAbilityActivate;
            }
        }
    }
}

/*
 * Scene singleton holding the list of registered EntityComponents. It registers itself with
 * Singletons in Awake and removes itself on destroy, unless the app is closing.
 */
namespace Assets.Scripts.Battles.Entities
{
    using RalneVia;
    using RalneVia.SingletonSystem;
    using System.Collections.Generic;
    using Towers.Abilities;
    using UnityEngine;

    public class EntityManager : DJBehaviour, Singleton
    {
        /// <summary>
        /// Duplicates are allowed: registering the same entity twice adds two entries, and
        /// List.Remove in Unregister removes only the first.
        /// </summary>
        private List<EntityComponents> allEntities = new List<EntityComponents>();

        public List<EntityComponents> AllEntities
        {
            get
            {
                return allEntities;
            }
        }

        public void Register(EntityComponents entity)
        {
            allEntities.Add(entity);
        }

        public void Unregister(EntityComponents entity)
        {
            allEntities.Remove(entity);
        }

        protected override void Awake()
        {
            base.Awake();

            Singletons.Register<EntityManager>(this);
        }

        private void OnDestroy()
        {
            if (App.Closing)
                return;

            Singletons.Remove<EntityManager>();
        }
    }
}

/*
 * Plain data for one build job: the dropper that places the entity, the entity itself, the point
 * the builder starts from and returns to, and the point it travels to.
 */
using Assets.Scripts.Battles.Entities.Tagging;
using Assets.Scripts.Battles.Players;
using UnityEngine;

namespace Assets.Scripts.Battles.Towers.Builders
{
    public partial class BuildCommand
    {
        public EntityDropper Dropper;
        public GameObject Entity;
        public Vector2 Start;
        public Vector2 End;

        /// <summary>
        /// create new build command data holder
        /// </summary>
        public BuildCommand(EntityDropper dropper, GameObject entity, Vector2 start, Vector2 end)
        {
            Dropper = dropper;
            Entity = entity;
            Start = start;
            End = end;
        }
    }
}

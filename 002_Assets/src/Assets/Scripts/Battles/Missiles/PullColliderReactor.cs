using Assets.Scripts.Battles.Entities;
using Assets.Scripts.Battles.Teams;
using Assets.Scripts.Battles.Towers;
using Assets.Scripts.Battles.Towers.Missiles;
using RalneVia;
using UnityEngine;
using UnityEngine.Networking;

namespace Assets.Scripts.Battles.Missiles
{
    /// <summary>
    /// Bends the missile toward objects that have a PullCollider, filtered by team.
    /// </summary>
    public class PullColliderReaction : MissileReaction
    {
        //How strongly the projectile is pulled towards what it hits.
        [SerializeField] private float pull;
        [SerializeField] private bool doToFriendlies;
        [SerializeField] private bool doToEnemies;

        [ComponentRef] private Movement movement;
        [ComponentRef] private Team team;

        /// <summary>
        /// Check to see if this collider does the pull effect.
        /// </summary>
        protected override bool IsValid(RaycastHit2D hit)
        {
            //If this is false, the MissileCollider does think it hit something...
            //It just doesn't do a damage reaction to it.
            if (!base.IsValid(hit))
            {
                return false;
            }

            //Only pull colliders cause the effect.
            PullCollider col = hit.collider.GetComponent<PullCollider>();
            if (!col)
            {
                return false;
            }


            //If it's an opponent that we shouldn't do an effect to...
            Team teamRoot = hit.transform.root.GetComponent<Team>();
            // The team is read from the root of the hit transform; without a Team nothing is
            // pulled.
            if (!teamRoot)
            {
                return false;
            }
            if (!doToFriendlies && team.TeamMatches(teamRoot))
            {
                return false;
            }
            // With both flags false, no target passes.
            if (!doToEnemies && !team.TeamMatches(teamRoot))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Bends the projectile's movement towards the root of what it hit.
        /// </summary>
        protected override void React(RaycastHit2D hit, bool simulating)
        {
            // The result is not renormalized, so speed can change; e.g. (1,0) pulled straight up
            // with pull 0.5 becomes (1,0.5). This also runs in simulation.
            movement.MoveDirection +=
                ((Vector2)(hit.collider.transform.root.position - transform.position)).normalized * pull;
        }
    }
}

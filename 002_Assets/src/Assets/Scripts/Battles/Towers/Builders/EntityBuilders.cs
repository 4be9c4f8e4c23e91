/*
 * Per-team dispatcher of builder robots, registered as a singleton. Build requests are queued per
 * team; each frame Update hands at most one queued command per team to a new builder instance
 * while that team has a free builder, and the free count comes back once the builder finishes and
 * is destroyed. On the server, entities tagged for instant placement skip builders, and other
 * requests are mirrored to clients by RPC so each side runs the same trip.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Battles.BattleData;
using Assets.Scripts.Battles.Entities.Tagging;
using Assets.Scripts.Battles.Players;
using Assets.Scripts.Battles.Teams;
using Assets.Scripts.Utilities.Extensions;
using RalneVia;
using RalneVia.SingletonSystem;
using UnityEngine;
using UnityEngine.Networking;

namespace Assets.Scripts.Battles.Towers.Builders
{
    public partial class EntityBuilders : DJNetworkBehaviour, Singleton
    {
        [SerializeField]
        private Tag instantPlaceTag;

        [SerializeField]
        private int numBuilders;

        [SerializeField]
        private GameObject builderPrefab;

        [ComponentRef]
        private StatLoader stat;

        /// <summary>
        /// Awake fills only TeamOne and TeamTwo; the indexer lookups below throw for any other
        /// TeamID.
        /// </summary>
        private Dictionary<TeamID, TeamBuilder> teamBuilders = new Dictionary<TeamID, TeamBuilder>();

        public bool TeamHasInactiveBuilder(TeamID id)
        {
            return teamBuilders[id].NumBuilders > 0;
        }

        public void CreateBuildCommand(EntityDropper dropper, GameObject entity, Vector2 start, Vector2 end)
        {
            if (NetworkServer.active)
            {
                Tag[] tags = entity.GetComponent<EntityTags>().Tags;
                if (tags.Contains(instantPlaceTag))
                {
                    dropper.PlaceEntity(entity);
                    return;
                }

                // Clients rerun this method with a null dropper; only the server path in
                // EntityBuilder calls PlaceEntity.
                RpcCreateBuildCommand(entity, start, end);
            }

            TeamID id = entity.GetComponent<TeamProxy>().Origin.TeamIdentifier;
            teamBuilders.VGet(id, null).BuildCommands.Enqueue(new BuildCommand(dropper, entity, start, end));
        }

        [ClientRpc]
        private void RpcCreateBuildCommand(GameObject entity, Vector2 start, Vector2 end)
        {
            CreateBuildCommand(null, entity, start, end);
        }

        private void Update()
        {
            foreach (KeyValuePair<TeamID, TeamBuilder> pair in teamBuilders)
            {
                // With numBuilders = 2 and three queued commands, frames one and two each launch a
                // builder (count 2 → 1 → 0); the third waits until a builder returns.
                if (pair.Value.BuildCommands.Any() && TeamHasInactiveBuilder(pair.Key))
                {
                    BuildCommand command = pair.Value.BuildCommands.Dequeue();
                    StartCoroutine(StartBuilder(command, pair.Key));
                }
            }
        }

        private IEnumerator StartBuilder(BuildCommand command, TeamID team)
        {
            teamBuilders[team].NumBuilders--;

            GameObject builderObject = Instantiate(builderPrefab, command.Start, Quaternion.identity);
            EntityBuilder builder = builderObject.GetComponent<EntityBuilder>();
            // Assigned before the yielded frame, so the builder's Start, which reads these stats,
            // has run before its StartBuilder is called.
            builder.Stats = stat;

            yield return null;

            yield return StartCoroutine(builder.StartBuilder(command, team));

            Destroy(builderObject);

            teamBuilders[team].NumBuilders++;
        }

        private void OnDestroy()
        {
            if (!App.Closing)
            {
                Singletons.Remove<EntityBuilders>();
            }
        }

        protected override void Awake()
        {
            base.Awake();

            teamBuilders[TeamID.TeamOne] = new TeamBuilder(numBuilders);
            teamBuilders[TeamID.TeamTwo] = new TeamBuilder(numBuilders);

            Singletons.Register<EntityBuilders>(this);
        }
    }
}

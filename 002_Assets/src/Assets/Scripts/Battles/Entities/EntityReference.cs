/*
 * Resolves this object's EntityId to its Entity data once the PlayerID component receives a player
 * entry, stores it in Entity and fires OnDataSet with it. Entity stays null until that happens.
 */
namespace Assets.Scripts.Battles.Entities
{
    using UnityEngine.Networking;
    using Entities.Data;
    using External.Localization.Scripts.Localization.Data;
    using Scripts.AssetBundles;
    using Scripts.Utilities.Extensions;
    using Players;
    using Towers.Abilities;
    using UnityEngine;
    using Utilities;
    using RalneVia;
    using RalneVia.Utils;
    using static Assets.Scripts.PlayFab.PlayFabPlayers;

    public class EntityReference : DJBehaviour
    {
        [SerializeField] private EntityId entityId;
        [RalneVia.ComponentRef] private PlayerID player;

        public readonly OneTimeEvent<Entity> OnDataSet = new OneTimeEvent<Entity>();
        public Entity Entity { get; private set; }
        public EntityId UnityID
        {
            get
            {
                return entityId;
            }
            set
            {
                entityId = value;
            }
        }

        protected override void Awake()
        {
            base.Awake();

            player.OnPlayerEntrySet.Event += entry =>
            {
                Entity = GetEntity(entry);

                OnDataSet.Fire(Entity);
            };
        }

        private Entity GetEntity(PlayerEntry entry)
        {
            EntityDB entityDB = Singletons.Get<EntityDB>();
            // Any process with an active client, including a host, reads the shared All table by
            // asset name.
            if (NetworkClient.active)
            {
                return entityDB.All.VGet(entityId.Id);
            }

            // Otherwise the data comes from the player's own entities, keyed by PlayFab id and
            // then by asset name. The Dictionary indexers throw KeyNotFoundException if either key
            // is missing.
            return entityDB.PlayerEntities[entry.PlayFabId][entityId.Id];
        }
    }
}

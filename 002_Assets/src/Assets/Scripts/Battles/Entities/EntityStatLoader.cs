/*
 * At Start, on the server only, finds this object's player id and EntityId, looks up that player's
 * Entity in EntityDB and loads its battle stats into the StatLoader. Clients do not load the stats
 * here.
 */
namespace Assets.Scripts.Battles.Entities
{
    using UnityEngine.Networking;
    using Battles.BattleData;
    using RalneVia;
    using Assets.Scripts.Battles.Entities.Data;
    using Scripts.Utilities;
    using Scripts.Utilities.Extensions;
    using Assets.Scripts.Utilities.ComponentFiltering;

    [StatLoadingTag]
    public class EntityStatLoader : DJBehaviour
    {

#pragma warning disable 0649
        [RalneVia.ComponentRef] private StatLoader stats;
#pragma warning restore 0649

        private void Start()
        {
            if (!NetworkServer.active)
            {
                return;
            }

            string playerID = GetComponent<Players.PlayerID>().ID;
            EntityId unityID = GetComponent<EntityReference>().UnityID;
            // The lookup is two levels deep: first by player id, then by the entity asset name
            // from EntityId.Id.
            Entity entity = Singletons.Get<EntityDB>().PlayerEntities.VGet(playerID).VGet(unityID.Id);
            stats.Load(entity.BattleStats);
        }
    }
}

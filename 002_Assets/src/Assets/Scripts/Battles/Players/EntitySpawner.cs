/*
 * Creates entity objects for a player on the server and mirrors their setup on clients.
 * SpawnEntity instantiates the prefab, stamps team, owner and ids through InitEntity, and spawns
 * it on the network. Once this spawner is itself spawned, it also asks clients to run the same
 * InitEntity on their copy. Both sides then raise OnEntityDropped. OnEntitySpawned is raised only
 * when another caller invokes RaiseOnSpawned.
 */
using System;
using RalneVia;
using RalneVia.Utils;
using Assets.Scripts.Battles.Entities;
using Assets.Scripts.Battles.Entities.Data;
using Assets.Scripts.Battles.Teams;
using Assets.Scripts.Utilities.ComponentFiltering;
using Assets.Scripts.Utilities.Extensions;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.Networking;
using EntityReference = Assets.Scripts.Battles.Entities.EntityReference;

namespace Assets.Scripts.Battles.Players {
  [EntityTag]
  public class EntitySpawner : DJNetworkBehaviour {

    public event Action<GameObject> OnEntityDropped;
    public event Action<GameObject> OnEntitySpawned; 
    
    [SingletonRef]
    private EntityDB entities;
    
    [ComponentRef]
    private PlayerID playerID;
    [ComponentRef]
    private TeamProxy playerTeam;

    public void RaiseOnSpawned(GameObject entity) {
      OnEntitySpawned.Fire(entity);
    }
    
    /// <summary>
    /// An empty id returns null. While a network client is active, the id is looked up in the full
    /// entity table. Otherwise only this player's own table is searched, so an id the player
    /// doesn't own resolves to null.
    /// </summary>
    public Entity GetEntityForId(string id) {
      if (id == string.Empty) return null;
      if (NetworkClient.active)
        return entities.All.VGet(id, null);
      return entities.PlayerEntities.VGet(playerID.ID, null).VGet(id, null);
    }
   
    public GameObject SpawnEntity(Entity entity, Vector2 position) {
      if (entity == null) return null;
      var entityGameObject = Instantiate(entity.Prefab, position, Quaternion.identity);
      InitEntity(entityGameObject, entity);
      NetworkServer.Spawn(entityGameObject);
      if (Spawned) RpcSpawnEntity(entity.ID, entityGameObject);
      OnEntityDropped.Fire(entityGameObject);
      return entityGameObject;
    }

    [ClientRpc]
    private void RpcSpawnEntity(string id, GameObject entity) {
      var entityData = Singletons.Get<EntityDB>().All[id];
      InitEntity(entity, entityData);
      OnEntityDropped.Fire(entity);
    }

    public void InitEntity(GameObject entity, Entity data) {
      // The team is copied from this player only on the server.
      if (NetworkServer.active) entity.GetComponent<TeamProxy>().Origin.TeamIdentifier = playerTeam.Origin.TeamIdentifier;
      entity.GetComponent<Entities.RaiseEntitySpawned>().Player = gameObject;
      entity.GetComponent<Entities.EntityReference>().UnityID = data.UnityID;
      entity.GetComponent<PlayerID>().PlayerEntry = playerID.PlayerEntry;
      entity.GetComponent<PlayerID>().Player = playerID.Player;
    }

    public void SpawnEntity(string entityId, Vector2 position) {
      var entity = GetEntityForId(entityId);
      SpawnEntity(entity, position);
    }
  }
}

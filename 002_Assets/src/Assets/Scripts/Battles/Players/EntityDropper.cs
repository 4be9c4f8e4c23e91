/*
 * Validates and places the entities a player drops on the battle grid, with the server doing the
 * checks and clients getting feedback. TrySpawnEntity builds the grid for the entity and runs
 * CanSpawnEntity (hand, node and cost). If that passes, it hands the snapped position to the
 * EntitySpawner. PlaceEntity later snaps an existing object to a node, starts its BuildTimer and
 * clears overlapping lanterns. Failures reach clients through RPCs, which update the hotbar and
 * show a localized warning. Start must resolve the grid before either path runs.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using RalneVia;
using RalneVia.Utils;
using HeliumMetagame.DataModels.Entities;
using Assets.External.Localization.Scripts.Localization.Data;
using Assets.Scripts.Battles.Entities.Data;
using Assets.Scripts.Battles.Entities.EntityHands;
using Assets.Scripts.Battles.Entities.Healths;
using Assets.Scripts.Battles.Entities.Tagging;
using Assets.Scripts.Battles.Grids;
using Assets.Scripts.Battles.Players.Placement;
using Assets.Scripts.Battles.MessagePopUp;
using Assets.Scripts.Battles.Teams;
using Assets.Scripts.Battles.Towers;
using Assets.Scripts.UI.Hotbar;
using Assets.Scripts.Utilities.ComponentFiltering;
using EntityReference = Assets.Scripts.Battles.Entities.EntityReference;

namespace Assets.Scripts.Battles.Players {
  [EntityTag]
  public class EntityDropper : DJNetworkBehaviour {

    public enum DropperError {
      PlaceOnWrench,
      NotEnoughMoney
    }

    public const int NonAllocSize = 10;

    [SerializeField] private ContentId placeOnWrenchId;
    [SerializeField] private ContentId notEnoughMoneyId;
    [SerializeField] private Tag lanternTag;

    [ComponentRef] private EntitySpawner spawner;
    [ComponentRef] private PlacementLocationRestrictor restrictor;
    [ComponentRef] private PlayerCurrency currency;
    [ComponentRef] private EntityHandManager hand;
    [ComponentRef] private Team team;
    private HotbarManager hotbar;
    private WorldMessagePopUp worldMessagePopUp;
    private GameGrid grid;

    public event Action<GameObject, Entity> OnEntityPlaced;

    private Collider2D[] collisionResults = new Collider2D[NonAllocSize];

    public Team Team {
      get { return team; }
    }

    [ServerCallback]
    public GameObject TrySpawnEntity(string id, Vector2 position, float buffer = 2) {
      if (!NetworkServer.active) return null;
      var data = GetEntity(id);
      grid.Generate(data);
      if (CanSpawnEntity(data, ref position, buffer)) {
        return spawner.SpawnEntity(data, position);
      }
      RpcUnsuccessfulPlacement(id);
      return null;
    }

    /// <summary>
    /// No hand or cost check runs here. If no placeable node lies within PlacingNodeDistance, the
    /// cost is refunded, the object is destroyed across the network and clients are told the
    /// placement failed.
    /// </summary>
    public void PlaceEntity(GameObject entity) {
      var data = entity.GetComponent<EntityReference>().Entity;
      grid.Generate(data);
      Vector2 position;
      if (!grid.GetClosestPlaceableNode(entity, entity.transform.position, out position, restrictor, GameGrid.PlacingNodeDistance)) {
        LogWarning("Couldn't find placeable node for % at %. Closest was %. Destroying and refunding.", entity.name, entity.transform.position, position);
        currency.Unpurchase(data);
        NetworkServer.Destroy(entity);
        RpcUnsuccessfulPlacement(data.ID);
        return;
      }
      entity.GetComponent<BuildTimer>().Place(position);
      CleanAreaForPlacement(entity);
      OnEntityPlaced.Fire(entity, data);
    }

    [ClientRpc]
    private void RpcUnsuccessfulPlacement(string id) {
      Singletons.TryGet<HotbarManager>().UnsuccessfulPlacement(GetEntity(id).UnityID);
    }

    public bool CanSpawnEntity(string id, ref Vector2 position, float buffer) {
      var entity = GetEntity(id);
      return CanSpawnEntity(entity, ref position, buffer);
    }

    /// <summary>
    /// Checks stop at the first failure, in this order: hand, node, payment. A true result means
    /// currency.Purchase has already succeeded, so the charge happens inside this check and only
    /// after the other two checks pass.
    /// </summary>
    public bool CanSpawnEntity(Entity data, ref Vector2 position, float buffer) {
      var pos = position;
      // The hand check runs only on the server. The entity must match a card that is currently in
      // hand.
      if (NetworkServer.active && !hand.CurrentHand.Any(c => c.Entity == data && c.InHand)) {
        LogWarning("Player tried to spawn an entity that wasn't in their hand! " + data + ". Their hand only contains " + hand.CurrentHand.StringSeparate(h => "\n" + h.Entity + ", inhand: " + h.InHand, ", "));
        return false;
      }
      // Only towers need a grid node. On success, position is overwritten with the node found
      // within buffer, while pos keeps the raw point for the warning.
      if (data.Definition.Type == EntityTypeDefinition.Tower && !grid.GetClosestPlaceableNode(data.Prefab, position, out position, restrictor, buffer)) {
        LogWarning("Couldn't find a valid node at " + pos + " for " + data.Prefab + "!");
        ShowWarning(DropperError.PlaceOnWrench, pos);
        return false;
      }
      if (!currency.Purchase(data)) {
        LogWarning("Couldn't afford tower!");
        ShowWarning(DropperError.NotEnoughMoney, pos);
        return false;
      }
      return true;
    }

    public Entity GetEntity(string id) {
      var entity = spawner.GetEntityForId(id);
      Assert(entity != null, "Couldn't get EntityData for id '%'", id);
      return entity;
    }

    [ClientRpc]
    private void RpcShowWarning(DropperError error, Vector2 position) {
      ShowWarning(error, position);
    }

    /// <summary>
    /// On the server this only forwards the error to clients. On a client it maps the error to its
    /// localized content id and shows it at position, if a popup exists.
    /// </summary>
    private void ShowWarning(DropperError error, Vector2 position) {
      if (NetworkServer.active) {
        RpcShowWarning(error, position);
        return;
      }
      ContentId errorContentId = null;
      switch (error) {
        case DropperError.PlaceOnWrench:
          errorContentId = placeOnWrenchId;
          break;
        case DropperError.NotEnoughMoney:
          errorContentId = notEnoughMoneyId;
          break;
      }
      Assert(errorContentId != null, "errorContentId was null.");
      if (worldMessagePopUp != null) worldMessagePopUp.ShowMessage(errorContentId, position);
    }

    //This function will now clean up any preexisting lanterns it finds clean up
    private void CleanAreaForPlacement(GameObject entity) {
      int amount;
      var firingLantern = entity.GetComponent<EntityTags>().Has(lanternTag);
      foreach (var col in grid.GetCollisions(entity, ref collisionResults, out amount)) {
        var entityTags = col.GetComponent<EntityTags>();
        if (!entityTags) continue;
        var collisionLantern = entityTags.Has(lanternTag);
        if (!collisionLantern) continue; //if this thing isn't lantern we don't care
        // A squared distance under 0.1 means the centers are within about 0.32 units.
        if (firingLantern && entity.transform.position.SqrDistance(col.transform.position) >= .1f) continue; //if we are firing lantern and it isn't directly under us.
        col.GetComponent<Health>().Kill();
      }
    }

    private void Start() {
      worldMessagePopUp = Singletons.TryGet<WorldMessagePopUp>();
      // The grid is fetched with Get because both placement paths need it. The popup uses TryGet
      // and is null-checked in ShowWarning.
      grid = Singletons.Get<GameGrid>();
    }
  }
}

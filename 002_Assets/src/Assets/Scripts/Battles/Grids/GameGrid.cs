/*
 * Builds a list of candidate placement nodes for the entity being placed, and finds the node
 * nearest a point. Generate picks one of three layouts: spots on a ring around each entity the
 * entity manager knows (for the lantern id), a full lattice of integer points (for prefabs tagged
 * placeable in air), or surface points found by circle-casting along each column (for the rest).
 * Candidates are filtered by an overlap-box clearance check and by map bounds. The grid registers
 * itself as a singleton and rebuilds from the last entity given to Generate whenever the terrain
 * manager reports a change.
 */
namespace Assets.Scripts.Battles.Grids
{
  using System;
  using System.Collections.Generic;

  using Assets.Scripts.Battles.CameraComponents;
  using Assets.Scripts.Battles.Entities;
  using Assets.Scripts.Battles.Entities.Data;
  using Assets.Scripts.Battles.Entities.Tags;
  using Assets.Scripts.Battles.Maps;
  using Assets.Scripts.Battles.Players;
  using Assets.Scripts.Battles.Players.Placement;
  using Assets.Scripts.Battles.Stats;
  using Assets.Scripts.Battles.Towers;
  using Assets.Scripts.Utilities;

  using RalneVia;
  using RalneVia.SingletonSystem;
  using RalneVia.Utils;

  using HeliumMetagame.DataModels.Entities;

  using UnityEngine;

  public partial class GameGrid : DJBehaviour, Singleton
  {
    /// <summary>
    /// Fired only at the end of a full Generate for a tower entity; early returns for null,
    /// prefab-less or non-tower entities skip it.
    /// </summary>
    public event Action OnGridRegenerate;

    /// <summary>
    /// Shared buffers sized once so overlap and cast queries do not allocate; any hits past these
    /// counts are not seen.
    /// </summary>
    public const int NonAllocSize = 40;

    private Collider2D[] collisionResults;

    public const int NonAllocSizeWorld = 40;

    private RaycastHit2D[] collisionResultsWorld;

    public const float PlacingNodeDistance = 2;

    public const float DraggingNodeDistance = 4;

    public const int SliceWidth = 1;

    /// <summary>
    /// Within one column, a hit less than this vertical distance from the last accepted hit is
    /// treated as the same surface and skipped.
    /// </summary>
    public const float DistanceBuffer = .25f;

    [SerializeField]
    private LayerMask placementBlockerMask;

    [SerializeField]
    private LayerMask worldMask;

    /// <summary>
    /// Shifts both the lattice rows and the vertical bounds check; it is set from outside, not
    /// serialized.
    /// </summary>
    [NonSerialized]
    public int GridYOffset;

    [NonSerialized]
    public int HalfMapWidth;

    [NonSerialized]
    public int HalfMapHeight;

    [SerializeField]
    private float lanternEdgeBuffer;

    /// <summary>
    /// Compared against a squared distance, so a value of 4 keeps ring spots about 2 units apart.
    /// </summary>
    [SerializeField]
    private float lanternNodeBuffer;

    /// <summary>
    /// Angle step of the ring; 30 gives 12 spots per entity (0, 30, ... 330).
    /// </summary>
    [SerializeField]
    private int degreesBetweenLanternSpots;

    [SerializeField]
    private Stat aoiRadiusStat;

    [SerializeField]
    private EntityId lanternId;

    /// <summary>
    /// Kept even when null, so after Generate(null) a terrain change no longer rebuilds the grid.
    /// </summary>
    private Entity currentEntity;

    public List<GridNode> Nodes;

    /// <summary>
    /// Set by Generate and reused by GetCollisions, so that method uses the volume of the last
    /// generated entity.
    /// </summary>
    private Vector2 volumeToUse;

    private Vector2 offsetToUse;

    private static readonly Vector2 DefaultGroundCheckVolume;

    private static readonly Vector2 DefaultAirCheckVolume;

    private static readonly Vector2 GroundCheckOffset;

    /// <summary>
    /// Air is matched against the placing entity's TagPlaceableInAir, so ground entities never snap
    /// to air nodes and the reverse.
    /// </summary>
    public class GridNode
    {
      public readonly bool Air;

      public readonly Vector2 Position;

      public GridNode(bool air, Vector2 position)
      {
        Air = air;
        Position = position;
      }
    }

    static GameGrid()
    {
      DefaultGroundCheckVolume = new Vector2(0.1f, 1.5f);
      DefaultAirCheckVolume = new Vector2(0.9f, 1.5f);
      // Ground check box is 1.5 tall, so the offset is 0.75 + 0.1 = 0.85, putting the box just
      // clear of the hit surface.
      GroundCheckOffset = new Vector2(0, DefaultGroundCheckVolume.y / 2 + 0.1f);
    }

    public GameGrid()
    {
      collisionResults = new Collider2D[NonAllocSize];
      collisionResultsWorld = new RaycastHit2D[NonAllocSizeWorld];
      Nodes = new List<GridNode>(200);
    }

    public void Generate(Entity entity)
    {
      currentEntity = entity;

      if (entity == null)
      {
        return;
      }

      if (entity.Prefab == null)
      {
        LogError("% has a null prefab, and can't be used!", entity);
        return;
      }

      // Cleared only after the prefab check, so a null or prefab-less entity leaves the previous
      // nodes in place while a non-tower entity leaves the list empty.
      Nodes.Clear();

      if (entity.Definition.Type != EntityTypeDefinition.Tower)
      {
        return;
      }

      int halfWidth = HalfMapWidth;

      GridSettings gridSettings = entity.Prefab.GetComponent<GridSettings>();
      BuildingOffset buildingOffset = entity.Prefab.GetComponent<BuildingOffset>();

      bool placeableInAir = entity.Prefab.GetComponent<TagPlaceableInAir>();

      volumeToUse = placeableInAir ? DefaultAirCheckVolume : DefaultGroundCheckVolume;
      offsetToUse = Vector2.zero;
      if (gridSettings.OverrideVolume)
      {
        volumeToUse = gridSettings.Volume;
      }
      if (gridSettings.OverrideOffset)
      {
        offsetToUse = gridSettings.Offset;
      }

      int halfHeight;

      // Lantern nodes ignore the lattice and the column casts: spots are placed on a ring around
      // each entity that has the aoiRadiusStat.
      if (entity.UnityID == lanternId)
      {
        EntityManager entityManager = Singletons.Get<EntityManager>();
        foreach (EntityComponents activeEntity in entityManager.AllEntities)
        {
          if (activeEntity == null)
          {
            LogWarning("activeEntity was null.");
            continue;
          }

          if (activeEntity.StatLoader == null)
          {
            LogWarning("activeEntity.StatLoader was null for %", activeEntity.name);
            continue;
          }

          StatValue radiusStat = activeEntity.StatLoader.Get(aoiRadiusStat, false);

          if (radiusStat == null)
          {
            LogWarning("radiusStat was null for %", activeEntity.name);
            continue;
          }

          // Ring is pulled inward by the edge buffer; a radius of 10 with a buffer of 1 places
          // spots 9 units out.
          float radiusValue = radiusStat.Value - lanternEdgeBuffer;
          for (int i = 0; i < 360; i += degreesBetweenLanternSpots)
          {
            // Rotates the right vector by i degrees about z, so i = 90 gives (0, 1).
            Vector2 direction = (Vector2)(Quaternion.Euler(0, 0, i) * Vector3.right);
            Vector2 location = (Vector2)activeEntity.transform.position + direction * radiusValue;

            if (!AreaIsClear(location, volumeToUse, gridSettings.InvalidMask))
            {
              continue;
            }

            if (!PositionIsInBounds(location))
            {
              continue;
            }

            // Checks every node added so far, including spots from earlier entities, so
            // overlapping rings do not produce stacked spots.
            bool tooCloseToAnotherLantern = false;
            foreach (GridNode node in Nodes)
            {
              if (node.Position.SqrDistance(location) < lanternNodeBuffer)
              {
                tooCloseToAnotherLantern = true;
              }
            }

            if (tooCloseToAnotherLantern)
            {
              continue;
            }

            // Marked as air nodes, so only entities tagged placeable in air can use them;
            // offsetToUse is not applied here.
            Nodes.Add(new GridNode(true, location));
          }
        }
      }
      else
      {
        // Columns run from -HalfMapWidth to HalfMapWidth inclusive; a half width of 10 gives 21
        // columns.
        for (int x = -halfWidth; x <= halfWidth; ++x)
        {
          if (placeableInAir)
          {
            halfHeight = HalfMapHeight;
            for (int y = -halfHeight + GridYOffset; y <= halfHeight + GridYOffset; ++y)
            {
              Vector2 location = new Vector2(x, y);

              if (!AreaIsClear(location, volumeToUse, gridSettings.InvalidMask))
              {
                continue;
              }

              // Clearance is tested at the integer point, but the stored node has the override
              // offset added.
              Nodes.Add(new GridNode(true, location + offsetToUse));
            }
          }
          else
          {
            // By default the cast starts at y = 100 and moves down 200 units; Direction.Up starts
            // it at -100 moving up, and sign flips the later offsets so they point away from the
            // surface.
            float y = 100;
            Vector2 direction = Vector2.down;
            int sign = 1;

            if (gridSettings.GridDirection == Direction.Up)
            {
              y = -y;
              direction = -direction;
              sign = -sign;
            }

            Vector2 location = new Vector2(x, y);
            int count = Physics2D.CircleCastNonAlloc(location, 0.1f, direction, collisionResultsWorld, 200f, worldMask);

            // Starts at infinity so the first hit in a column is never rejected as a
            // near-duplicate.
            float previousY = float.PositiveInfinity;
            foreach (RaycastHit2D hit in collisionResultsWorld.Slice(count))
            {
              if (Mathf.Abs(previousY - hit.point.y) < DistanceBuffer)
              {
                continue;
              }

              if (!PositionIsInBounds(hit.point))
              {
                continue;
              }

              // The check box is placed 0.85 above the hit (below it for Up), standing on the
              // surface rather than overlapping it.
              Vector2 checkLocationOffset = GroundCheckOffset * sign;
              Vector2 checkLocation = hit.point + checkLocationOffset;
              if (!AreaIsClear(checkLocation, volumeToUse, gridSettings.InvalidMask))
              {
                continue;
              }

              // Node is pushed off the surface by the building's collider radius vector, so the
              // placed object rests on the surface rather than being centred in it.
              Vector2 locationOffset = buildingOffset.ColliderRadiusVector * sign;
              Vector2 realLocation = hit.point + locationOffset + offsetToUse;
              // Updated only for accepted hits, so rejected hits never shift the duplicate window.
              previousY = hit.point.y;

              Nodes.Add(new GridNode(false, realLocation));
            }
          }
        }
      }

      OnGridRegenerate.Fire();
    }

    /// <summary>
    /// Returns false only when an overlapping collider carries TagPlacementBlocker; colliders on
    /// either mask without that tag do not block. A debug box is drawn for every check.
    /// </summary>
    private bool AreaIsClear(Vector2 position, Vector2 volume, LayerMask invalidMask)
    {
      LayerMask combinedMask = invalidMask | placementBlockerMask;
      int count = Physics2D.OverlapBoxNonAlloc(position, volume, 0, collisionResults, combinedMask);

      DrawUtils.DrawBox(position, volume, 10);

      for (int i = 0; i < count; ++i)
      {
        if (collisionResults[i].GetComponent<TagPlacementBlocker>())
        {
          return false;
        }
      }

      return true;
    }

    /// <summary>
    /// Inclusive rectangle; the vertical range is shifted by GridYOffset, the same way as the
    /// lattice rows.
    /// </summary>
    private bool PositionIsInBounds(Vector2 position)
    {
      return
        position.x >= -HalfMapWidth &&
        position.x <= HalfMapWidth &&
        position.y >= -HalfMapHeight + GridYOffset &&
        position.y <= HalfMapHeight + GridYOffset;
    }

    /// <summary>
    /// The search starts at buffer squared, so only nodes strictly closer than buffer count; with
    /// buffer 3, a node 2 away (4 &lt; 9) qualifies. If none qualifies, closest stays zero and the
    /// method returns false.
    /// </summary>
    public bool GetClosestPlaceableNode(
      GameObject entity,
      Vector2 sourcePosition,
      out Vector2 closest,
      PlacementLocationRestrictor restrictor,
      float buffer)
    {
      bool placeableInAir = entity.GetComponent<TagPlaceableInAir>() != null;
      PlacableLocationSelector selector = entity.GetComponent<PlacableLocationSelector>();

      closest = Vector2.zero;

      float closestSqr = buffer.Sqr();

      foreach (GridNode node in Nodes)
      {
        if (placeableInAir != node.Air)
        {
          continue;
        }

        float nodeDistanceSqr = node.Position.SqrDistance(sourcePosition);

        if (nodeDistanceSqr < closestSqr && CanPlace(node, placeableInAir, selector, restrictor))
        {
          closest = node.Position;
          closestSqr = nodeDistanceSqr;
        }
      }

      return closestSqr < buffer.Sqr();
    }

    /// <summary>
    /// The restrictor is consulted only when the entity has a selector; without one, any node with
    /// a matching Air flag is accepted.
    /// </summary>
    public bool CanPlace(
      GridNode node,
      bool placeableInAir,
      PlacableLocationSelector selector,
      PlacementLocationRestrictor restrictor)
    {
      return
        placeableInAir == node.Air &&
        (selector == null || restrictor.CanPlace(selector, node.Position));
    }

    /// <summary>
    /// Tests at the entity's current position with the last generated volume, and uses only the
    /// entity's InvalidMask, not placementBlockerMask as AreaIsClear does. The count is limited by
    /// the caller's array length.
    /// </summary>
    public Slice<Collider2D> GetCollisions(GameObject entity, ref Collider2D[] collisionArray, out int collisionCount)
    {
      collisionCount = Physics2D.OverlapBoxNonAlloc(entity.transform.position, volumeToUse, 0, collisionArray, (int)entity.GetComponent<GridSettings>().InvalidMask);

      return collisionArray.Slice(0, collisionCount);
    }

    /// <summary>
    /// Position and size are ignored; any terrain change rebuilds the whole grid.
    /// </summary>
    private void OnTerrainChange(Vector2 position, float size)
    {
      if (currentEntity != null)
      {
        Generate(currentEntity);
      }
    }

    private void OnEnable()
    {
      // Paired with the removal in OnDisable so the handler is not attached twice.
      Singletons.Depend<TerrainManager>(t => t.OnTerrainChanged += OnTerrainChange);
    }

    private void OnDisable()
    {
      TerrainManager terrainManager = Singletons.TryGet<TerrainManager>();
      if (terrainManager)
      {
        terrainManager.OnTerrainChanged -= OnTerrainChange;
      }
    }

    protected override void Awake()
    {
      base.Awake();

      Singletons.Register(this);
    }

    private void OnDestroy()
    {
      // While the app is closing the singleton entry is left alone.
      if (!App.Closing)
      {
        Singletons.Remove<GameGrid>();
      }
    }
  }
}

/*
 * Per-prefab settings read by GameGrid.Generate: the cast direction, the layers that invalidate a
 * spot, and optional overrides for the check volume and node offset.
 */
namespace Assets.Scripts.Battles.Grids
{
  using RalneVia;
  using RalneVia.Utils;

  using UnityEngine;

  public class GridSettings : DJBehaviour
  {
    public Direction GridDirection;

    public LayerMask InvalidMask;

    public bool OverrideVolume;

    public Vector2 Volume;

    public bool OverrideOffset;

    public Vector2 Offset;

    public bool OverrideGridNodeDistance;

    public int GridNodeDistance;
  }
}

namespace RalneVia.Utils
{
  /// <summary>
  /// A direction on screen (GridSettings.GridDirection: Down casts onto the ground from above, Up onto ceilings from below)
  /// </summary>
  public enum Direction
  {
    Down,
    Up,
    Left,
    Right
  }
}

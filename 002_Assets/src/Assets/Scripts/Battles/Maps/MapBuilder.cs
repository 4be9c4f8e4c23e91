/*
 * Keeps the two team objects on MapData at the same local position across a rebuild. StartRebuild
 * records their positions and EndRebuild restores them, then fires OnEndRebuild and clears it, so
 * listeners are one-shot and must subscribe again for each rebuild. If StartRebuild recorded
 * nothing, EndRebuild restores Vector3.zero.
 */
namespace Assets.Scripts.Battles.Maps
{
  using System;

  using Assets.Scripts.Battles.CameraComponents;

  using RalneVia;
  using RalneVia.Utils;

  using UnityEngine;

  public partial class MapBuilder : DJBehaviour
  {
    public event Action OnEndRebuild;

    public string ResourcesSpritePath;

    public bool Mirrored;

    [Range(0, 1)]
    public float Detail = .9f;

    public int CellSize = 64;

    private Vector3 team1LocalPosition;

    private Vector3 team2LocalPosition;

    public void StartRebuild()
    {
      MapData data = GetComponent<MapData>();
      if (data == null)
      {
        return;
      }

      if (data.Team1 != null)
      {
        team1LocalPosition = data.Team1.transform.localPosition;
      }

      if (data.Team2 != null)
      {
        team2LocalPosition = data.Team2.transform.localPosition;
      }
    }

    public void EndRebuild()
    {
      MapData data = GetComponent<MapData>();

      if (data.Team1 != null)
      {
        data.Team1.transform.localPosition = team1LocalPosition;
      }

      if (data.Team2 != null)
      {
        data.Team2.transform.localPosition = team2LocalPosition;
      }

      OnEndRebuild.Fire();

      OnEndRebuild = null;
    }
  }
}

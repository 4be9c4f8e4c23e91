/*
 * Serializable enemy-detection settings: ids to ignore, a hint modifier and map regions. Ignores
 * scans the Ignore array and returns true at the first equal id.
 */
namespace Assets.Scripts.Battles.Maps
{
  using System;

  using Assets.Scripts.Battles.Entities;
  using Assets.Scripts.Battles.Entities.Data;
  using Assets.Scripts.Battles.Players;
  using Assets.Scripts.Battles.Towers;

  using RalneVia;

  using HeliumMetagame.DataModels.Entities;

  using UnityEngine;

  [Serializable]
  public class EnemyDetection
  {
    public EntityId[] Ignore;

    public HintModifier ModiferIfEnemies;

    public MapRegion[] Regions;

    public bool Ignores(EntityId id)
    {
      foreach (EntityId ignoreId in Ignore)
      {
        if (ignoreId == id)
        {
          return true;
        }
      }

      return false;
    }
  }
}

/*
 * Holds an entity's stats as a map from each Stat to an array of values. Lookups by level or by
 * index go through StatsWrapper, and a stat that is not present throws KeyNotFoundException with
 * the stat's name.
 */
using System.Collections.Generic;
using Assets.Scripts.Battles.Stats;
using RalneVia.Utils;
using JetBrains.Annotations;
using HeliumMetagame.DataModels;

namespace Assets.Scripts.Battles.Entities.Data
{
/// <summary>
/// Used in TitleData to populate stats
/// </summary>
[UsedImplicitly(ImplicitUseTargetFlags.WithMembers)]
public class EntityStats : Dictionary<Stat, float[]>
{
  public float ByLevel(Stat stat, int level)
  {
    return Get(stat).ByLevel(level);
  }
  public float ByIndex(Stat stat, int index)
  {
    return Get(stat).ByIndex(index);
  }
  public StatsWrapper Get(Stat stat)
  {
    if (TryGetValue(stat, out float[] values))
    {
      return new StatsWrapper(stat, values);
    }
    throw new KeyNotFoundException(stat.ToString());
  }
}
}

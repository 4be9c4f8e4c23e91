/*
 * Shows the XP reward stat for the selected entity at its level plus the relativeLevel offset.
 * When the stat has no value for that level, the reward group is hidden instead.
 */
using Assets.External.Localization.Scripts.Localization.Components;
using Assets.External.Localization.Scripts.Localization.Data;
using Assets.Scripts.Battles.Entities.Data;
using Assets.Scripts.Battles.Stats;
using Assets.Scripts.Reactive;
using TMPro;
using UnityEngine;

namespace Assets.Scripts.UI.Metagame.EntitySelectionMenu.EntitySelectionEntries.WindowComponents
{
  public class XPRewardDisplay : EntitySelectionDependant
  {
    [SerializeField] private Stat xpRewardStat;
    [SerializeField] private LocalizedTextSetter xpRewardText;
    [SerializeField] private PlaceholderId xpRewardId;
    [SerializeField] private RelativeLevel relativeLevel;
    [SerializeField] private GameObject xpParent;
    
    protected override void Setup(EntitySelectionEntry entry)
    {
      base.Setup(entry);

      var level = entry.Data.PlayerData.CustomData.Level.Value;
      EntityStats stats = entry.Data.GlobalStats;
      if (stats.TryGetValue(xpRewardStat, out var values))
      {
        // Bounds check on the stat's per-level array: at level 4 with an offset of 1, an array of
        // five values fails because index 5 is past its end.
        if (values.Length > level + (int) relativeLevel)
        {
          xpParent.SetActive(true);
          xpRewardText.AddReplacementAndUpdate(xpRewardId,
              () => Mathf.RoundToInt(stats.ByLevel(xpRewardStat, level + (int) relativeLevel)));
        }
        else
        {
          xpParent.SetActive(false);

        }
      }
      else
      {
        // A missing stat only logs an error, and xpParent keeps whatever active state it already
        // had.
        LogError("% doesn't have a xp reward stat! D:", entry.Data.ID);
      }
    }
  }
}

/*
 * Fills the hours, minutes and seconds placeholders of the upgrade time text from the upgrade-time
 * stat at the next level, read as seconds, then refreshes the text.
 */
using System;
using Assets.External.Localization.Scripts.Localization.Components;
using Assets.External.Localization.Scripts.Localization.Data;
using Assets.Scripts.Battles.Stats;
using Assets.Scripts.Reactive;
using Assets.Scripts.Utilities.Extensions;
using RalneVia;
using UnityEngine;

namespace Assets.Scripts.UI.Metagame.EntitySelectionMenu.EntitySelectionEntries.WindowComponents
{
  public class WaitTimerDisplay : EntitySelectionDependant
  {
    [SerializeField] private PlaceholderId hoursId;
    [SerializeField] private PlaceholderId minutesId;
    [SerializeField] private PlaceholderId secondsId;
    [SerializeField] private Stat upgradeTimeStat;
    [SerializeField] private LocalizedTextSetter upgradeTimeText;

    protected override void Setup(EntitySelectionEntry entry)
    {
      base.Setup(entry);

      var level = entry.Data.PlayerData.CustomData.Level.Value;
      // Example: 5400 seconds gives 1, 30 and 0; TimeSpan.Hours holds only the 0–23 part, so whole
      // days are not added in.
      var time = TimeSpan.FromSeconds(entry.Data.GlobalStats
          .ByLevel(upgradeTimeStat, level + 1));

      // Each lambda captures the TimeSpan computed here, so later refreshes show this Setup's
      // values.
      upgradeTimeText.LocalPlaceholderMap[hoursId] = () => time.Hours;
      upgradeTimeText.LocalPlaceholderMap[minutesId] = () => time.Minutes;
      upgradeTimeText.LocalPlaceholderMap[secondsId] = () => time.Seconds;
      
      upgradeTimeText.OnUpdateLocalization();
    }
  }
}

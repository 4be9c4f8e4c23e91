/*
 * Builds one stat bar per stat that the selected entity lists for display. Each bar shows the
 * stat's value at the current level and at the next level, or the entity's range or artifact type
 * for those two special stats. GetStatBar pools the bars in statBars and reuses them across Setup
 * calls, and Setup deactivates any bars left over from a longer earlier list.
 * StartAnimatingStatBars then plays each active bar's animator in turn, and ResetTweens rewinds
 * them.
 */
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Battles.Entities;
using Assets.Scripts.Battles.Entities.Data;
using Assets.Scripts.Battles.Stats;
using UnityEngine;
using Assets.Scripts.UI.UpgradeInfoModal;

namespace Assets.Scripts.UI.Metagame.EntitySelectionMenu.EntitySelectionEntries.WindowComponents
{
  public class StatBarsDisplay : EntitySelectionDependant
  {
    [Space]
    [Header("UI References")]
    [SerializeField] private Transform statBarGroup;
    [SerializeField] private StatBar statBarPrefab;
    [SerializeField] private Sprite[] rotatingBackgrounds;

    [Space]
    [Header("Stats")]
    [SerializeField] private Stat rangeStat;
    [SerializeField] private Stat artifactType;
    /// <summary>
    /// When true, the range and artifact rows are skipped, as is any stat whose next-level value
    /// equals its current one; for example, ByLevel(3) = 10 and ByLevel(4) = 10 drops that row.
    /// </summary>
    [SerializeField] private bool improvedOnly;

    [Header("Misc")]
    [Space]
    [SerializeField] private float timeBetweenStat = 0.25f;

    /// <summary>
    /// Pool of instantiated bars indexed by display row; GetStatBar creates it lazily, and it never
    /// shrinks.
    /// </summary>
    private List<StatBar> statBars;

    protected override void Setup(EntitySelectionEntry entry)
    {
      base.Setup(entry);

      var level = entry.Data.PlayerData.CustomData.Level.Value;
      // Counts shown rows only, so a skipped stat neither takes a bar nor advances the background
      // rotation.
      var index = 0;

      foreach (DisplayStatEntry displayStatEntry in entry.Data.UnityID.StatsToDisplay)
      {
        float currentValue, nextValue;
        if (displayStatEntry.Stat == rangeStat || displayStatEntry.Stat == artifactType)
        {
          if (improvedOnly)
            continue;
        }
        else
        {
          var currentStat = entry.Data.GlobalStats.Get(displayStatEntry.Stat);
          currentValue = currentStat.ByLevel(level);
          nextValue = currentStat.ByLevel(level + 1);
          if (nextValue == currentValue && improvedOnly)
          {
            continue;
          }
        }

        var statBar = GetStatBar(index);
        if (rotatingBackgrounds.Length > 0)
        {
          // Backgrounds cycle by row: with three sprites, row 4 gets sprite 4 % 3 = 1.
          statBar.SetBackground(rotatingBackgrounds[index % rotatingBackgrounds.Length]);
        }

        else
        {
          statBar.SetBackground(null);
        }

        index++;

        if (displayStatEntry.Stat == rangeStat)
        {
          statBar.SetStat(displayStatEntry, entry.Data.UnityID.Range);
          continue;
        }
        if (displayStatEntry.Stat == artifactType)
        {
          statBar.SetStat(displayStatEntry, entry.Data.UnityID.ArtifactType);
          continue;
        }

        {
          var currentStat = entry.Data.GlobalStats.Get(displayStatEntry.Stat);
          currentValue = currentStat.ByLevel(level);
          nextValue = currentStat.ByLevel(level + 1);
          statBar.SetStat(displayStatEntry, currentValue, nextValue);
        }
      }
      // Hides pooled bars past the last row used; six bars from a previous entity and four rows
      // now hides bars 4 and 5.
      if (statBars != null)
      {
        if (index < statBars.Count)
        {
          for (int i = index; i < statBars.Count; i++)
            statBars[i].gameObject.SetActive(false);
        }
      }
    }

    private StatBar GetStatBar(int index)
    {
      if (statBars == null)
      {
        statBars = new List<StatBar>();
      }

      // Setup asks for rows in order 0, 1, 2 and so on, so index is at most Count here and one Add
      // is enough.
      if (index >= statBars.Count)
      {
        statBars.Add(Instantiate(statBarPrefab, statBarGroup));
      }

      statBars[index].gameObject.SetActive(true);

      // Rewinds a reused bar's animation before its new values are shown.
      var animator = statBars[index].gameObject.GetComponent<UpgradeInfoStatusAnimator>();
      if (animator != null)
      {
        animator.Reset();
      }

      return statBars[index];
    }

    public IEnumerator StartAnimatingStatBars()
    {
      foreach (var statBar in statBars)
      {
        var barGO = statBar.gameObject;

        // Hidden leftover bars are skipped and add no delay; each animated bar waits
        // timeBetweenStat before the next one starts.
        if (barGO.activeInHierarchy)
        {
          var anim = barGO.GetComponent<UpgradeInfoStatusAnimator>();
          anim.Animate();
          yield return new WaitForSeconds(timeBetweenStat);
        }
      }
    }

    public void ResetTweens()
    {
      if (statBars != null)
      {
        foreach (var statBar in statBars)
        {
          var go = statBar.gameObject;
          if (go.activeInHierarchy)
          {
            var anim = go.GetComponent<UpgradeInfoStatusAnimator>();
            anim.Reset();
          }
        }
      }
    }
  }
}

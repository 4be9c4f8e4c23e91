/*
 * Sets the window title text to the selected entity's localized display-name content on each
 * Setup.
 */
using Assets.External.Localization.Scripts.Localization.Components;
using UnityEngine;

namespace Assets.Scripts.UI.Metagame.EntitySelectionMenu.EntitySelectionEntries.WindowComponents
{
  public class WindowTitleDisplay : EntitySelectionDependant
  {
    [SerializeField] private LocalizedTextSetter turretTitle;

    protected override void Setup(EntitySelectionEntry entry)
    {
      base.Setup(entry);
      turretTitle.ContentId = entry.Data.Localization.DisplayNameContent;
    }
  }
}

/*
 * Points the description text at the selected entity's localized description content on each
 * Setup.
 */
using Assets.External.Localization.Scripts.Localization.Components;

namespace Assets.Scripts.UI.Metagame.EntitySelectionMenu.EntitySelectionEntries.WindowComponents
{
  public class TurretDescriptionDisplay : EntitySelectionDependant
  {
    [UnityEngine.SerializeField] private LocalizedTextSetter descriptionText;

    protected override void Setup(EntitySelectionEntry entry)
    {
      base.Setup(entry);
      descriptionText.ContentId = entry.Data.Localization.DescriptionContent;
    }
  }
}

/*
 * Puts the selected entity's localized display name into the cardType placeholder of the title
 * text. The name is looked up once per Setup through the LocalizationManager singleton. The
 * replacement lambda returns that stored string, so later text updates reuse it rather than
 * looking it up again.
 */
using Assets.External.Localization.Scripts.Localization.Components;
using Assets.External.Localization.Scripts.Localization.Core;
using Assets.External.Localization.Scripts.Localization.Data;
using Assets.Scripts.UI.UpgradeInfoModal;
using RalneVia;

namespace Assets.Scripts.UI.Metagame.EntitySelectionMenu.EntitySelectionEntries.WindowComponents
{
  public class UpgradedTitleDisplay : EntitySelectionDependant
  {
    [UnityEngine.SerializeField] private LocalizedTextSetter turretTitle;
    [UnityEngine.SerializeField] [UnityEngine.Space]
    [UnityEngine.Header("PlaceHolder Ids")]
    private PlaceholderId cardType;
    [ComponentRef] private UpgradeInfoTitleTextAnimator textAnimator;
    [SingletonRef] private LocalizationManager localizationManager;
    
    protected override void Setup(EntitySelectionEntry entry)
    {
      base.Setup(entry);

      var localizedName = localizationManager.GetLocalizedTextString(
        entry.Data.Localization.DisplayNameContent, null, string.Empty);
      turretTitle.AddReplacementAndUpdate(cardType, ()=>localizedName);
    }
  }
}

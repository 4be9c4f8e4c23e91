/*
 * Shows the selected entity's icon sprite in turretImage each time Setup runs for an entry.
 */
using UnityEngine.UI;

namespace Assets.Scripts.UI.Metagame.EntitySelectionMenu.EntitySelectionEntries.WindowComponents
{
  public class TurretIconDisplay : EntitySelectionDependant
  {
    [UnityEngine.SerializeField] private Image turretImage;

    protected override void Setup(EntitySelectionEntry entry)
    {
      base.Setup(entry);

      turretImage.sprite = entry.Data.UnityID.Icon;
    }
  }
}

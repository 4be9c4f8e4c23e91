/*
 * Runs only the base Setup for the selected entry and adds nothing of its own.
 */
namespace Assets.Scripts.UI.Metagame.EntitySelectionMenu.EntitySelectionEntries.WindowComponents
{
  public class TurretEnergyDisplay : EntitySelectionDependant
  {
    protected override void Setup(EntitySelectionEntry entry)
    {
      base.Setup(entry);
    }
  }
}

/*
 * Performs an entity upgrade. It builds an UpgradeAction for the entry shown by the sibling
 * UpgradeCostDisplay, runs it through the metagame system and records it with BIManager.
 * UpgradeNextFrame delays this with a 0.01 second timer.
 */
using Assets.Scripts.Metagame;
using Assets.Scripts.Utilities;
using RalneVia;
using HeliumMetagame.Actions;

namespace Assets.Scripts.UI.Metagame.EntitySelectionMenu.EntitySelectionEntries
{
	public class UpgradeEntityAction : DJBehaviour
	{
		[SingletonRef] private MetagameSystem meta;
		[ComponentRef] private UpgradeCostDisplay costDisplay;

		public void UpgradeNextFrame() {
			Singletons.Get<TimerUtility>().SetTimer(.01f, Upgrade);
		}

		public void Upgrade()
		{
			UpgradeAction upgrade = new UpgradeAction(costDisplay.EntityEntry.Data.ID);
			meta.ExecuteAction(upgrade);
			Singletons.Get<BIManager>().RecordCardUpgrade(costDisplay.EntityEntry.Data);
		}
	}
}

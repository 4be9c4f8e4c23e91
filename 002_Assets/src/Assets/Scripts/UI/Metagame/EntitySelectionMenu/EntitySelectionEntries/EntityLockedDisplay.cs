/*
 * Shows a lock overlay on a selection card when the card holds an entity the player has no item
 * for, and hides the energy icon in that case. Empty cards and owned entities show no lock.
 */
using Assets.Scripts.Battles.Entities.Data;
using HeliumMetagame.DataModels;
using RalneVia;
using UnityEngine;

namespace Assets.Scripts.UI.Metagame.EntitySelectionMenu.EntitySelectionEntries
{
	public partial class EntityLockedDisplay : DJBehaviour
	{
		[ComponentRef] private EntitySelectionEntry entry;
		[SerializeField] private GameObject lockedDisplay;
		[SerializeField] private GameObject energyIcon;

		private Entity previous;

		protected override void Awake()
		{
			base.Awake();

			this.entry.OnPlayerDataSet.Event += this.PlayerDataSet;
		}

		private void PlayerDataSet(EntityItem entityItem)
		{
			bool locked = this.entry.Data != null && entityItem == null;
			this.lockedDisplay.SetActive(locked);
			if (this.energyIcon != null)
			{
				this.energyIcon.SetActive(!locked);
			}
		}
	}
}

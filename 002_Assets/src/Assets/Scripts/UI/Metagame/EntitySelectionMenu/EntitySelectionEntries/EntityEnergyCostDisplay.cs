/*
 * Shows the energy cost on a selection card whenever the card's player data is set. If a cost text
 * is assigned, Awake subscribes to the entry's OnPlayerDataSet. The handler hides the cost when
 * the entry has no entity. Otherwise it shows the cost only when the cost stat has a positive
 * first value.
 */
using Assets.External.Localization.Scripts.Localization.Components;
using Assets.External.Localization.Scripts.Localization.Data;
using Assets.Scripts.Battles.Stats;
using HeliumMetagame.DataModels;
using RalneVia;
using UnityEngine;

namespace Assets.Scripts.UI.Metagame.EntitySelectionMenu.EntitySelectionEntries
{
	public partial class EntityEnergyCostDisplay : DJBehaviour
	{
		//Set in editor
		[SerializeField] private LocalizedTextSetter cost;
		[SerializeField] private Stat costStat;
		[SerializeField] private GameObject costContainer;
		[ComponentRef] private EntitySelectionEntry entry;

		protected override void Awake()
		{
			base.Awake();

			if (this.cost == null)
			{
				return;
			}

			this.entry.OnPlayerDataSet.Event += this.PlayerDataSet;
		}

		private void PlayerDataSet(EntityItem entity)
		{
			if (this.entry.Data == null)
			{
				this.cost.transform.parent.gameObject.SetActive(false);
				return;
			}

			StatsWrapper wrapper = this.entry.Data.GlobalStats.Get(this.costStat);
			if (wrapper.Length > 0 && wrapper.ByIndex(0) > 0)
			{
				// Unowned entities use level 1, and the float cost is truncated by the cast, so
				// 4.9 shows as 4.
				int level = entity == null ? 1 : entity.CustomData.Level.value;
				int energyCost = (int)this.entry.Data.GlobalStats.ByLevel(this.costStat, level);
				this.costContainer.SetActive(true);
				this.cost.LocalPlaceholderMap[PlaceholderId.Dynamic] = () => energyCost;
				this.cost.OnUpdateLocalization();
			}
			else
			{
				this.costContainer.SetActive(false);
			}
		}
	}
}

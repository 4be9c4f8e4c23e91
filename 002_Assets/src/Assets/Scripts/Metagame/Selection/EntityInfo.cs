/*
 * Fills the entity info panel for a selected entry: title, description and icon come from the
 * entity's data, with one StatDisplay row per stat the entity lists. The upgrade cost goes into
 * the upgrade button's placeholder. Stat rows are rebuilt on every Show. Row values come from
 * ClientPlayerLoader's title data, and the cost comes from MetagameSystem's player title data.
 * Both are per-entity stat tables keyed by the entity ID.
 */
using System.Collections.Generic;
using Assets.External.Localization.Scripts.Localization.Components;
using Assets.External.Localization.Scripts.Localization.Data;
using Assets.Scripts.Battles.Entities;
using Assets.Scripts.Battles.Entities.Data;
using Assets.Scripts.Battles.Players;
using Assets.Scripts.UI.Metagame.EntitySelectionMenu;
using Assets.Scripts.UI.Metagame.EntitySelectionMenu.EntitySelectionEntries;
using Assets.Scripts.Utilities.Extensions;
using RalneVia;
using RalneVia.SingletonSystem;
using HeliumMetagame.DataModels;
using UnityEngine;
using UnityEngine.UI;
using Stat = Assets.Scripts.Battles.Stats.Stat;
/*
Displays data about an entity in the small tab window in entity selection.
*/
namespace Assets.Scripts.Metagame.Selection
{
	public partial class EntityInfo : DJBehaviour
	{
		/// <summary>
		/// Placeholder in the upgrade button text that receives the cost.
		/// </summary>
		[SerializeField] private PlaceholderId dynamicValue = PlaceholderId.Dynamic;
		[SerializeField] private EntitySelection selection = null;

		[SerializeField] private LocalizedTextSetter title = null;
		[SerializeField] private LocalizedTextSetter description = null;
		[SerializeField] private LocalizedTextSetter upgradeButton = null;
		[SerializeField] private Image icon = null;
		[SerializeField] private Transform statsParent = null;
		[SerializeField] private GameObject statsPrefab = null;
		[SerializeField] private GameObject root = null;
		/// <summary>
		/// Only this stat's asset name is used, as the key into the entity's stat table.
		/// </summary>
		[SerializeField] private Stat upgradeCost = null;

		[SingletonRef]
		private MetagameSystem metagame;

		public void Show(EntitySelectionEntry entry)
		{
			Entity entity = entry.Data;

			// Shows the panel root before filling it.
			SetActive(true);
			title.ContentId = entity.Localization.DisplayNameContent;
			description.ContentId = entity.Localization.DescriptionContent;
			icon.sprite = entity.UnityID.Icon;

			foreach (Transform child in statsParent)
			{
				// Destroy takes effect at the end of the frame, so old rows still exist this frame
				// beside the new ones.
				Destroy(child.gameObject);
			}

			Dictionary<string, StringEntityStats> allEntityStats = ClientPlayerLoader.Player.TitleData.EntityStats;
			// Dictionary indexer: an entity ID missing from title data throws
			// KeyNotFoundException.
			StringEntityStats stats = allEntityStats[entity.ID];
			
			foreach (var stat in entry.Data.UnityID.StatsToDisplay)
			{
				var i = Instantiate(statsPrefab, statsParent, false).GetComponent<StatDisplay>();
				i.Show(stats, stat);
			}

			EntityItemData customData = entry.Data.PlayerData.CustomData;
			
			// The level indexes the cost array from 0, so level 2 reads the third entry. The cost
			// is captured once, and the button shows that value until Show runs again.
			float cost = metagame.Player.TitleData.EntityStats[entity.ID][upgradeCost.name][customData.Level.Value];
			upgradeButton.AddReplacementAndUpdate(dynamicValue, () => cost);
		}

		public void SetActive(bool active)
		{
			// Toggles the root object, not this component's own GameObject.
			root.SetActive(active);
		}
	}
}

/*
 * Shows the player's level for a selection card's entity and keeps it current. On each player-data
 * change it detaches the label from the previous item's level event and clears the label when
 * there is no item. Otherwise it binds the label to the new item's level, so level changes refresh
 * the text.
 */
using Assets.External.Localization.Scripts.Localization.Components;
using Assets.External.Localization.Scripts.Localization.Data;
using HeliumMetagame.DataModels;
using RalneVia;
using UnityEngine;

namespace Assets.Scripts.UI.Metagame.EntitySelectionMenu.EntitySelectionEntries
{
	public class EntityLevelDisplay : DJBehaviour
	{
		//Set in editor
		[SerializeField] private LocalizedTextSetter label;
		[SerializeField] private ContentId labelId;
		[ComponentRef] private EntitySelectionEntry entry;

		private DInt level;

		protected override void Awake()
		{
			base.Awake();

			this.entry.OnPlayerDataSet.Event += PlayerDataSet;
		}

		private void PlayerDataSet(EntityItem Data)
		{
			if (this.level != null && this.label != null)
			{
				// Detaching first stops level changes on a previously shown item from refreshing
				// this label.
				this.level.OnChanged.UnityEvt -= this.label.OnUpdateLocalization;
			}
			if (Data == null)
			{
				if (this.label != null)
				{
					this.label.ContentId = ContentId.Empty;
				}
				return;
			}
			this.level = Data.CustomData.Level;
			if (this.label == null)
			{
				return;
			}
			this.label.ContentId = this.labelId;
			this.level.OnChanged.UnityEvt += this.label.OnUpdateLocalization;
			this.label.LocalPlaceholderMap[PlaceholderId.Dynamic] = () => this.level.Value;
			this.label.OnUpdateLocalization();
		}
	}
}

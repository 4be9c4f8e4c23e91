/*
 * Fills the ghost's name and level labels for the entity being placed. Both labels are cleared
 * when there is no entity or when the entity's `UnityID` is on the turret blacklist.
 */
using System;
using System.Linq;
using Assets.External.Localization.Scripts.Localization.Components;
using Assets.External.Localization.Scripts.Localization.Core;
using Assets.External.Localization.Scripts.Localization.Data;
using Assets.Scripts.Battles.Entities;
using Assets.Scripts.Battles.Entities.Data;
using RalneVia;
using UnityEngine;

namespace Assets.Scripts.Battles.Players.Placement.EntityGhostVisuals
{
	public class EntityGhostText : DJBehaviour
	{
		public void SetUp(Entity entity)
		{
			bool showText = true;
			if (entity == null)
			{
				showText = false;
			}
			else if (Enumerable.Contains<EntityId>(turretBlackList, entity.UnityID))
			{
				showText = false;
			}
			if (!showText)
			{
				// The empty content id clears both setters, so no text from the previous selection
				// is left behind.
				nameText.ContentId = ContentId.Empty;
				levelText.ContentId = ContentId.Empty;
				return;
			}
			nameText.ContentId = entity.Localization.DisplayNameContent;
			levelText.ContentId = levelContentId;
			// The level placeholder is filled by a delegate, so the text reads the entity's
			// current level value rather than a copied number.
			levelText.AddReplacementAndUpdate(levelId, () => entity.PlayerData.CustomData.Level.Value);
		}

		[SerializeField]
		private LocalizedTextSetter nameText;

		[SerializeField]
		private LocalizedTextSetter levelText;

		[SerializeField]
		private PlaceholderId levelId;

		[SerializeField]
		private ContentId levelContentId;

		[SerializeField]
		private EntityId[] turretBlackList;

		[SingletonRef]
		private LocalizationManager localizationManager;
	}
}

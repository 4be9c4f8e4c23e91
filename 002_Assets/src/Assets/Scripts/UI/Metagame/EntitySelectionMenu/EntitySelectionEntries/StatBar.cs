/*
 * Fills one row of a stat list with an icon, a localized stat name, the current value and, when
 * the value grows, the upgrade delta. The first SetStat overload formats the numbers itself. The
 * second shows a fixed localized value and no delta. SetBackground swaps the row's background
 * sprite.
 */
using System;
using Assets.External.Localization.Scripts.Localization.Components;
using Assets.External.Localization.Scripts.Localization.Core;
using Assets.External.Localization.Scripts.Localization.Data;
using Assets.Scripts.Battles.Entities;
using Assets.Scripts.Battles.Stats;
using Assets.Scripts.Metagame;
using RalneVia;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Metagame.EntitySelectionMenu.EntitySelectionEntries
{
	public class StatBar : DJBehaviour
	{
		[SerializeField] private ContentId upgradeValueId;
		[SerializeField] private Image icon;
		[SerializeField] private Image background;
		[SerializeField] private LocalizedTextSetter statNameText;
		[SerializeField] private LocalizedTextSetter statValueText;
		[SerializeField] private LocalizedTextSetter statUpgradeValueText;
		[SingletonRef] LocalizationManager localizationManager;

		public bool SetStat(DisplayStatEntry displayStat, float currentValue, float nextValue)
		{
			icon.sprite = displayStat.Stat.Icon;
			statNameText.ContentId = displayStat.NameForStat;
			statValueText.ContentId = ContentId.Dynamic;
			statValueText.AddReplacementAndUpdate(PlaceholderId.Dynamic, () => currentValue);
			
			// Only a strictly larger next value shows a delta; an equal or lower value clears the
			// upgrade text.
			if (nextValue > currentValue)
			{
				statUpgradeValueText.ContentId = upgradeValueId;
				if (nextValue - currentValue < 1)
				{
					double val = nextValue - currentValue;
					// Deltas below one are rounded up to two decimals, so 0.123 shows as 0.13 and
					// 0.001 shows as 0.01 instead of 0.
					val = Math.Ceiling(val * 100.0) / 100.0;
					statUpgradeValueText.AddReplacementAndUpdate(PlaceholderId.Dynamic, () => val);
				} else
				{
					// Deltas of one or more are floored to a whole number and formatted with N0,
					// so a delta of 2.9 shows as 2.
					int val = Mathf.FloorToInt(nextValue - currentValue);
					statUpgradeValueText.AddReplacementAndUpdate(PlaceholderId.Dynamic, () => localizationManager.GetLocalizedStringFromNumber(val,"N0"));
				}
				
			}
			else
			{
				statUpgradeValueText.ContentId = ContentId.Empty;
			}
			return true;
		}

		public void SetStat(DisplayStatEntry displayStat, ContentId valueId)
		{
			icon.sprite = displayStat.Stat.Icon;
			statNameText.ContentId = displayStat.NameForStat;
			statValueText.ContentId = valueId;
			statUpgradeValueText.ContentId = ContentId.Empty;
		}

		public void SetBackground(Sprite image)
		{
			// A null sprite only disables the background image; the non-null branch assigns the
			// sprite without touching enabled.
			if (image == null)
			{
				background.enabled = false;
			}else
			{
				background.sprite = image;
			}
		}
	}
}

/*
 * Binds one stat row: the label gets the stat's name content, and the value placeholder gets a
 * function returning the stat's first array entry.
 */
using Assets.External.Localization.Scripts.Localization.Components;
using Assets.External.Localization.Scripts.Localization.Data;
using Assets.Scripts.Battles.Entities;
using Assets.Scripts.Utilities.Extensions;
using RalneVia;
using HeliumMetagame.DataModels;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Metagame.Selection
{
	/// <summary>
	/// Displays the stat's value on a loaded entity.
	/// </summary>
	public class StatDisplay : DJBehaviour
	{
		[SerializeField] private PlaceholderId dynamicValuePlaceholder = PlaceholderId.Dynamic;
		[SerializeField] private LocalizedTextSetter label = null;
		[SerializeField] private LocalizedTextSetter value = null;

		public void Show(Dictionary<string, float[]> data, DisplayStatEntry stat)
		{
			// The lookup runs whenever the text evaluates the placeholder, not at Show, and only
			// index 0 of the stat's array is shown.
			value.LocalPlaceholderMap[dynamicValuePlaceholder] = () => data.VGet(stat.Stat.name, null)[0];
			label.ContentId = stat.NameForStat;
		}
	}
}

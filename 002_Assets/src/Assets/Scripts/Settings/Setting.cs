/*
 * Describes a configurable setting as an asset: a localized label, its list of choices and a
 * default. Choices are matched either by asset name, as stored in PlayerPrefs, or by reference to
 * find their index.
 */
using RalneVia;


using Assets.Scripts.Utilities;

using UnityEngine;
using Assets.External.Localization.Scripts.Localization.Data;

namespace Assets.Scripts.Settings
{
	[CreateAssetMenu(fileName = "New Setting", menuName = "Data/Settings/Setting")]
	public class Setting : DJScriptableObject
	{
		[SerializeField] private ContentId displayName = null;
		public ContentId DisplayName { get { return displayName; } }

		[SerializeField] private SettingChoice[] options = null;
		public SettingChoice[] Options { get { return options; } }

		[SerializeField] private SettingChoice defaultOption = null;
		public SettingChoice DefaultOption { get { return defaultOption; } }


		public SettingChoice optionLookup(string name)
		{
			foreach (SettingChoice opt in options)
			{
				if (opt.name == name) return opt;
			}
			Debug.LogWarningFormat("Unable to find option {0} for {1}", name, displayName);
			return null;
		}
		/// <summary>
		/// Returns -1 when the choice is not listed; RotateSettings.Next then computes (-1 + 1) %
		/// Length = 0 and moves to the first option.
		/// </summary>
		public int optionLookup(SettingChoice settingChoice)
		{
			int index = 0;
			foreach (SettingChoice opt in options)
			{
				if (opt == settingChoice) return index;
				index++;
			}
			return -1;
		}
	};

}

/*
 * Maps language setting choices to localization language IDs from serialized pairs and switches
 * the LocalizationManager's current language whenever the language setting changes through
 * GameConfiguration. It reacts only to change events; Awake does not apply the choice already
 * stored.
 */
using System;
using System.Collections.Generic;

using Assets.External.Localization.Scripts.Localization.Components;
using Assets.External.Localization.Scripts.Localization.Core;
using Assets.External.Localization.Scripts.Localization.Data;

using RalneVia;

using UnityEngine;

namespace Assets.Scripts.Settings
{
	public class LanguageUpdate : DJBehaviour
	{
        [SingletonRef] private LocalizationManager localizationManager = null;
        [Serializable]
        public struct languageSettingPair
        {
            [SerializeField] private SettingChoice languageSetting;
            public SettingChoice LanguageSetting { get { return languageSetting; } }
            [SerializeField] private LanguageId languageId;
            public LanguageId LanguageId { get { return languageId; } }
        }

        [SerializeField] GameConfiguration gameConfiguration = null;
        [SerializeField] Setting language = null;
        [SerializeField] languageSettingPair[] languageSettings = null;

        private Dictionary<SettingChoice, LanguageId> languages = new Dictionary<SettingChoice, LanguageId>();

		protected override void Awake()
		{
			base.Awake();
            // languageSettings must be assigned; when two pairs share a choice, the later pair
            // overwrites the earlier one.
            foreach (var languagePair in languageSettings)
            {
                languages[languagePair.LanguageSetting] = languagePair.LanguageId;
            }
            gameConfiguration.Subscribe(language, updateLanguage);
        }

        private void updateLanguage(SettingChoice newLanguage)
        {
            // Covers both a choice missing from the pairs and a pair whose language ID was left
            // empty.
            if (!languages.ContainsKey(newLanguage) || languages[newLanguage] == null)
            {
                LogError("Unable to find localization for given setting choice: %", newLanguage);
                return;
            }
            // The language is passed by its asset name.
            localizationManager.SetCurrentLanguage(languages[newLanguage].name);
        }
    }
}

/*
 * Persists each setting's chosen option in PlayerPrefs, keyed by the setting asset's name with the
 * option asset's name as value, and notifies per-setting subscribers when a choice is set.
 * GetConfiguration falls back to the setting's default and stores it on first read. Each setting's
 * event is created by whichever of Subscribe or SetConfiguration reaches it first.
 */
using RalneVia;
using RalneVia.SingletonSystem;
using UnityEngine;
using System.Linq;
using System.Collections.Generic;
using Assets.Scripts.Utilities;

namespace Assets.Scripts.Settings
{
    // The purpose of this class is to: 
    //  - Store application configurations and settings into permanent and switchable memory
    //  - Broadcast configuration/setting changes to relevant systems
    //  - Ensure configuration/settings are valid amongst different platforms
    public class GameConfiguration : DJBehaviour, Singleton
    {
        private Dictionary<Setting, SettingChangeEvent> onSettingChanged = new Dictionary<Setting, SettingChangeEvent>();

        public void SetConfiguration(Setting setting, SettingChoice option)
        {
            // Options not listed in the setting are refused before anything is saved or broadcast.
            if (!setting.Options.Contains(option))
            {
                LogError("Attempted to set invalid option % in %. Refusing to continue.", option.DisplayName, setting.DisplayName);
                return;
            }

            PlayerPrefs.SetString(setting.name, option.name);
            PlayerPrefs.Save();

            if (!onSettingChanged.ContainsKey(setting))
            {
                onSettingChanged[setting] = new SettingChangeEvent();
            }

            onSettingChanged[setting].Invoke(option);
        }

        public SettingChoice GetConfiguration(Setting setting)
        {
            if (!PlayerPrefs.HasKey(setting.name))
            {
                // This writes the default and also fires the change event, so subscribers hear
                // about the first read.
                SetConfiguration(setting, setting.DefaultOption);
                return setting.DefaultOption;
            }

            // A stored name matching no current option yields null after a warning from
            // optionLookup.
            return setting.optionLookup(PlayerPrefs.GetString(setting.name));
        }

        public void Subscribe(Setting setting, System.Action<SettingChoice> action)
        {
            if (!onSettingChanged.ContainsKey(setting))
            {
                onSettingChanged[setting] = new SettingChangeEvent();
            }

            onSettingChanged[setting].Add(action);
        }

        protected override void Awake()
        {
            base.Awake();
            Singletons.Register(this);
        }
    }
}

/*
 * Shows the localized label of a setting's current choice in a text component and updates it
 * whenever the choice changes.
 */
using System;

using Assets.External.Localization.Scripts.Localization.Components;

using RalneVia;

using UnityEngine;

namespace Assets.Scripts.Settings
{
	public class SettingUpdateText : DJBehaviour
	{
        [SingletonRef] GameConfiguration gameConfiguration = null;
        [SerializeField] Setting setting = null;
        [SerializeField] LocalizedTextSetter text = null;

        private void UpdateText(SettingChoice option)
        {
            text.ContentId = option.DisplayName;
        }

        protected override void Awake()
        {
            base.Awake();
            gameConfiguration.Subscribe(setting, UpdateText);
            // Subscribing first means that when no value is saved yet, the default written by
            // GetConfiguration reaches UpdateText through the event and then again here.
            UpdateText(gameConfiguration.GetConfiguration(setting));
        }
    }
}

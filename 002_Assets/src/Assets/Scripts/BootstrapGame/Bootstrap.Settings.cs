/*
 * Creates the objects behind the game settings. A volume controller applies the music and sound
 * effect choices, two popups are built (settings and language), and the top bar button and
 * first-launch language prompt are added. SettingsPopups is an iterator, so the language popup is
 * only built once enumeration passes the settings popup. The settings popup's language button and
 * the prompt both point at the same LanguageSelection popup id asset.
 */
using System.Collections.Generic;
using Assets.External.Localization.Scripts.Localization.Components;
using Assets.External.Localization.Scripts.Localization.Data;
using Assets.Scripts.Audio;
using Assets.Scripts.Settings;
using Assets.Scripts.UI;
using Assets.Scripts.UI.NestedUIFramework;
using Assets.Scripts.UI.Popup;
using TMPro;
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.BootstrapGame
{
    /// <summary>
    /// The game settings (S6): the choices kept by GameConfiguration and applied to the volumes, the settings popup with a row per
    /// setting, opened from the top bar, and the language popup, asked for on the first launch and opened from the settings.
    /// </summary>
    public static partial class Bootstrap
    {
        /// <summary>
        /// Each name is both the row object's name and the asset name under Data/Settings/, and the
        /// array order is the order of the rows.
        /// </summary>
        private static readonly string[] SettingNames = { "Music", "SoundEffects", "Handedness" };

        /// <summary>What applies the chosen settings, beside the game configuration that keeps them.</summary>
        private static void SettingsStartup(GameObject audio)
        {
            // Music and sound effects share the same On and Off choice assets.
            Setting music = Asset<Setting>("Data/Settings/Music"), sfx = Asset<Setting>("Data/Settings/SoundEffects");
            SettingChoice on = Asset<SettingChoice>("Data/Settings/Choices/On"), off = Asset<SettingChoice>("Data/Settings/Choices/Off");
            Add<VolumeSettingController>(audio, "musicVolumeSetting", Asset<VolumeSetting>("Data/Audio/MusicVolume"),
                "sfxVolumeSetting", Asset<VolumeSetting>("Data/Audio/SfxVolume"), "musicSetting", music, "musicOn", on, "musicOff", off,
                "sfxSetting", sfx, "sfxOn", on, "sfxOff", off);
        }

        private static IEnumerable<GameObject> SettingsPopups()
        {
            GameObject settings = Popup("SettingsPopup", "Settings", PopupLayer.Middle);
            // For each setting, a row gets a label with the setting's display name and a choice
            // button. The button's text goes to SettingUpdateText, and a click calls
            // RotateSettings.Next for that setting.
            foreach (string name in SettingNames)
            {
                Setting setting = Asset<Setting>("Data/Settings/" + name);
                GameObject row = Make(name, settings.transform);
                Text("Label", row.transform, setting.DisplayName);
                ThemedButton choice = Button("Choice", row.transform);
                // Passing true finds the button's text even while it is inactive.
                Add<SettingUpdateText>(row, "setting", setting, "text", choice.GetComponentInChildren<LocalizedTextSetter>(true));
                UnityEventTools.AddPersistentListener(choice.onClick, Add<RotateSettings>(row, "setting", setting).Next);
            }
            ThemedButton languages = Button("Language", settings.transform);
            // The language button first hides the settings popup and then opens the language
            // popup, since its listeners run in the order they are added.
            UnityEventTools.AddPersistentListener(languages.onClick, settings.GetComponent<PopupRegistration>().HideMyself);
            UnityEventTools.AddPersistentListener(languages.onClick,
                Add<ShowPopupWrapper>(languages.gameObject, "popupId", Asset<PopupID>("Data/Popups/LanguageSelection")).ShowPopup);
            UnityEventTools.AddPersistentListener(Button("Close", settings.transform).onClick, settings.GetComponent<PopupRegistration>().HideMyself);
            yield return settings;

            GameObject entry = Prefab("LanguageEntry");
            ThemedButton entryButton = Button("Button", entry.transform);
            Add<TextWrapper>(entry, "text", entryButton.GetComponentInChildren<TextMeshProUGUI>(true));
            Add<ButtonWrapper>(entry, "button", entryButton);
            // The language popup sits on the bottom layer. Its entries come from the LanguageEntry
            // prefab, whose wrappers expose the button and its text.
            GameObject language = Popup("LanguagePopup", "LanguageSelection", PopupLayer.Bottom);
            // Offers English (United States) and French (France), in that order.
            Add<LanguageSelectionUi>(language, "languageSelectionEntryPrefab", entry, "parent", Make("Entries", language.transform).transform,
                "languages", new[] { Asset<LanguageId>("Localization/LanguageIds/en-US"), Asset<LanguageId>("Localization/LanguageIds/fr-FR") });
            UnityEventTools.AddPersistentListener(Button("Close", language.transform).onClick, language.GetComponent<PopupRegistration>().HideMyself);
            yield return language;
        }

        /// <summary>The settings button on the top bar, and the first launch's question for the player's language.</summary>
        private static void SettingsScene(Transform canvas, Transform topBar)
        {
            ThemedButton button = Button("Settings", topBar);
            UnityEventTools.AddPersistentListener(button.onClick, Add<ShowPopupWrapper>(button.gameObject, "popupId", Asset<PopupID>("Data/Popups/Settings")).ShowPopup);
            // AskForLanguage is given the language popup's id for the first launch's question.
            Add<AskForLanguage>(Make("AskForLanguage", canvas), "languageSelectionId", Asset<PopupID>("Data/Popups/LanguageSelection"));
        }
    }
}

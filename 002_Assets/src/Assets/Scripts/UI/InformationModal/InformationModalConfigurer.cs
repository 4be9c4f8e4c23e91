/*
 * Configures the InformationModalUI on this object for one of the predefined modal types.
 * Configure clears every placeholder map, finds the serialized config for the type, writes the
 * caller's actions into its buttons and close handler, and hands the config to the UI. The
 * localize methods return this, so they chain after Configure, e.g.
 * Configure(type).LocalizeMessage(id, f).
 */
using System.Collections.Generic;
using Assets.External.Localization.Scripts.Localization.Components;
using Assets.External.Localization.Scripts.Localization.Data;
using Assets.Scripts.UI.NestedUIFramework;
using RalneVia;
using UnityEngine;
using UnityEngine.Events;

public class InformationModalConfigurer : DJBehaviour
{
    /// <summary>
    /// The values are explicit because Unity stores enum fields by number, so saved configs keep
    /// pointing at the same type even if members are reordered.
    /// </summary>
    public enum InformationModalType
    {
        UNDEFINED = 0,
        SUDDEN_SHUTDOWN = 1,
        SUDDEN_DISCONNECT = 2,
        NULL_IN_ROSTER = 3,
        LOGIN_ERROR_RETRY = 4,
        RECONNECT = 5,
        FORCE_CLIENT_UPGRADE = 6,
        CLIENT_UPGRADE_AVAILABLE = 7,
        CANT_CONNECT_TO_GAMESERVER = 8,
        INSUFFICIENT_FUNDS_GOLD = 9,
        INSUFFICIENT_FUNDS_GEMS = 10,
        LOGIN_FAILURE_RESTART = 11,
        VERSION_DATA_LOAD_FAILURE = 12,
        OPPONENT_SEARCH_TIMEOUT = 13,
        TRAINING_CONFIRMATION = 14,
        CANT_DOWNLOAD_ASSET_BUNDLE = 15,
        CROSS_UNLOCK = 16,
        PURCHASING_DISABLED_FOR_FOCUS_GROUP = 17,
        ACCOUNT_LINKING_PROMPT = 18,
        ACCOUNT_LINK_SUCCESS = 19,
        ACCOUNT_LINK_OP_RETRY = 20,
        RESTORE_EXISTING_ACCOUNT_PROMPT = 21,
        ACCOUNT_RESTORE_RESTART_PROMPT = 22,
        IDLE_GAME_DETECTED = 23,
        NO_PROFILE = 24,
        DOWNLOADING_ASSETS = 25,
        FAILED_TO_MATCHMAKE = 26
    }

    /// <summary>
    /// Unity does not serialize the delegate fields. Configure fills them at runtime on this shared
    /// instance, and they stay set until the same type is configured again.
    /// </summary>
    [System.Serializable]
    public class InformationModalConfig
    {
        public InformationModalType _ModalType;

        public ContentId TitleContent;

        public ContentId MessageContent;
        public DialogButton[] Options;

        public bool ShowCloseButton = true;
        public UnityAction CloseButtonAction;

        public bool KeepOpenAfterButton;
    }

    [System.Serializable]
    public class DialogButton
    {
        public ContentId Text;

        public ButtonTheme Theme;

        public UnityAction OnPress;
    }

    [SerializeField]
    private List<InformationModalConfig> _Configurations;

    [ComponentRef]
    private InformationModalUI ui;

    public InformationModalConfigurer Configure(InformationModalType type, UnityAction[] actions = null, UnityAction cancelAction = null)
    {
        // A null action list becomes empty so that modals without options pass the length check.
        if (actions == null)
        {
            actions = new UnityAction[0];
        }

        // Clears replacements left by a previous modal before new ones are added through
        // LocalizeMessage or LocalizeButtons.
        ui._MessageText.LocalPlaceholderMap.Clear();
        ui._TitleText.LocalPlaceholderMap.Clear();

        foreach (LocalizedTextSetter localizedTextSetter in ui.buttonText)
        {
            localizedTextSetter.LocalPlaceholderMap.Clear();
        }

        // Find returns the first config with this type, so a duplicate entry further down the list
        // is never used.
        InformationModalConfig configuration = _Configurations.Find(c => c._ModalType == type);
        if (configuration != null)
        {
            Assert(actions.Length == configuration.Options.Length, "Cannot configure modal because it has % options, but % actions were provided", configuration.Options.Length, actions.Length);
            for (int i = 0; i < configuration.Options.Length; i++)
            {
                configuration.Options[i].OnPress = actions[i];
            }
            configuration.CloseButtonAction = cancelAction;

            ui.Initialize(configuration);
        }
        else
        {
            // Nothing is initialized in this case, but this is still returned, so chained calls
            // act on the UI as it was.
            Debug.LogErrorFormat("No modal configuration found for type {0}.", type);
        }
        return this;
    }

    public InformationModalConfigurer LocalizeMessage(PlaceholderId placeholder, System.Func<object> replacement)
    {
        ui._MessageText.AddReplacementAndUpdate(placeholder, replacement);
        return this;
    }

    public InformationModalConfigurer LocalizeButtons(PlaceholderId placeholder, System.Func<object> replacement)
    {
        foreach (LocalizedTextSetter text in ui.buttonText)
        {
            // The same replacement goes to every button's text, whether or not that button is
            // shown.
            text.AddReplacementAndUpdate(placeholder, replacement);
        }
        return this;
    }

    public void UpdateLocalizations()
    {
        ui._TitleText.OnUpdateLocalization();
        ui._MessageText.OnUpdateLocalization();
        foreach (LocalizedTextSetter text in ui.buttonText)
        {
            text.OnUpdateLocalization();
        }
    }

    /// <summary>
    /// Use when you want to overwrite the message of predefined modals.
    /// </summary>
    /// <param name="contentId">The custom message Content Id to use</param>
    public void OverrideMessage(ContentId contentId)
    {
        // Call this after Configure, because InformationModalUI.Initialize resets the message
        // content id from the config.
        ui.OverrideMessage(contentId);
    }
}

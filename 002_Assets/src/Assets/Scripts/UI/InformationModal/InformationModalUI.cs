/*
 * Applies an InformationModalConfig to the modal: the title and message content ids, as many
 * themed buttons as there are options, an optional close button, and a footer layout used only
 * when options exist. Each Initialize adds button listeners, and only OnDisable removes them, so
 * the modal must be disabled between configurations or the handlers stack up.
 */
using Assets.External.Localization.Scripts.Localization.Components;
using Assets.External.Localization.Scripts.Localization.Data;
using Assets.Scripts.UI.Popup;
using RalneVia;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;

public partial class InformationModalUI : DJBehaviour
{
    public LocalizedTextSetter _TitleText;
    public LocalizedTextSetter _MessageText;
    public LocalizedTextSetter[] buttonText;

    public ThemedButton[] _Buttons;
    public ThemedButton CloseButton;

    [SerializeField]
    private GameObject _Footer;
    [SerializeField]
    private LayoutElement bodyLayoutElement;
    [SerializeField]
    private float bodyHeightWithFooter = 618f;
    [SerializeField]
    private float bodyHeightNoFooter = 833f;

    private InformationModalConfigurer.InformationModalConfig config;

    public void Initialize(InformationModalConfigurer.InformationModalConfig newConfig)
    {
        config = newConfig;
        // Renames the GameObject after the modal type, e.g. "InformationModalUI (RECONNECT)".
        name = "InformationModalUI (" + config._ModalType + ")";

        // A missing content id falls back to ContentId.Empty.
        _TitleText.ContentId = config.TitleContent ?? ContentId.Empty;

        _MessageText.ContentId = config.MessageContent ?? ContentId.Empty;

        bool isWindow = config.Options.Length > 0;
        Assert(config.Options.Length <= _Buttons.Length, "Cannot configure modal with % buttons. The maximum currently supported is %.", config.Options.Length, _Buttons.Length);

        for (int i = 0; i < _Buttons.Length; i++)
        {
            if (i < config.Options.Length)
            {
                _Buttons[i].gameObject.SetActive(true);
                _Buttons[i].EnabledTheme = config.Options[i].Theme;
                // The option's action is added before Hide, so it runs first. Hide then closes the
                // popup unless KeepOpenAfterButton is set.
                _Buttons[i].onClick.AddListener(config.Options[i].OnPress);
                _Buttons[i].onClick.AddListener(Hide);
                _Buttons[i].GetComponentInChildren<LocalizedTextSetter>().ContentId = config.Options[i].Text;
            }
            else
            {
                // Buttons beyond the option count are hidden; for example, two options on three
                // buttons hide the third.
                _Buttons[i].gameObject.SetActive(false);
            }
        }

        if (config.ShowCloseButton)
        {
            CloseButton.gameObject.SetActive(true);
            // The caller's cancel action is optional, while Hide is added in either case.
            if (config.CloseButtonAction != null)
            {
                CloseButton.onClick.AddListener(config.CloseButtonAction);
            }
            CloseButton.onClick.AddListener(Hide);
        }
        else
        {
            CloseButton.gameObject.SetActive(false);
        }

        SetWindowBackground(isWindow);
    }

    private void Hide()
    {
        if (config.KeepOpenAfterButton)
        {
            return;
        }
        GetComponent<PopupRegistration>().HideMyself();
    }

    private void SetWindowBackground(bool useFooterStyle)
    {
        _Footer.SetActive(useFooterStyle);

        LayoutElement bodyLayoutElement = this.bodyLayoutElement;
        float bodyHeight = useFooterStyle ? bodyHeightWithFooter : bodyHeightNoFooter;
        // Sets the minimum and preferred heights to the same value, which pins the body at 618
        // with a footer or 833 without, using the default values.
        this.bodyLayoutElement.preferredHeight = this.bodyLayoutElement.minHeight = bodyHeight;
    }

    /// <summary>
    /// Use when you want to overwrite the message of predefined modals.
    /// </summary>
    /// <param name="contentId">The custom message Content Id to use </param>
    public void OverrideMessage(ContentId contentId)
    {
        // A null id leaves the configured message in place.
        if (contentId != null)
        {
            _MessageText.ContentId = contentId;
        }
    }

    private void OnDisable()
    {
        for (int i = 0; i < _Buttons.Length; i++)
        {
            _Buttons[i].onClick.RemoveAllListeners();
        }
        CloseButton.onClick.RemoveAllListeners();
    }
}

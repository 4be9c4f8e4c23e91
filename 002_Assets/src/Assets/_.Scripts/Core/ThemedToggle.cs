/*
 * Extends Toggle to sprite and tint its animation graphic from on, off or disabled ButtonThemes,
 * and forwards state transitions to an optional ButtonAnimationTheme. It listens to its own
 * onValueChanged from Awake to OnDestroy. Each change repaints through UpdateTheme and switches
 * raycast blocking on the required CanvasGroup.
 */
using Assets.Scripts.UI.NestedUIFramework;
using RalneVia.DJLogging;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The CanvasGroup is required because OnValueChanged fetches it with GetComponent and writes to
/// it.
/// </summary>
[RequireComponent(typeof(CanvasGroup))]
public class ThemedToggle : Toggle, IThemeable
{
    #region Inspector

    [SerializeField]
    private ButtonAnimationTheme animationTheme;

    [SerializeField]
    private ButtonTheme onTheme;

    [SerializeField]
    private ButtonTheme offTheme;
    
    [SerializeField]
    private ButtonTheme disabledTheme;

    [SerializeField]
    private Graphic animationGraphic;
    
    [SerializeField]
    private int uiVersion;

    #endregion Inspector

    #region Properties

    public ButtonAnimationTheme AnimationTheme
    {
        get { return animationTheme; }
        set { animationTheme = value; }
    }

    public ButtonTheme OnTheme
    {
        get { return onTheme; }
        set
        {
            onTheme = value;
            UpdateTheme();
        }
    }
    
    public ButtonTheme OffTheme
    {
        get { return offTheme; }
        set
        {
            offTheme = value;
            UpdateTheme();
        }
    }
    
    public ButtonTheme DisabledTheme
    {
        get { return disabledTheme; }
        set
        {
            disabledTheme = value;
            UpdateTheme();
        }
    }

    /// <summary>
    /// On first read this falls back to the Selectable's targetGraphic and caches it.
    /// </summary>
    public Graphic AnimationGraphic
    {
        get
        {
            if (animationGraphic == null)
                animationGraphic = targetGraphic;
            return animationGraphic;
        }
        set { animationGraphic = value; }
    }
    
    public int UIVersion
    {
        get { return uiVersion; }
        set { uiVersion = value; }
    }

    #endregion Properties

    #region Callbacks

    protected override void DoStateTransition(SelectionState state, bool instant)
    {
        // Unlike ThemedButton, Highlighted is not forwarded; only Normal, Pressed and Disabled
        // reach the animation theme.
        base.DoStateTransition(state, instant);

        if (animationTheme != null)
        {
            switch (state)
            {
                case SelectionState.Normal:
                    animationTheme.OnStateNormal(this);
                    break;
                case SelectionState.Pressed:
                    animationTheme.OnStatePressed(this);
                    break;
                case SelectionState.Disabled:
                    animationTheme.OnStateDisabled(this);
                    break;
            }
        }
    }

    protected override void Awake()
    {
        base.Awake();

        // This is paired with the RemoveListener in OnDestroy, so the handler lives exactly as
        // long as the component.
        onValueChanged.AddListener(OnValueChanged);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        onValueChanged.RemoveListener(OnValueChanged);
    }

    #endregion Callbacks

    #region API

    public void UpdateTheme()
    {        
        if (animationGraphic == null)
        {
            animationGraphic = GetComponent<Image>();
            DJLog.Assert(animationGraphic != null, "Target graphic cannot be null.");
        }
        ButtonTheme theme;
        
        // When interactable, the theme follows isOn; when not, DisabledTheme is used, falling back
        // to OffTheme when none is set.
        if (interactable)
        {
            theme = isOn ? OnTheme : OffTheme;
        }
        else
        {
              theme = DisabledTheme ?? OffTheme;
        }
        
        if (theme != null)
        {
            // The graphic must be an Image, whether it was serialized or found by GetComponent
            // above.
            var image = (Image) animationGraphic;

            if (image.sprite != theme.backgroundSprite)
            {
                image.sprite = theme.backgroundSprite;
            }

            if (image.color != theme.color)
            {
                image.color = theme.color;
            }
        }
    }
    
    private void OnValueChanged(bool isOn)
    {
        // While the toggle is on, its CanvasGroup stops blocking raycasts, so the toggle and its
        // children get no pointer input until it is turned off by other means.
        GetComponent<CanvasGroup>().blocksRaycasts = !isOn;

        UpdateTheme();
    }

    #endregion API

    Graphic IThemeable.targetGraphic
    {
        get { return targetGraphic; }
    }
}

/*
 * Extends Button to sprite and tint its animation graphic from an enabled or disabled ButtonTheme,
 * and forwards selection state changes to an optional ButtonAnimationTheme. UpdateTheme does the
 * painting and runs whenever either theme property is set. DoStateTransition keeps the standard
 * Selectable transition and then notifies the animation theme.
 */
using Assets.Scripts.UI.NestedUIFramework;
using RalneVia.DJLogging;
using UnityEngine;
using UnityEngine.UI;

public class ThemedButton : Button, IThemeable
{
    #region Inspector

    [SerializeField]
    private ButtonAnimationTheme animationTheme;

    [SerializeField]
    private ButtonTheme enabledTheme;
    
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

    public ButtonTheme EnabledTheme
    {
        get { return enabledTheme; }
        set
        {
            enabledTheme = value;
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
    /// On first read this falls back to the Selectable's targetGraphic and caches it in the field.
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
        // The base transition runs first, so the animation theme acts on top of the standard
        // change; states other than the four listed call nothing.
        base.DoStateTransition(state, instant);

        if (animationTheme != null)
        {
            switch (state)
            {
                case SelectionState.Normal:
                    animationTheme.OnStateNormal(this);
                    break;
                case SelectionState.Highlighted:
                    animationTheme.OnStateHighlighted(this);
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

    #endregion Callbacks

    #region API

    /// <summary>
    /// Reapplies the theme that matches the current interactable state; the theme setters call it.
    /// </summary>
    public void UpdateTheme()
    {
        if (animationGraphic == null)
        {
            animationGraphic = GetComponent<Image>();
            DJLog.Assert(animationGraphic != null, "Animation graphic cannot be null.");
        }
        
        // The ?: operator binds looser than ??, so this reads interactable ? Enabled : (Disabled
        // ?? Enabled). A non-interactable button with no disabled theme keeps the enabled look.
        var theme = interactable ? EnabledTheme : DisabledTheme ?? EnabledTheme;
        if (theme != null)
        {
            // The graphic must be an Image here, whether it was assigned or found by GetComponent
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

    #endregion API

    Graphic IThemeable.targetGraphic
    {
        get { return targetGraphic; }
    }
}

using UnityEngine.UI;

/// <summary>
/// A themed selectable (ThemedButton, ThemedToggle) that a ButtonAnimationTheme animates.
/// </summary>
public interface IThemeable
{
    void UpdateTheme();

    Graphic AnimationGraphic { get; }

    Graphic targetGraphic { get; }
}

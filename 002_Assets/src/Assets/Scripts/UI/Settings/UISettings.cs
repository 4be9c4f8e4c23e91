using RalneVia;
using UnityEngine;

[CreateAssetMenu(fileName = "UISettings", menuName = "Data/UI/UI Settings")]
public class UISettings : SingletonScriptableObject<UISettings>
{
    [SerializeField]
    private ButtonAnimationTheme defaultButtonAnimationTheme = null;
    public ButtonAnimationTheme DefaultButtonAnimationTheme { get { return defaultButtonAnimationTheme; } }

    [SerializeField]
    private float defaultLongPressDelay = 0.5f;
    public float DefaultLongPressDelay { get { return defaultLongPressDelay; } }

    [SerializeField]
    private int latestThemedButtonVersion = 1;
    /// <summary>
    /// Defaults to 1 unless the asset overrides it.
    /// </summary>
    public int LatestThemedButtonVersion { get { return latestThemedButtonVersion; } }

    /// <summary>
    /// A standard unit of time for representing durations that depend on frame rate.
    /// </summary>
    public const float FRAME_DURATION = 1f/30;

    /// <summary>
    /// Conveniently converts a number of frames to a number of seconds, 
    /// given that those frames were defined at 30fps.
    /// </summary>
    public static float FramesToSeconds(int frames)
    {
        // For example, 15 frames gives 0.5 seconds, whatever the actual frame rate. Negative
        // frames give negative seconds.
        return frames * FRAME_DURATION;
    }
}

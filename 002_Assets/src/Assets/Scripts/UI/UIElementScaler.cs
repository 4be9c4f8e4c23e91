/*
 * Scales this object uniformly by screen aspect, once at Start.
 */
using UnityEngine;

public class UIElementScaler : MonoBehaviour
{
    [SerializeField]
    private float minAspect = 4f / 3f;
    [SerializeField]
    private float maxAspect = 16f / 9f;
    [SerializeField]
    private float scaleAtMin = 1f;
    [SerializeField]
    private float scaleAtMax = 1.1f;

    private Vector2 resolution;

    private void Start()
    {
        if (ResolutionChanged())
        {
            UpdateScale();
        }
    }

    private void UpdateScale()
    {
        float aspect = resolution.x / resolution.y;
        // InverseLerp clamps, so aspects outside the range use the end values; an aspect of 1.5
        // gives t of 0.375 and, with the defaults, a scale of 1.0375.
        float scale = Mathf.Lerp(scaleAtMin, scaleAtMax, Mathf.InverseLerp(minAspect, maxAspect, aspect));
        transform.localScale = new Vector3(scale, scale, scale);
    }

    /// <summary>
    /// resolution starts at zero, so the first check records the screen size and returns true.
    /// </summary>
    private bool ResolutionChanged()
    {
        if (resolution.x != Screen.width ||
                resolution.y != Screen.height)
        {
            resolution.x = Screen.width;
            resolution.y = Screen.height;
            return true;
        }
        return false;
    }
}

/*
 * Maps screen aspect to a value between valueAtMin and valueAtMax and sends it to targetProperty's
 * listeners once at Start.
 */
using RalneVia;
using UnityEngine;

public class UIInterpolator : DJUIBehaviour
{
    [SerializeField]
    private float minAspect = 4f / 3f;
    [SerializeField]
    private float maxAspect = 16f / 9f;
    [SerializeField]
    private float valueAtMin = 1f;
    [SerializeField]
    private float valueAtMax = 1.1f;

    public Assets.Scripts.Utilities.FloatEvent targetProperty;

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
        // InverseLerp clamps: with the defaults, 16:9 or wider gives 1.1, 4:3 or narrower gives 1,
        // and 1.5 gives 1.0375.
        float value = Mathf.Lerp(valueAtMin, valueAtMax, Mathf.InverseLerp(minAspect, maxAspect, aspect));
        targetProperty.Invoke(value);
    }

    /// <summary>
    /// Reports a change on the first call because resolution starts at zero.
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

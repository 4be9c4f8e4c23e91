namespace Assets.Scripts.UI.Tooltip
{
    /// <summary>
    /// Side of the target the tooltip bubble is shown on.
    /// </summary>
    public enum TooltipAlignment
    {
        UNDEFINED,
        TOP,
        RIGHT,
        BOTTOM,
        LEFT
    }
}

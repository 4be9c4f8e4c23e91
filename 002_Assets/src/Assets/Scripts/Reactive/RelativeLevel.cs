namespace Assets.Scripts.Reactive
{
    /// <summary>A level relative to an entity's current level (the value is the offset).</summary>
    public enum RelativeLevel
    {
        /// <summary>
        /// Example: at level 3, Current means level 3 and Next means level 4.
        /// </summary>
        Current = 0,
        Next = 1
    }
}

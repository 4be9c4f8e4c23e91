namespace Assets.Scripts.Tutorial
{
    /// <summary>
    /// The side of the screen a tutorial character or hand stands on; it faces the other side.
    /// </summary>
    public enum ScreenSide
    {
        Left,
        Right
    }
}

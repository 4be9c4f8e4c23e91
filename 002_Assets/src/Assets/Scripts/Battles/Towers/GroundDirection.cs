namespace Assets.Scripts.Battles.Towers
{
    /// <summary>
    /// Which way is the ground; the value is the sign of "up" for things standing on it.
    /// </summary>
    public enum GroundDirection
    {
        Down = 1,
        Up = -1
    }
}

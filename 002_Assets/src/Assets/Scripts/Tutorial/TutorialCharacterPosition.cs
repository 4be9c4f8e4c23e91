namespace Assets.Scripts.Tutorial
{
    /// <summary>
    /// The configured places on the screen the tutorial character (the drone) can be sent to.
    /// </summary>
    public enum TutorialCharacterPosition
    {
        /// <summary>
        /// Order matters: the values index TutorialCharacterManager.configuredAnchors.
        /// </summary>
        Top,
        Middle,
        Bottom
    }
}

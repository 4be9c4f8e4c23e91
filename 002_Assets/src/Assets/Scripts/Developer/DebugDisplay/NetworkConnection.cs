namespace Assets.Scripts.Developer.DebugDisplay {

    /// <summary>
    /// Which end of the battle connection a debug display shows.
    /// </summary>
    public enum NetworkConnection {
        Client,
        Server
    }
}

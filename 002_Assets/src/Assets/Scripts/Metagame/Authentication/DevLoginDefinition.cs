namespace Assets.Scripts.Metagame.Authentication
{
    /// <summary>The debug auto-login file (JSON): the device ID to log in with.</summary>
    [System.Serializable]
    public class DevLoginDefinition
    {
        /// <summary>
        /// The JSON key must match this field name, so renaming the field breaks existing files.
        /// </summary>
        public string Username;
    }
}

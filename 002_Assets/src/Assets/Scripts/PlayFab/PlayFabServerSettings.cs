using Assets.Plugins;

namespace Assets.Scripts.PlayFab
{
    /// <summary>
    /// The launch settings the PlayFab multiplayer host gives a battle server on its command line.
    /// A server started without them (editor, local) is not a PlayFab server.
    /// </summary>
    public class PlayFabServerSettings
    {
        private static PlayFabServerSettings instance;
        public static PlayFabServerSettings Instance
        {
            // Built on first access. The command line is read once, and later reads reuse those
            // values.
            get { return instance ?? (instance = new PlayFabServerSettings()); }
        }

        public bool IsPlayFabServer { get; private set; }
        public string LobbyId { get; private set; }
        public string ServerID { get; private set; }
        public string GameMode { get; private set; }
        public string Hostname { get; private set; }
        public int Port { get; private set; }

        private PlayFabServerSettings()
        {
            LobbyId = CommandLineArgs.Get("game_id", false);
            // The presence of game_id alone marks this as a PlayFab server.
            IsPlayFabServer = LobbyId != null;
            // Without server_id, the lobby id doubles as the server id.
            ServerID = CommandLineArgs.Get("server_id", false) ?? LobbyId;
            GameMode = CommandLineArgs.Get("game_mode", false);
            Hostname = CommandLineArgs.Get("server_host_domain", false);
            int port;
            // A missing or non-numeric port falls back to 7777.
            Port = int.TryParse(CommandLineArgs.Get("server_host_port", false), out port) ? port : 7777;
        }
    }
}

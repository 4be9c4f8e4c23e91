/*
 * Plain data types that describe a game server instance, including where it runs, when it started,
 * its two ports, and its region, build and mode.
 */
using RalneVia;
using System;

namespace Assets.Scripts.NetworkComms
{
    public class GameInstance
    {
        public string ID;
        public ulong LobbyID;
        public string IP;
        public DateTime Start;

        public int GamePort;
        public int OpsPort;

        public GameInstanceCategory Category;
    }

    public class GameInstanceCategory
    {
        public string Region;
        public string BuildVersion;
        public string GameMode;
    }
}

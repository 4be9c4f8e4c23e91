// Stand-in for the PlayFab SDK: PlayFab.ClientModels for the matchmaker (the members the game uses).
using PlayFab.SharedModels;

namespace PlayFab.ClientModels
{
    public enum MatchmakeStatus
    {
        Complete,
        Waiting,
        GameNotFound,
        NoAvailableSlots,
        SessionClosed,
    }

    /// <summary>A match for a game mode of a build in a region; the game's request carries the secure packet its log-in was given.</summary>
    public class MatchmakeRequest : PlayFabRequestCommon
    {
        public string BuildVersion;
        public string GameMode;
        public Region? Region;
        public string SecurePacket;
        public string SecurePacketHash;
        public string SecurePacketSalt;
    }

    public class MatchmakeResult : PlayFabResultCommon
    {
        public string LobbyID;
        public string ServerHostname;
        public int? ServerPort;
        public string Ticket;
        public MatchmakeStatus? Status;
    }
}

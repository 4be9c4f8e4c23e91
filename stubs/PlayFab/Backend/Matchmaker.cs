// Stand-in for the PlayFab backend: the matchmaker. The battle server it hands out runs on this machine: the one that
// $HELIUM_MATCHMAKER names (host:port), else the one the README's server command starts (localhost:7777).
using System;
using PlayFab.ClientModels;

namespace PlayFab.Backend
{
    public static partial class PlayFabBackend
    {
        public const string MatchmakerVariable = "HELIUM_MATCHMAKER";

        /// <summary>Matches the player on the server of this machine; the request must carry the player's own secure packet.</summary>
        internal static MatchmakeResult Matchmake(string playFabId, MatchmakeRequest request)
        {
            string packetOwner;
            if (!TryReadSecurePacket(request.SecurePacket, request.SecurePacketHash, request.SecurePacketSalt, out packetOwner) || packetOwner != playFabId)
                throw new BackendException(PlayFabErrorCode.InvalidParams, "The matchmaking request is not stamped with the player's secure packet");
            if (string.IsNullOrEmpty(request.GameMode)) throw new BackendException(PlayFabErrorCode.InvalidParams, "GameMode is required");

            string server = Environment.GetEnvironmentVariable(MatchmakerVariable) ?? "localhost:7777";
            int colon = server.LastIndexOf(':');
            int port;
            if (colon <= 0 || !int.TryParse(server.Substring(colon + 1), out port))
                throw new BackendException(PlayFabErrorCode.InvalidParams, MatchmakerVariable + " must name a server as host:port, not '" + server + "'");
            return new MatchmakeResult
            {
                LobbyID = NewId(8),
                ServerHostname = server.Substring(0, colon),
                ServerPort = port,
                Ticket = NewId(24),
                Status = MatchmakeStatus.Complete,
            };
        }
    }
}

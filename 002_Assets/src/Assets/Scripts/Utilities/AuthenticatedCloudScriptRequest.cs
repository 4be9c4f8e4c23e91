using Assets.Scripts.PlayFab;

namespace Assets.Scripts.Utilities
{
    /// <summary>
    /// CloudScript arguments that carry the player's secure packet (stamped by MatchmakingLogin.StampTicket),
    /// so the function can check who sent them.
    /// </summary>
    public abstract class AuthenticatedCloudScriptRequest : ClientRequest
    {
    }
}

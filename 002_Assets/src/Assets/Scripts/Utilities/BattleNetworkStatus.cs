/*
 * Network states of a battle, including how a reconnect turned out.
 */
namespace Assets.Scripts.Utilities
{
    public enum BattleNetworkStatus
    {
        Disconnected,
        LostConnection,
        ReconnectSuccess,
        ReconnectFailure
    }
}

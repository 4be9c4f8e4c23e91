/*
 * The kinds of login event: an attempt and its three outcomes.
 */
namespace Assets.Scripts.Utilities
{
    public enum LoginEventType
    {
        Attempt,
        Success,
        Timeout,
        Error
    }
}

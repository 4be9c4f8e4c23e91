/*
 * Application stages, set through ApplicationLifeCycle.ForceUpdateState by lifecycle landmarks.
 */
namespace Assets.Scripts.Battles
{
    public enum ApplicationState
    {
        Metagame,
        Matchmaking,
        Battle
    }
}

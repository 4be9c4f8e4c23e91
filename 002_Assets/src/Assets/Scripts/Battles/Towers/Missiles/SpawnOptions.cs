/*
 * An enum of four spawn options; OnlyServer is first, so it is the default zero value.
 */
namespace Assets.Scripts.Battles.Towers.Missiles
{
    public enum SpawnOptions
    {
        OnlyServer,
        OnlyClient,
        ServerSpawn,
        Both
    }
}

/*
 * An enum of three team filters, with All as the default zero value.
 */
namespace Assets.Scripts.Battles.Missiles
{
    public enum TeamFilter
    {
        All,
        Friendly,
        Enemy
    }
}

/*
 * An enum of two velocity types, with Default as its zero value.
 */
namespace Assets.Scripts.Battles.Towers.Missiles
{
    public enum VelocityType
    {
        Default,
        CopyParent
    }
}

/*
 * The states a lootbox crate slot can be in.
 */
namespace Assets.Scripts.Metagame.Lootboxes
{
    public enum CrateSlotState
    {
        Empty,
        Idle,
        Running,
        Done
    }
}

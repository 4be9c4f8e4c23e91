/*
 * The outcome of a battle: a draw, a win or a loss.
 */
namespace Assets.Scripts.Utilities
{
    public enum BattleResult
    {
        Draw,
        Win,
        Loss
    }
}

/*
 * Declares a SyncEarners subtype that adds no members of its own.
 */
using Assets.Scripts.Utilities;
using RalneVia;
using RalneVia.SingletonSystem;
namespace Assets.Scripts.Battles.Players
{
    public class SyncCurrency : SyncEarners
    {
    }
}

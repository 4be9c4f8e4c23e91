/*
 * Member-less SyncEarners subtype that gives health its own component type to reference.
 */
using Assets.Scripts.Utilities;

namespace Assets.Scripts.Battles.Entities.Healths {
    public class SyncHealFloat : SyncEarners {
    }
}

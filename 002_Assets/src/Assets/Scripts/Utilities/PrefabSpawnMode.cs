/*
 * Where a prefab is spawned: networked, one side, both, or not at all.
 */
namespace Assets.Scripts.Utilities {
    public enum PrefabSpawnMode {
        NetworkSpawn,
        ClientOnly,
        ServerOnly,
        Both,
        Disable
    }
}

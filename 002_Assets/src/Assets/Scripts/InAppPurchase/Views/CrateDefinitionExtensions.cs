using System.Collections.Generic;
using System.Linq;
using HeliumMetagame.DataModels;

/// <summary>
/// Extension helpers that total the guaranteed minimum loot in a crate.
/// </summary>
public static class CrateDefinitionExtensions
{
    // Sums all min values for loot entries of a specific type
    public static int GetMinLootCount(this CrateDefinition crateDefinition, string lootType)
    {
        // Null entries are skipped. An empty or unmatched set sums to 0.
        return crateDefinition.Contents
            .Where(x => x != null && x.Entry == lootType)
            .Sum(x => x.Min);
    }

    // Sums all min values for loot entries that match any type in the array
    public static int GetMinLootCount(this CrateDefinition crateDefinition, string[] lootTypes)
    {
        // Duplicate types in the array count only once.
        var lootTypeSet = new HashSet<string>(lootTypes);
        return crateDefinition.Contents
            .Where(x => lootTypeSet.Contains(x.Entry))
            .Sum(x => x.Min);
    }
}

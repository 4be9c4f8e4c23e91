/*
 * Entity kinds Tower and Spell, valued 0 and 1.
 */
namespace HeliumMetagame.DataModels.Entities {
    public enum EntityTypeDefinition {
        Tower, Spell
    }
}

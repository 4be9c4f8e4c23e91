/*
 * Entity rarities; Undefined is -1, so Common starts at 0.
 */
namespace HeliumMetagame.DataModels.Entities {
    public enum EntityRarityDefinition {
        Undefined = -1,//Unobtainable
        Common, Rare, Epic, Legendary,
    }
}

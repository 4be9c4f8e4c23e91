using Assets.Scripts.Battles.Entities.Data;

namespace Assets.Scripts.Battles.Players.Ai
{
    /// <summary>
    /// A turret the AI could place, with how much it wants to place it
    /// </summary>
    public struct AiPlacementWeight
    {
        public Entity Entity;
        public float Weight;
        public AiPlacementWeight(Entity entity, float weight)
        {
            Entity = entity;
            Weight = weight;
        }
    }
}

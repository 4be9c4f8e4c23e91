using System;
using Assets.Scripts.Battles.Entities;
using Assets.Scripts.Battles.Stats;

namespace Assets.Scripts.Metagame.Campaign
{
    /// <summary>A campaign change to a stat of an entity (or, with no entity, of the player) for the players of one type.</summary>
    [Serializable]
    public class EntityStatMod
    {
        public EntityStatModType Type;
        public EntityId Entity;
        public Stat Stat;
        public float Change;
    }
}

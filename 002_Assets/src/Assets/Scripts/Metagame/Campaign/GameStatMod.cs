using System;
using Assets.Scripts.Battles.Stats;

namespace Assets.Scripts.Metagame.Campaign
{
    /// <summary>A campaign change to a game stat.</summary>
    [Serializable]
    public class GameStatMod
    {
        public Stat Stat;
        public float Change;
    }
}

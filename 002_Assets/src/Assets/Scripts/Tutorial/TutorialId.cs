using Assets.Scripts.Battles.Players.Ai;
using Assets.Scripts.Maps;
using Assets.Scripts.Utilities;
using UnityEngine;

namespace Assets.Scripts.Tutorial
{
    /// <summary>A tutorial (campaign level): its map, its AI and the crate it rewards.</summary>
    [CreateAssetMenu(fileName = "TutorialId", menuName = "Data/TutorialId")]
    public class TutorialId : DJScriptableObject
    {
        public MapID Map;
        public ScriptedAiDefinition AI;
        public bool grantReward = true;
        public string crateName;
        public string crateVarient;
    }
}

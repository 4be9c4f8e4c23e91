/*
 * Editor asset listing the entity ids of one AI deck; ScriptedAiDefinition refers to one as its
 * tutorial deck.
 */
using Assets.Scripts.Battles.Entities;
using Assets.Scripts.Utilities;
using UnityEngine;

namespace Assets.Scripts.Battles.Players.Ai
{
    [CreateAssetMenu(fileName = "AiDeckDefinition", menuName = "Data/Ai/AiDeckDefinition")]
    public class AiDeckDefinition : DJScriptableObject
    {
        public EntityId[] Ids { get { return ids; } }
        
        [SerializeField]
        private EntityId[] ids;
    }
}

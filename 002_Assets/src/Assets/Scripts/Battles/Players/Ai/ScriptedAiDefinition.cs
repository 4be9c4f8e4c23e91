/*
 * Editor asset describing one AI: a JSON text that ScriptedAi deserializes into difficulty levels
 * keyed by MmrMinimum, the behaviour template it copies for each AI, a true-AI flag and a tutorial
 * deck. Without JSON, ScriptedAi falls back to a default difficulty.
 */
using Assets.Scripts.Utilities;
using UnityEngine;

namespace Assets.Scripts.Battles.Players.Ai
{
    [CreateAssetMenu(fileName = "ScriptedAiDefinition", menuName = "Data/Ai/ScriptedAiDefinition")]
    public class ScriptedAiDefinition : DJScriptableObject
    {

        public AiDeckDefinition TutorialDeck { get { return tutorialDeck; } }
        public bool IsTrueAi { get { return isTrueAi; } }

        public TextAsset Json { get { return json; } }

        public ScriptedAiBehaviour Behaviour
        {
            get
            {
                return behaviour;
            }
        }

        [SerializeField]
        private TextAsset json;

        [SerializeField]
        private ScriptedAiBehaviour behaviour;

        [SerializeField]
        private bool isTrueAi;

        [SerializeField]
        private AiDeckDefinition tutorialDeck;
    }
}

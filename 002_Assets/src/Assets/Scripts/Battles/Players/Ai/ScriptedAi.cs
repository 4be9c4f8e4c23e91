using System;
using Assets.Scripts.Battles.Entities;
using Assets.Scripts.PlayFab;
using RalneVia;
using UnityEngine;

namespace Assets.Scripts.Battles.Players.Ai
{
    public class ScriptedAi : DJBehaviour
    {
        [NonSerialized]
        public ScriptedAiDefinition Definition;

        [ComponentRef]
        private PlayerReference playerReference;
        [NonSerialized]
        public AiDifficultyDefinition Difficulty;
    }
}

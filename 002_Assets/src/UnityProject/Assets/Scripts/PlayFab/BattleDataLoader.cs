using System;
using Assets.Scripts.Battles;
using Assets.Scripts.Battles.BattleData;
using Assets.Scripts.Battles.MatchManagement.GameModes;
using Assets.Scripts.Battles.Players.Ai;
using Assets.Scripts.Developer;
using Assets.Scripts.Utilities;
using Assets.Scripts.Utilities.Extensions;
using RalneVia;
using RalneVia.SingletonSystem;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Assets.Scripts.PlayFab {
    public struct AiRequest {
        public int PlayerMmr;
        public int Deck;
        public string Difficulty;

        public AiRequest(int playerMmr, int deck, string difficulty) {
            PlayerMmr = playerMmr;
            Deck = deck;
            Difficulty = difficulty;
        }
    }

    public class BattleDataLoader : DJBehaviour, Singleton {
        public static AiRequest AiRequest;
        public const string AiPlayFabId = "4A18126569E66DF2";

        [SerializeField] private ScriptedAiDefinition aiDefinition;
        [SerializeField] private GameMode campaignGameMode;
        [SerializeField] private PlayFabPlayerAuthentication authenticator;
        [SerializeField] private TextAsset gameStatsJson;
        [SerializeField] private DeveloperOption localData;
        private GameDataCache dataCache;

        protected override void Awake() {
            base.Awake();
            authenticator.OnPlayerValidated += entry => {
                LoadBattleDataForPlayer(entry);
                CreatePlayer(entry, null);
            };
        }

        public void LoadBattleDataForPlayer(PlayFabPlayers.PlayerEntry entry) { }

        private void CreatePlayer(PlayFabPlayers.PlayerEntry entry, Action onSpawned) {
            Singletons.Get<PlayerSpawner>().SpawnPlayer(entry, onSpawned);
        }
    }


    [Serializable]
    public class AiDifficultyDefinition {
        public int MmrMinimum;
        public int ShipLevel;

        public float DecisionMakingSkill;
        public float DecisionMakingSlowness;
        public float TurretShootingSlowness;

        public float CheatMoneyPerSecond;
        public float Accuracy;

        [Preserve]
        public AiDifficultyDefinition() { }

        public AiDifficultyDefinition(
            float mmrInterp,
            AiDifficultyDefinition botDifficulty,
            AiDifficultyDefinition topDifficulty
        ) {
            foreach (var field in GetType()
                .GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public |
                           System.Reflection.BindingFlags.GetField)) {
                if (field.IsNumericType()) {
                    float bot, top;
                    if (field.IsFloatingPointType()) {
                        bot = (float) field.GetValue(botDifficulty);
                        top = (float) field.GetValue(topDifficulty);
                    }
                    else {
                        bot = (int) field.GetValue(botDifficulty);
                        top = (int) field.GetValue(topDifficulty);
                    }

                    float newValue = Mathf.Lerp(bot, top, mmrInterp);
                    if (field.IsFloatingPointType()) {
                        field.SetValue(this, newValue);
                    }
                    else {
                        field.SetValue(this, (int) newValue);
                    }
                }
            }
        }
    }

    [Serializable]
    public class AiDeckDefinition {
        public int MinimumMmr;
        public string[] Towers;
    }
}

/*
 * Builds the match's battle data as players are validated and adds an AI opponent when one is
 * needed. Each validated entry is loaded into a shared GameDataCache and spawned. For a human, the
 * skill rating is copied into the static AiRequest, and AddAi runs if it was asked for, a deck was
 * set, or the mode is a tutorial or the campaign. AiDifficultyDefinition blends difficulty
 * settings between two tiers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Battles;
using Assets.Scripts.Battles.BattleData;
using Assets.Scripts.Battles.Maps;
using Assets.Scripts.Battles.Entities.Data;
using Assets.Scripts.Battles.MatchManagement.GameModes;
using Assets.Scripts.Battles.Players.Ai;
using Assets.Scripts.Battles.Stats;
using Assets.Scripts.Developer;
using Assets.Scripts.Metagame;
using Assets.Scripts.Utilities;
using Assets.Scripts.Utilities.Extensions;
using RalneVia;
using RalneVia.SingletonSystem;
using global::PlayFab;
using global::PlayFab.Json;
using global::PlayFab.ServerModels;
using HeliumMetagame.DataModels;
using RalneVia.Utils;
using UnityEngine;
using PlayerData = Assets.Scripts.Battles.BattleData.PlayerData;
using Random = UnityEngine.Random;

namespace Assets.Scripts.PlayFab {
    /// <summary>
    /// Deck is an index into the title's AIDecks. The default of 0 already passes the Deck &gt;= 0
    /// checks, so a negative value is needed to leave the choice to the tutorial deck or the rating
    /// rule.
    /// </summary>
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
        /// <summary>
        /// Static, so it outlives any one loader; PlayerMmr is overwritten by each validated human.
        /// </summary>
        public static AiRequest AiRequest;
        public const string AiPlayFabId = "4A18126569E66DF2";

        [SerializeField] private ScriptedAiDefinition aiDefinition;
        [SerializeField] private GameMode campaignGameMode;
        [SerializeField] private PlayFabPlayerAuthentication authenticator;
        [SerializeField] private TextAsset gameStatsJson;
        [SerializeField] private DeveloperOption localData;
        private GameDataCache dataCache;
        private bool aiRequested;
        private bool aiAdded;

        protected override void Awake() {
            base.Awake();
            Singletons.Register(this);
            authenticator.OnPlayerValidated += entry => {
                LoadBattleDataForPlayer(entry);
                // The callback runs after spawning and sets the definition on the ScriptedAi of
                // entry.UserObject; humans pass no callback.
                CreatePlayer(entry, entry.IsAi ? (Action)(() => entry.UserObject.GetComponent<ScriptedAi>().Definition = aiDefinition) : null);
                if (!entry.IsAi) {
                    // Uses the Value of the player's statistic named Skill Rating, which drives
                    // the rating rule in AddAi.
                    AiRequest.PlayerMmr = entry.Player.PlayerStatistics.list.DJFirst(s => s.StatisticName, "Skill Rating").Value.Value;
                    GameModeSync sync = Singletons.Get<GameModeSync>();
                    // aiRequested catches an AddAi call that came before any human was validated.
                    if (aiRequested || AiRequest.Deck >= 0 || sync.IsTutorial() || sync.GameMode == campaignGameMode) {
                        AddAi();
                    }
                }
            };
        }

        // The AI opponent, for a mode that plays one, a player's request of an AI deck or the matchmaker's: its record is the
        // player's own (title data, levels) under the AI's id, with the requested AI deck of the title, else the scripted AI's
        // deck, else the title's strongest AI deck for the player's rating
        public void AddAi() {
            // Set before the checks, so a call that returns early is still remembered by the
            // validation handler in Awake.
            aiRequested = true;
            PlayFabPlayers.PlayerEntry opponent = Singletons.Get<PlayFabPlayers>().GetPlayer(p => !p.IsAi);
            if (aiAdded || opponent == null) {
                // Asked for before any player joined: it comes with the first
                return;
            }
            // From here on, every later call returns at once, so one loader adds at most one AI.
            aiAdded = true;

            var request = new GetTitleDataRequest { Keys = new List<string> { "AIDecks" } };
            PlayFabServerAPI.GetTitleData(request, titleData => {
                var decks = JsonWrapper.DeserializeObject<AiDeckDefinition[]>(titleData.Data["AIDecks"]);
                // Worked choice with decks whose minimums are 0, 1000 and 2000 in that order: Deck
                // 1 picks the second deck. Deck 5 or -1 with no tutorial deck and a rating of 1500
                // picks the last deck at or below 1500, which is again the second. Last goes by
                // array order and throws if no minimum is at or below the rating.
                string[] towers = AiRequest.Deck >= 0 && AiRequest.Deck < decks.Length ? decks[AiRequest.Deck].Towers
                    : aiDefinition.TutorialDeck != null ? aiDefinition.TutorialDeck.Ids.Select(id => id.Id).ToArray()
                    : decks.Last(d => d.MinimumMmr <= AiRequest.PlayerMmr).Towers;

                Singletons.Get<ServerPlayerLoader>().LoadPlayer(opponent.PlayFabId, player => {
                    player.AccountInfo.PlayFabId = AiPlayFabId;
                    player.UserReadOnlyData.Decks.Value.list = new[] {
                        new EntityDeck { Entities = new DirtyArray<DString> { list = towers.Select(t => DString.New(t)).ToArray() } }
                    };
                    player.UserReadOnlyData.SelectedDeck.Value.value = 0;
                    // Adds an inventory item for each tower the record lacks. A tower listed twice
                    // and not owned is added twice, because the check reads the inventory as it
                    // was before this step.
                    player.UserInventory.list = player.UserInventory.list
                        .Concat(towers.Where(t => player.UserInventory.list.All(i => i.ItemId != t)).Select(EntityItem.New)).ToArray();
                    LogInfo("AI opponent with %", string.Join(", ", towers));
                    RandomMapSelector maps = Singletons.TryGet<RandomMapSelector>();
                    if (maps != null) {
                        maps.Request(string.Empty);
                    }
                    authenticator.AddPlayer(new PlayFabPlayers.PlayerEntry(AiPlayFabId, player, null, true));
                }, error => LogError("No record for the AI: %", error.ErrorMessage));
            }, error => LogError("No AI decks: %", error.ErrorMessage));
        }

        private void OnDestroy() {
            if (!App.Closing) {
                Singletons.Remove<BattleDataLoader>();
                // GameDataCache is removed only when this loader built one, which happens once at
                // least one player has been loaded.
                if (dataCache != null) {
                    Singletons.Remove<GameDataCache>();
                }
            }
        }

        // The match's data: the game's stats (the mode's own, else the default), each player's battle stats under them, and the
        // player's deck, whose entities get their prefabs and their stats at the player's levels
        public void LoadBattleDataForPlayer(PlayFabPlayers.PlayerEntry entry) {
            // Built for the first player and reused for the rest, so the stats text is parsed once
            // per loader: the mode's GameStats if set, else gameStatsJson.
            if (dataCache == null) {
                GameMode mode = Singletons.Get<GameModeSync>().GameMode;
                TextAsset stats = mode.GameStats != null ? mode.GameStats : gameStatsJson;
                dataCache = new GameDataCache(new Dictionary<string, PlayerData>(),
                    new StatCollection(JsonWrapper.DeserializeObject<Dictionary<string, float>>(stats.text), null));
            }

            var data = new PlayerData(entry, dataCache.Stats);
            // Keyed by PlayFab id, so a second load for the same id replaces the earlier data; the
            // AI's data sits under AiPlayFabId.
            dataCache.Players[entry.PlayFabId] = data;
            Singletons.Get<EntityDB>().LoadPlayerBattleDeck(entry, data.Stats);
        }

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

        /// <summary>
        /// Blends every public numeric field between the two tiers by mmrInterp, which Mathf.Lerp
        /// clamps to 0..1. Int fields are truncated: ShipLevel 1 and 4 at 0.5 give 2.5, stored as
        /// 2. Numeric fields must be float or int, because the values are unboxed as one of those.
        /// </summary>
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
        /// <summary>
        /// Lowest rating at which AddAi's rating rule may pick this deck.
        /// </summary>
        public int MinimumMmr;
        public string[] Towers;
    }
}

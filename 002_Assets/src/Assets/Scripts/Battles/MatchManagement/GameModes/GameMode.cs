/*
 * Data asset describing one game mode, created from the Data menu: GameModeSync finds a mode by
 * its Id, MatchStarter spawns its Prefabs and GameLoadingMessage shows its LoadingMessageId.
 */
using Assets.External.Localization.Scripts.Localization.Data;
using Assets.Scripts.Utilities;
using UnityEngine;

namespace Assets.Scripts.Battles.MatchManagement.GameModes
{
    [CreateAssetMenu(menuName = "Data/Game Mode")]
    public class GameMode : DJScriptableObject
    {
        /// <summary>
        /// Key matched by GameModeSync.Set; with duplicate ids the first listed mode wins.
        /// </summary>
        public string Id;
        public int Players;
        public PrefabSpawnEntry[] Prefabs;
        public ContentId LoadingMessageId;
        public bool EnabledAnalytics;
        public TextAsset GameStats;
        public bool SupportsReconnecting;
        public bool SupportsCanceling;
        public bool DoCardCycling;
        public bool InstantlyLoadAssetBundles;
        public bool RequireAllAssetsDownloaded;
        public bool AllowMapSelection;
        public bool GenerateAiName;
        public bool EnableChat;
    }
}

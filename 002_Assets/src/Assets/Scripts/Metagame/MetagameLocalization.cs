/*
 * Keeps a single persistent object that feeds localization placeholders from the loaded player.
 * The placeholders cover display name, level, next-level XP, skill rating and both currencies.
 * Start drops any earlier registrations for these ids and registers fresh ones from
 * ClientPlayerLoader.Player. OnDestroy removes them again unless the app is closing.
 */
using Assets.External.Localization.Scripts.Localization.Core;
using Assets.External.Localization.Scripts.Localization.Data;
using Assets.Scripts.Battles;
using Assets.Scripts.Utilities;
using Assets.Scripts.Utilities.Extensions;
using RalneVia;
using HeliumMetagame.DataModels;
using HeliumMetagame.Systems;
using HeliumMetagame.Util;
using UnityEngine;

namespace Assets.Scripts.Metagame
{
    public class MetagameLocalization : DJBehaviour
    {
        private static MetagameLocalization instance;

        [SerializeField] private PlaceholderId playerNameId;
        [SerializeField] private PlaceholderId playerMmrId;
        [SerializeField] private PlaceholderId playerLevelId;
        [SerializeField] private PlaceholderId playerCurrentXpId;
        [SerializeField] private PlaceholderId playerNextLevelXpId;
        [SerializeField] private PlaceholderId playerFreeBuildersId;
        [SerializeField] private PlaceholderId playerMaxBuildersId;
        [SerializeField] private PlaceholderId playerSoftCurrencyId;
        [SerializeField] private PlaceholderId playerPremiumCurrencyId;

        [SingletonRef] private LocalizationManager localization;

        protected override void Awake()
        {
            // A second copy is destroyed before base.Awake runs, and the first copy survives scene
            // loads through DontDestroyOnLoad.
            if (instance != null)
            {
                Destroy(gameObject);
                return;
            }

            base.Awake();

            instance = this;
            DontDestroyOnLoad(gameObject);
        }

        private void Start()
        {
            // Clearing first means re-running Start leaves one registration per id.
            Unregister();

            var player = ClientPlayerLoader.Player;

            // Only the name is passed as a lambda, so it is read each time the replacement is
            // used. The other replacements get whatever their expression yields once, here at
            // Start.
            localization.RegisterReplacement(playerNameId,
                (() => player.AccountInfo.TitleInfo.DisplayName)
            );

            // Looks up the statistic whose StatisticName is "Level"; "Skill Rating" below is
            // looked up the same way for the MMR placeholder.
            localization.RegisterReplacement(playerLevelId,
                player.PlayerStatistics.list.DJFirst(e => e.StatisticName, "Level").Value
            );
            
            localization.RegisterReplacement(playerNextLevelXpId,
                PlayerLevelingSystem.Instance.RelativeNextXP
            );
            
            localization.RegisterReplacement(playerMmrId,
                player.PlayerStatistics.list.DJFirst(e => e.StatisticName, "Skill Rating").Value
            );

            localization.RegisterReplacement(playerSoftCurrencyId,
                player.SoftCurrency
            );
            
            localization.RegisterReplacement(playerPremiumCurrencyId,
                player.PremiumCurrency
            );
        }

        private void Unregister()
        {
            localization.UnregisterReplacement(playerNameId);
            localization.UnregisterReplacement(playerLevelId);
            localization.UnregisterReplacement(playerFreeBuildersId);
            localization.UnregisterReplacement(playerMaxBuildersId);
            localization.UnregisterReplacement(playerNextLevelXpId);
            localization.UnregisterReplacement(playerMmrId);
            localization.UnregisterReplacement(playerSoftCurrencyId);
            localization.UnregisterReplacement(playerPremiumCurrencyId);
        }

        private void OnDestroy()
        {
            // The bool test on localization is false once the manager is gone or destroyed, so
            // nothing is unregistered on a missing manager.
            if (!App.Closing && localization)
            {
                Unregister();
            }
        }
    }
}

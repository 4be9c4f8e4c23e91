/*
 * Keeps an entity's level in a network-synced field and shows it in the level text of the entity's
 * health bar. On the server, the level is read from the player's entity data in EntityDB when the
 * PlayerID entry is set. On clients, the SyncVar hook and OnStartClient push it into the text's
 * Dynamic placeholder. Bootstrap, on clients, takes the text from the health bar object named by
 * healthBar and also decides whether the badge shows and whether the bar is forced visible.
 */
using System.Collections.Generic;
using Assets.External.Localization.Scripts.Localization.Components;
using Assets.External.Localization.Scripts.Localization.Core;
using Assets.External.Localization.Scripts.Localization.Data;
using Assets.Scripts.Battles.Entities;
using Assets.Scripts.Battles.Entities.Bootstrapping;
using Assets.Scripts.Battles.Entities.Bootstrapping.Data;
using Assets.Scripts.Battles.Entities.Data;
using Assets.Scripts.Battles.Players;
using static Assets.Scripts.PlayFab.PlayFabPlayers;
using RalneVia;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;

namespace Assets.Scripts.Battles.Towers.Display
{
    public class LevelIndicator : DJNetworkBehaviour, IBootstrappable
    {
        [SerializeField] private BootstrapId healthBar;
        [SerializeField] private bool alwaysShowHealthBar;
        [SerializeField] private bool showLevelIndicator = true;

        [ComponentRef] private EntityReference entityReference;
        [ComponentRef] private PlayerID playerId;

        private TextMeshPro levelText;

        [SingletonRef] private LocalizationManager localizationManager;
        [SingletonRef] private EntityDB entityDatabase;

        /// <summary>
        /// Changes from the server reach clients through the hook, and OnStartClient applies the
        /// value received at spawn.
        /// </summary>
        [SyncVar(hook = nameof(OnLevelSet))] private int level;

        public void Bootstrap(Bootstrapper boot)
        {
            if (NetworkClient.active)
            {
                // levelText is only set inside this callback, and OnLevelSet dereferences it, so
                // that method relies on this having run first.
                boot.Depend(healthBar, healthBarObject =>
                {
                    var healthBaR = healthBarObject.GetComponent<HealthBarDisplay>();
                    healthBaR.LevelRoot.SetActive(showLevelIndicator);
                    if (alwaysShowHealthBar)
                    {
                        healthBaR.EnableHealthBar();
                    }

                    levelText = healthBaR.LevelText;
                });
            }
        }

        protected override void Awake()
        {
            base.Awake();
            if (NetworkServer.active)
            {
                playerId.OnPlayerEntrySet.Event += OnPlayerEntrySet;
            }
        }

        private void OnDestroy()
        {
            // Skipped during app shutdown; otherwise it mirrors the server-only subscription made
            // in Awake.
            if (!App.Closing && NetworkServer.active)
            {
                playerId.OnPlayerEntrySet.Event -= OnPlayerEntrySet;
            }
        }

        public override void OnStartClient()
        {
            OnLevelSet(level);
        }

        private void OnPlayerEntrySet(PlayerEntry entry)
        {
            Entity playerEntity = null;
            Dictionary<string, Entity> playerEntities = null;
            // Two-step lookup: player ID to that player's entities, then this entity's Unity ID to
            // its Entity. A miss at either step leaves level unchanged.
            entityDatabase.PlayerEntities.TryGetValue(playerId.ID, out playerEntities);
            playerEntities?.TryGetValue(entityReference.UnityID.Id, out playerEntity);

            if (playerEntity != null)
            {
                // Assigning the SyncVar on the server sends the new level to clients, whose hook
                // then updates the text.
                level = playerEntity.PlayerData.CustomData.Level.Value;
            }
        }
        
        public void OnLevelSet(int lvl)
        {
            // With a SyncVar hook the field is not assigned automatically on clients, so the hook
            // stores it.
            level = lvl;

            var displayString = localizationManager.GetLocalizedStringFromNumber(level, "N0");
            // Only the placeholder source is replaced and no refresh is requested here, so the
            // visible text changes at the setter's next localization update.
            levelText.gameObject.GetComponent<LocalizedTextSetter>().LocalPlaceholderMap[PlaceholderId.Dynamic] =
                    () => displayString;
        }
    }
}

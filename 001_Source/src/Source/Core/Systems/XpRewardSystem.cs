/*
 * Grants player XP when an inventory item's level changes. It subscribes to the Level of every
 * current item and to inventory additions. On each level change it adds the item's UpgradeXP for
 * the new level to the XP statistic and raises OnXpRewarded with the item ID and the amount.
 */
using System;

using HeliumMetagame.DataModels;
using HeliumMetagame.Util;

namespace HeliumMetagame.Systems
{
    public class XpRewardSystem : MetagameSystem
    {
        Player lastPlayer = null;
        /// <summary>
        /// Points at the most recently constructed instance.
        /// </summary>
        public static XpRewardSystem Instance { get; private set; }

        public Event2<string, int> OnXpRewarded = new Event2<string, int>();

        public XpRewardSystem() { Instance = this; }

        public override void UpdatePlayer(Player newPlayer)
        {
            // Cache if player was not updated
            if (newPlayer == lastPlayer)
            {
                return;
            }

            lastPlayer = newPlayer;

            // Each assertion throws on failure, so a single item with no custom data or no level
            // stops the setup loop.
            foreach (var instance in newPlayer.UserInventory.GetAll())
            {
                Logger.Assert(instance != null, "Instance can't be nul");
                Logger.Assert(instance.CustomData != null, "Data can't be nul");
                Logger.Assert(instance.CustomData.Level != null, "Level can't be nul");
                Logger.Assert(instance.CustomData.Level.OnChangedValue != null, "Subject can't be nul");
                Subscribe(instance, newPlayer);
            }

            newPlayer.UserInventory.OnChangedValue.Add(evt =>
            {
                if (evt.Type == CollectionEvent.Add)
                    Subscribe(evt.Value, newPlayer);
            }, this);
        }

        void Subscribe(EntityItem entity, Player newPlayer)
        {
            var id = entity.ItemId;
            entity.CustomData.Level.OnChangedValue.Add(l => OnUpgrade(newPlayer, l, id), this);
        }

        void OnUpgrade(Player player, int newLevel, string itemId)
        {
            var stats = player.TitleData.EntityStats[itemId];
            if (!stats.ContainsKey("UpgradeXP"))
                return;

            // Math.Round rounds halves to even, so 2.5 XP gives 2 and 3.5 gives 4. Items without
            // UpgradeXP have already returned and grant nothing.
            var xpGain = MathI.Round(stats.ByLevel("UpgradeXP", newLevel));

            player.PlayerStatistics.GetValueByName("XP").Add(xpGain);

            OnXpRewarded.Invoke(itemId, xpGain);
        }
    }
}

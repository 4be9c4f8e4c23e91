/*
 * Raises the player's Level statistic when XP crosses thresholds in the title's PlayerLevels, and
 * upgrades the ship building by one level for each player level gained. It also keeps XP progress
 * relative to the current level in two dirty integers for display. UpdatePlayer must run first,
 * because it caches the Level value and subscribes to XP changes.
 */
using System.Linq;

using HeliumMetagame.Util;
using HeliumMetagame.DataModels;

namespace HeliumMetagame.Systems
{
    public class PlayerLevelingSystem : MetagameSystem
    {
        Player player;
        DInt level;

        public static PlayerLevelingSystem Instance { get; private set; }

        // We follow the naming conventions for Xp used in the UI
        // We also know both at the same time, and only need to calculate once
        // Thus, we can save server resources
        public DInt RelativeNextXP { get; private set; }
        public DInt RelativeCurrentXP { get; private set; }

        public PlayerLevelingSystem() { Instance = this; }

        public override void UpdatePlayer(Player newPlayer)
        {
            if (player == newPlayer) return;

            player = newPlayer;
            level = player.PlayerStatistics.GetValueByName("Level");
            var XP = player.PlayerStatistics.GetValueByName("XP");

            XP.OnChangedValue.Add(OnXpChange, this);

            // New objects are made for each player, so references taken before a player switch
            // stop updating.
            RelativeNextXP = new DInt();
            RelativeCurrentXP = new DInt();

            UpdateNextLevelXP();
        }

        void OnXpChange(int xp)
        {
            var levels = player.TitleData.PlayerLevels;
            // PlayerLevels[L].MinimumXP is the XP needed to leave level L. With thresholds 0, 100
            // and 250, a player at level 1 with 260 XP is raised to level 2, then to 3, and the
            // loop stops at the table length.
            while (level.Value < levels.Length && xp >= levels[level.Value].MinimumXP)
            {
                level.Add(1);

                UpgradeShip(player);
            }

            UpdateNextLevelXP();
        }

        void UpgradeShip(Player player)
        {
            var shipStats = player.TitleData.EntityStats["ship-building"];

            var costs = shipStats["UpgradeCost"];
            var maxShipLevel = costs.Length;

            // First throws if the inventory has no ship-building item.
            var shipInstance = player.UserInventory.list.First(i => i.ItemId == "ship-building");
            var shipLevel = shipInstance.CustomData.Level;
            // Levels start at 1, but arrays start at 0
            if (shipLevel.Value < maxShipLevel)
            {
                Logger.LogInfo("Upgrading ship with the player's level to " + (shipLevel.Value + 1));
                shipLevel.Add(1);
            }
            else
            {
                Logger.LogInfo("Ship is at the max level (" + maxShipLevel + ") so not upgrading it with the player's level.");
            }
        }

        void UpdateNextLevelXP()
        {
            var levels = player.TitleData.PlayerLevels;
            int currNextLevelXP, currLevelXP;

            int xp = player.PlayerStatistics.GetValueByName("XP").Value;

            // At or past the last level, both bounds equal the top threshold, so RelativeNextXP is
            // 0. Otherwise, at level 2 with 180 XP and thresholds 0, 100 and 250, the two values
            // are 150 and 80.
            if (level.Value >= levels.Length)
            {
                currLevelXP = levels[level.Value - 1].MinimumXP;
                currNextLevelXP = currLevelXP;
            }
            else
            {
                if (level.Value > 1) currLevelXP = levels[level.Value - 1].MinimumXP;
                else currLevelXP = 0;

                currNextLevelXP = levels[level.Value].MinimumXP;
            }

            RelativeNextXP.Set(currNextLevelXP - currLevelXP);
            RelativeCurrentXP.Set(xp - currLevelXP);
        }
    }
}

/*
 * Redeems accumulated planet crate progress. When PlanetCrateProgress has reached the configured
 * PlanetCrateWinRequirement, Execute deducts the requirement, adds a "PlanetCrate" item with
 * variant "1" to the inventory, and returns an empty string. Otherwise it returns an error message
 * and changes nothing.
 */
using HeliumMetagame.DataModels;
using HeliumMetagame.Util;

namespace HeliumMetagame.Actions
{
    public class PlanetCrateAction : MetagameAction
    {
        public PlanetCrateAction()
        {

        }
        public PlanetCrateAction(PlanetCrateAction data)
        {
            Setup(data);
        }

        public override string Execute(Player player)
        {
            int crateProgress = player.UserReadOnlyData.PlanetCrateProgress.Value.Value;
            int crateProgressMax = player.TitleData.Config.PlanetCrateWinRequirement;

            Logger.LogInfo("progress: " + crateProgress + " max: " + crateProgressMax);

            if (crateProgress >= crateProgressMax)
            {
                Logger.LogInfo("giving crate and resetting progress");
                // Subtracting keeps the surplus. For example, progress 14 with a requirement of 10
                // leaves 4 toward the next crate.
                player.UserReadOnlyData.PlanetCrateProgress.Value.Set(crateProgress - crateProgressMax);

                EntityItem newItem = EntityItem.New("PlanetCrate");
                newItem.CustomData.Variant.Set("1");
                player.UserInventory.Add(newItem);
                return string.Empty;
            }

            return "Player didn't have enough wins yet.";
        }

        public override DataCategory[] DataCategories
        {
            get
            {
                return new DataCategory[]
                {

                };
            }
        }
    }
}

/*
 * Hands out a timed "SilverCrate" with variant "1". Execute compares the current time from
 * TimeUtil.GetTime() with the stored NextSupplyCrateTimeSeconds. Once that time has passed, it
 * schedules the next crate SupplyCrateIntervalHours later and adds the crate to the inventory.
 */
using HeliumMetagame.DataModels;
using HeliumMetagame.Util;

namespace HeliumMetagame.Actions
{
    public class SupplyCrateAction : MetagameAction
    {
        public const int HoursToSeconds = 3600;

        public SupplyCrateAction()
        {

        }
        public SupplyCrateAction(SupplyCrateAction data)
        {
            Setup(data);
        }

        public override string Execute(Player player)
        {
            long       nextTimeAllowedOpeningCrateSeconds = player.UserReadOnlyData.NextSupplyCrateTimeSeconds.Value.Value;

            int currentTimeInSeconds = TimeUtil.GetTime();
            long timeDifferenceForSupplyCrateInSeconds = currentTimeInSeconds - nextTimeAllowedOpeningCrateSeconds;

            // The check is strict, so calling exactly at the scheduled second is still refused.
            if (timeDifferenceForSupplyCrateInSeconds > 0)
            {
                // For example, an interval of 4 hours gives 4 × 3600 = 14400 seconds.
                int secondsToAdd = player.TitleData.Config.SupplyCrateIntervalHours * HoursToSeconds;
                // The next time is counted from now, not from the previous schedule, so a late
                // claim pushes the following one later.
                int nextTimeAllowedOpeningCrateInSeconds = currentTimeInSeconds + secondsToAdd;
                player.UserReadOnlyData.NextSupplyCrateTimeSeconds.Value.Set(nextTimeAllowedOpeningCrateInSeconds);

                EntityItem newItem = EntityItem.New("SilverCrate");
                newItem.CustomData.Variant.Set("1");
                player.UserInventory.Add(newItem);
                return string.Empty;
            }

            return "Supply chest time interval has not been passed yet.";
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

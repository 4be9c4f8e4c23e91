/*
 * Developer-only action that looks up one player statistic by name and sets it to a fixed value.
 * The copy constructor runs Setup before copying key and value. Non-developers get an error text
 * back, and an empty string means success.
 */
using HeliumMetagame.DataModels;
using HeliumMetagame.Util;

namespace HeliumMetagame.Actions.DevActions {
    public class StatisticsChangeAction : MetagameAction {
        public string key;
        public int value;

        public StatisticsChangeAction(string key, int value) {
            this.key = key;
            this.value = value;
        }

        public StatisticsChangeAction(StatisticsChangeAction data) {
            Setup(data);
            this.key = data.key;
            this.value = data.value;
        }

        public override string Execute(Player player)
        {
            if(!player.UserReadOnlyData.DevOptions.Value.IsDev)
                return "Non-developer attempted to override statistics D:<";

            // The lookup goes through StatGetter by name, and the returned counter is changed in
            // place.
            DInt stat = StatGetter.GetByName(player.PlayerStatistics, key).Value;
            stat.Set(value);

            return string.Empty;
        }
        
        public override DataCategory[] DataCategories => new DataCategory[0];
    }
}

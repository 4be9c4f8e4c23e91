/*
 * Extension methods that find a player statistic by exact name with a linear scan. They return the
 * first match, or null when nothing matches, for either the statistic or its value.
 */
namespace HeliumMetagame.Util
{
    using DataModels;

    public static class StatGetter
    {
        public static PlayerStatistic GetByName(this DirtyArray<PlayerStatistic> stats, string name)
        {
            foreach (var stat in stats.GetAll())
            {
                if (stat.StatisticName == name)
                    return stat;
            }
            return null;
        }

        public static DInt GetValueByName(this DirtyArray<PlayerStatistic> stats, string name)
        {
            var stat = stats.GetByName(name);
            return stat != null ? stat.Value : null;
        }
    }
}

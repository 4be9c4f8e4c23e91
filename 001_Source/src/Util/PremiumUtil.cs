/*
 * Prices skipped time in premium currency by rounding minutes up to whole intervals: 600 seconds
 * with 15-minute intervals at 2 each costs 2.
 */
namespace HeliumMetagame.Util
{
    using DataModels;

    public class PremiumUtil
    {
        public static int BuyTime(Player player, double seconds)
        {
            double minutes = seconds / 60;
            int interval = player.TitleData.Config.TimeBuyInterval;
            int perInterval = player.TitleData.Config.TimeBuyPremiumPerInterval;
            return MathI.Ceiling(minutes / interval) * perInterval;
        }
    }
}

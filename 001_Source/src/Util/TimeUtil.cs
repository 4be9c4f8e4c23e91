using System;

using HeliumMetagame.DataModels;

namespace HeliumMetagame.Util
{
    public static class TimeUtil
    {
        /// <summary>
        /// int.MinValue marks that no server time has been received yet.
        /// </summary>
        static int serverTime = int.MinValue;
        static int lastServerSyncUTC = 0;

        public static bool TimeIsApproximately(Player player, int time)
        {
            // The window is exclusive: with ActionSendInterval 60, a time 89 seconds off passes
            // and one 90 seconds off fails.
            return MathI.Abs(time - GetTime()) < player.TitleData.Config.ActionSendInterval + 30;
        }

        public static int GetTime()
        {
            if (serverTime == int.MinValue) // When the player load, the action system may request the time before the server has received it
            {
                // If this happens, the time will return the local time
                return GetLocalUTCNow();
            }
            else
            {
                // How many seconds since the last server sync
                var delta = GetLocalUTCNow() - lastServerSyncUTC;

                // The last correct server time + delta = now (in server time)
                return serverTime + delta;
            }
        }

        /// <summary>
        /// Records the local clock at sync so GetTime can add the local seconds elapsed since then.
        /// </summary>
        public static void SetServerTime(int serverUTCseconds)
        {
            serverTime = serverUTCseconds;
            lastServerSyncUTC = GetLocalUTCNow();
        }

        public static int GetLocalUTCNow()
        {
            return GetLocalUTCNow(DateTime.UtcNow);
        }

        /// <summary>
        /// Seconds since 1970 UTC as an int. The time should be UTC, since DateTime subtraction
        /// ignores Kind.
        /// </summary>
        public static int GetLocalUTCNow(DateTime time)
        {
            var ticks = (time - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).Ticks;
            // 10e6 is 10,000,000, the tick count per second. 15,000,000 ticks is 1.5, which rounds
            // to 2 seconds.
            return MathI.Round(ticks / 10e6); // ticks aren't seconds, but tenths of microseconds
        }
    }
}

namespace Assets.Scripts.Utilities
{
    public static class DJTimeUtil
    {
        /// <summary>Splits a number of seconds into whole hours, minutes and seconds (negative counts as zero).</summary>
        public static HoursMinutesSeconds GetHMSFromSeconds(long seconds)
        {
            if (seconds < 0)
                seconds = 0;
            return new HoursMinutesSeconds
            {
                Hours = (int)(seconds / 3600),
                Minutes = (int)(seconds / 60 % 60),
                Seconds = (int)(seconds % 60)
            };
        }
    }
}

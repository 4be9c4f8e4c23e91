using RalneVia.DJLogging;

namespace Assets.Scripts.Utilities.Extensions
{
    public static class StringExtensions
    {
        /// <summary>
        /// Replaces each '%' of the string with the next argument, as the log messages do.
        /// </summary>
        public static string Format(this string format, params object[] args)
        {
            // Uses the log formatter's '%' markers, not string.Format's {0} style.
            return LogFormatter.Format(format, args);
        }
    }
}

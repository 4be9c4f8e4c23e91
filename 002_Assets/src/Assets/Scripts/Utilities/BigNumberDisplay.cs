/*
 * Shortens long integers into a short string with a suffix such as K, M, B or T.
 */
using UnityEngine;

namespace Assets.Scripts.Utilities
{
    public static class BigNumberDisplay
    {
        /// <summary>
        /// The first entry only fills index zero, so that level 1 maps to K.
        /// </summary>
        private static readonly string[] graduations = { "Unused", "K", "M", "B", "T" };

        /// <summary>
        /// Example: for 12345 the length is 5, which reaches roundAtDigits 4. exceededDigits is 4,
        /// rounded down to 3, which gives level 1, "K". That leaves 2 leading digits and 2 rounded
        /// digits, so the result is "12.34K". A minus sign counts as a digit, so -1234 gives
        /// "-1.23K".
        /// </summary>
        public static string Display(long value, int roundAtDigits = 4, int roundToDigits = 2, string separator = "",
            bool forceSign = false)
        {
            var valueString = value.ToString();

            if (valueString.Length < roundAtDigits)
            {
                return valueString;
            }

            var exceededDigits = valueString.Length - 1;

            exceededDigits -= exceededDigits % 3;
            var graduationLevel = exceededDigits / 3;

            var suffix = string.Empty;

            if (graduationLevel < graduations.Length)
            {
                suffix = graduations[graduationLevel];
            }
            else
            {
                graduationLevel -= graduations.Length;
                // Past "T", the levels continue with doubled letters, so level 5 gives "AA" and
                // level 6 gives "BB".
                suffix = graduationLevel < 26
                    ? new string((char)('A' + graduationLevel), 2)
                    : $"e+{exceededDigits}";
            }

            var digits = valueString.Length - exceededDigits;

            // Caps the decimals at the number of digits left after the leading part.
            roundToDigits = Mathf.Min(roundToDigits, valueString.Length - digits);

            string small = valueString.Substring(0, digits);
            string round = valueString.Substring(digits, roundToDigits);

            if (round.Length > 0)
            {
                round = "." + round;
            }

            var sign = forceSign && value > 0 ? "+" : string.Empty;

            return sign + small + round + separator + suffix;
        }
    }
}

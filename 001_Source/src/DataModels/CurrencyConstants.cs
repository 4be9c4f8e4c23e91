/*
 * Names the currency codes the game uses and checks whether a given code is one of them.
 */
using System;
using System.Linq;

namespace HeliumMetagame.DataModels
{
    public class CurrencyConstants
    {
        /// <summary>
        /// PR and SO each have two alias constants, and AllCodes lists each code once.
        /// </summary>
        public const string PremiumCurrencyCurrencyCode = "PR"; // Gems
        public const string GemCurrencyCurrencyCode = "PR"; // Gems
        public const string SoftCurrencyCurrencyCode = "SO"; // Gold
        public const string GoldCurrencyCurrencyCode = "SO"; // Gold
        public const string AlienScienceCurrencyCode = "AS";
        public const string BioScienceCurrencyCode = "BS";
        public const string DarkScienceCurrencyCode = "DS";
        public const string RoboticScienceCurrencyCode = "RS";

        private static string[] AllCodes = new string[]
        {
            PremiumCurrencyCurrencyCode,
            SoftCurrencyCurrencyCode,
            AlienScienceCurrencyCode,
            BioScienceCurrencyCode,
            DarkScienceCurrencyCode,
            RoboticScienceCurrencyCode
        };

        /// <summary>
        /// Uses an exact, case-sensitive match against AllCodes; null or unknown codes give false.
        /// </summary>
        public static bool HasCurrencyCode(string currencyCode) => AllCodes.Contains(currencyCode);
    }
}

/*
 * Converts the player's premium "PR" balance into another currency. Execute rejects an unknown
 * CurrencyCode and asks ConversionRate for the premium price of RequiredNumberOfCurrency units. If
 * the balance covers that price, it debits "PR" and credits the target currency. It returns an
 * empty string on success and an error message otherwise.
 */
using HeliumMetagame.DataModels;
using HeliumMetagame.Util;

namespace HeliumMetagame.Actions
{
    public class ConversionAction : MetagameAction
    {
        public string CurrencyCode;
        public int RequiredNumberOfCurrency;
        //------------------------------

        public ConversionAction(string currencyCode, int requiredNumberOfCurrency)
        {
            CurrencyCode = currencyCode;
            RequiredNumberOfCurrency = requiredNumberOfCurrency;
        }

        public ConversionAction(ConversionAction data)
        {
            Setup(data);
            CurrencyCode = data.CurrencyCode;
            RequiredNumberOfCurrency = data.RequiredNumberOfCurrency;
        }

        public override string Execute(Player player)
        {
            // This is read before the currency code is validated, so the "PR" entry is fetched
            // even when the request is rejected.
            DInt currency = player.UserVirtualCurrency.Get("PR");
            if (!CurrencyConstants.HasCurrencyCode(CurrencyCode))
            {
                return "Passed in a invalid currency code.";
            }

            // The price depends on the player as well as on the code and amount, so the same
            // request can cost different players different amounts.
            var numPremiumCurrency = ConversionRate.GetRequiredNumberOfGems(player, CurrencyCode, RequiredNumberOfCurrency);
            if (currency.Value < numPremiumCurrency)
            {
                return "User did not have enough gems for the conversion.";
            }
            else
            {
                // The debit happens before the credit, and both happen only after the balance
                // check has passed.
                player.UserVirtualCurrency.Get("PR").Subtract(numPremiumCurrency);
                player.UserVirtualCurrency.Get(CurrencyCode).Add(RequiredNumberOfCurrency);
                return string.Empty;
            }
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

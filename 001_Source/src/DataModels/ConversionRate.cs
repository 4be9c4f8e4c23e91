/*
 * Works out how many gems cover a required amount of some currency, using tiered rates from the
 * title config, and copies those tier definitions. Each tier has an upper bound and a rate.
 */
using HeliumMetagame.Util;

namespace HeliumMetagame.DataModels
{
    public static class ConversionRate
    {
        public static int GetRequiredNumberOfGems(Player player, string currencyCode, int requiredFunding)
        {
            int number = 0;

            var tiers = player.TitleData.Config.ConversionRate[currencyCode].CurrencyDefinitions;

            // Takes the first tier whose Max is at least requiredFunding, or the last tier if none
            // fits, and rounds requiredFunding / Rate up. With tiers {Max 100, Rate 10} and {Max
            // 1000, Rate 20}, 150 gives 7.5, so 8 gems; 5000 falls through to the last tier and
            // gives 250. An empty tier list returns 0.
            for (int i = 0; i < tiers.Length; i++)
            {
                var tier = tiers[i];
                if (requiredFunding <= tier.Max || (i == tiers.Length - 1))
                {
                    number = MathI.Ceiling(requiredFunding / tier.Rate);
                    break;
                }
            }

            return number;
        }
    }

    public class ConversionDefinition
    {
        public ConversionTier[] CurrencyDefinitions;

        public void Clone(ConversionDefinition data)
        {
            CurrencyDefinitions = new ConversionTier[data.CurrencyDefinitions.Length];
            
            for (int i = 0; i < data.CurrencyDefinitions.Length; i++)
            {
                CurrencyDefinitions[i] = ConversionTier.New(data.CurrencyDefinitions[i]);
            }
        }
        
        public static ConversionDefinition New(object data)
        {
            var n = new ConversionDefinition();
            n.Clone((ConversionDefinition)data);
            return n;
        }
    }

    public class ConversionTier
    {
        public int Max;
        public float Rate;

        public void Clone(ConversionTier data)
        {
            Max = data.Max;
            Rate = data.Rate;
        }

        public static ConversionTier New(ConversionTier data)
        {
            var n = new ConversionTier();
            n.Clone(data);
            return n;
        }
    }
}

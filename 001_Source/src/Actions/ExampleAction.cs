/*
 * Adds Currency to the player's soft currency ("SO", reached through Player.SoftCurrency), but
 * only when the DevOptions IsDev flag in the player's read-only data is set; any other player gets
 * an error message.
 */
using HeliumMetagame.DataModels;
using HeliumMetagame.Util;

namespace HeliumMetagame.Actions
{
    public class ExampleAction : MetagameAction
    {
        public int Currency;

        public ExampleAction(int currency)
        {
            Currency = currency;
        }

        public ExampleAction(ExampleAction data)
        {
            Setup(data);
            Currency = data.Currency;
        }

        public override string Execute(Player player)
        {
            if (!(player.UserReadOnlyData.DevOptions.Value.IsDev))
            {
                return "Player was not a developer!";
            }

            // Nothing is checked on the amount, so a negative Currency lowers the balance.
            player.SoftCurrency.Add(Currency);
            return string.Empty;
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

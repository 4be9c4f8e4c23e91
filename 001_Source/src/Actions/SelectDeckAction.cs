/*
 * Stores which deck the player has selected. Execute accepts only an index from 0 up to one less
 * than the number of decks, then writes it to SelectedDeck.
 */
using HeliumMetagame.DataModels;
using HeliumMetagame.Util;

namespace HeliumMetagame.Actions
{
    public class SelectDeckAction : MetagameAction
    {
        public int deck;

        public SelectDeckAction(int deck)
        {
            this.deck = deck;
        }

        public SelectDeckAction(SelectDeckAction data)
        {
            Setup(data);
            deck = data.deck;
        }

        public override string Execute(Player player)
        {
            // For example, with three decks, 0 through 2 are accepted, while -1 and 3 are
            // rejected.
            if (deck < 0 || deck >= player.UserReadOnlyData.Decks.Value.list.Length)
                return "Deck selection invalid! " + deck;

            player.UserReadOnlyData.SelectedDeck.Value.Set(deck);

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

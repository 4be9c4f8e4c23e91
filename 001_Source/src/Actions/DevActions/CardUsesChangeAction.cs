/*
 * Developer-only action that adds a number of uses to a card the player already owns. A
 * non-developer gets an error text back and nothing changes. An empty string means success, even
 * when the card was not found.
 */
using HeliumMetagame.DataModels;

namespace HeliumMetagame.Actions.DevActions {
    public class CardUsesChangeAction : MetagameAction {
        public override string Execute(Player player)
        {
            if(!player.UserReadOnlyData.DevOptions.Value.IsDev)
                return "Non-developer attempted to add "+card+" uses ("+grant+") to their inventory";
            
            EntityItem e = null;
            // The scan keeps the first item whose ItemId equals card and stops there, so any later
            // duplicate is never changed.
            foreach (EntityItem i in player.UserInventory.list) {
                if (i.ItemId == card) {
                    e = i;
                    break;
                }
            }
            //If it doesn't exist we just wont do anything
            if (e == null) {
            }
            else e.RemainingUses.Add(grant);
            return "";
        }

        public override DataCategory[] DataCategories => new DataCategory[0];
        private string card;
        private int grant;
        public CardUsesChangeAction(string card, int grant) {
            this.card = card;
            this.grant = grant;
        }
    }
}

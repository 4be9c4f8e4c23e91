using System.Linq;
using HeliumMetagame.DataModels;
using HeliumMetagame.Util;

namespace HeliumMetagame.Actions
{
    public class PurchaseDailyDealAction : MetagameAction
    {//note that this just marks the deal as purchased. Purchase recording and granting of goods should be separate from this action
        public string id;
        public int card;

        public PurchaseDailyDealAction(string id, int card)
        {
            this.id = id;
            this.card = card;
        }
        public PurchaseDailyDealAction()
        {
           
        }
        public PurchaseDailyDealAction(PurchaseDailyDealAction me)
        {
            Setup(me);
            this.id = me.id;
            this.card = me.card;
        }

        public override string Execute(Player player)
        {
            //lazy way of resetting the display if the deal is outdated
            if(id != player.UserReadOnlyData.DailyDealHistory.Value.Id.value)
            {
                // A deal id that differs from the stored one starts a new deal. Every card becomes
                // available again, then the new id is stored.
                foreach(var val in player.UserReadOnlyData.DailyDealHistory.Value.Availability.list)
                {
                    val.Set(true);
                }
                player.UserReadOnlyData.DailyDealHistory.Value.Id.Set(id);
            }
            // card must be a valid index into Availability. It marks only that card as bought and
            // grants nothing.
            player.UserReadOnlyData.DailyDealHistory.Value.Availability.list[card].Set(false);
            return "";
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

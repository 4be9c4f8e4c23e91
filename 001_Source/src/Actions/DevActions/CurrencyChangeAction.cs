/*
 * Developer-only action that sets one named virtual currency to a fixed amount through Set,
 * instead of adding to it. The copy constructor runs Setup on the source before copying type and
 * value. Non-developers get an error text back, and success returns an empty string.
 */
using HeliumMetagame.DataModels;

namespace HeliumMetagame.Actions.DevActions {
    public class CurrencyChangeAction : MetagameAction
    {
        public string type;
        public int value;
		
        public CurrencyChangeAction(string type, int value) {
            this.type = type;
            this.value = value;
        }
		
        public CurrencyChangeAction(CurrencyChangeAction data) {
            Setup(data);
            this.type = data.type;
            this.value = data.value;
        }
		
        public override string Execute(Player player)
        {
            if(!player.UserReadOnlyData.DevOptions.Value.IsDev)
                return "Non-developer attempted to override their "+type+" currency D:<";
			
            DInt current = player.UserVirtualCurrency.Get (this.type);
            current.Set (value);

            return string.Empty;
        }

        public override DataCategory[] DataCategories => new DataCategory[0];
    }

}

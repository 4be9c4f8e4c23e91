/*
 * Developer-only action that sets the player's campaign level back to zero, or returns an error
 * text for non-developers. It carries no fields, so its copy constructor only calls Setup.
 */
using HeliumMetagame.DataModels;

namespace HeliumMetagame.Actions.DevActions {
    public class ResetCampaignAction : MetagameAction
    {
        public ResetCampaignAction() {
        }
		
        public ResetCampaignAction(ResetCampaignAction data) {
            Setup(data);
        }
		
        public override string Execute(Player player)
        {
            if(!player.UserReadOnlyData.DevOptions.Value.IsDev)
                return "Non-developer attempted to reset their campaign >:O";
			player.UserReadOnlyData.CampaignLevel.Value.Set(0);
            return string.Empty;
        }
        public override DataCategory[] DataCategories => new DataCategory[0];
    }
}

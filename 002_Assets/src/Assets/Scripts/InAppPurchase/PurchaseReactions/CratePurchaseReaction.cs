/*
 * Opens the purchased crate by catalog item ID when a purchase succeeds and hides the crate screen
 * when it fails. Both handlers are attached to the PurchasingController in Awake.
 */
using Assets.Scripts.Metagame.Crates;
using RalneVia;
using PlayFab.ClientModels;

namespace Assets.Scripts.InAppPurchase.PurchaseReactions
{
    public class CratePurchaseReaction : DJBehaviour
    {
        [ComponentRef] PurchasingController purchasingController;
        

        protected override void Awake()
        {
            base.Awake();
            purchasingController.OnPurchaseFailedEvent += OnFailed;
            purchasingController.OnPurchaseSucceeded += React;
        }

        private void OnFailed()
        {
            Singletons.Get<CrateOpener>().HideCrateScreen();
        }

        private void React(CatalogItem item)
        {
            Singletons.Get<CrateOpener>().OpenCrates(item.ItemId, false);
        }
    }
}

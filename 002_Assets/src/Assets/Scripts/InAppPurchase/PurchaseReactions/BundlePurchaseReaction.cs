/*
 * On a successful purchase, grants the bundle's contents through a client-side GrantRewardsAction;
 * on failure it hides the crate screen. Both handlers are attached in Awake, so the controller
 * reference must be resolved by then.
 */
using Assets.Scripts.Metagame;
using Assets.Scripts.Metagame.Crates;
using RalneVia;
using HeliumMetagame.Actions;
using PlayFab.ClientModels;
using System.Collections.Generic;

namespace Assets.Scripts.InAppPurchase.PurchaseReactions
{
    public class BundlePurchaseReaction : DJBehaviour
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
            // The dictionary is keyed by item ID so repeated IDs share an entry: [a, a, b] gives
            // two keys, and the second a goes to count++ instead of a new grant.
            var bundledItems = new Dictionary<string, RewardGrant>();

            foreach(var itemId in item.Bundle.BundledItems)
            {
                RewardGrant grant;
                if(bundledItems.TryGetValue(itemId, out grant))
                {
                    grant.count++;
                }
                else
                {
                    bundledItems[itemId] = new RewardGrant
                    {
                        id = itemId,
                        count = 1
                    };
                }
            }

            var grantRewardsAction = new GrantRewardsAction(bundledItems, new Dictionary<string, RewardGrant>());
            Singletons.Get<MetagameSystem>().ExecuteClientAction(grantRewardsAction);
        }
    }
}

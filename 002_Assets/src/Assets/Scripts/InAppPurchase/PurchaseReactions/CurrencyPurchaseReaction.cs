/*
 * Credits the player's virtual currencies from the purchased item's bundle after each successful
 * purchase; the handler is attached in Awake.
 */
using Assets.Scripts.Metagame;
using RalneVia;
using HeliumMetagame.DataModels;
using PlayFab.ClientModels;

namespace Assets.Scripts.InAppPurchase.PurchaseReactions
{
    /// <summary>
    /// Adds virtual currency according to a catalog item.
    /// </summary>
    public class CurrencyPurchaseReaction : DJBehaviour
    {
        [ComponentRef]PurchasingController purchasingController;

        protected override void Awake()
        {
            base.Awake();
            purchasingController.OnPurchaseSucceeded += React;
        }

        void React(CatalogItem item)
        {
            var player = ClientPlayerLoader.Player;

            // A null item is ignored. Otherwise each bundled amount is cast to int and added under
            // its currency key, so a bundled 100 adds 100 to that key's balance.
            if(item != null)
            {
                foreach (var currency in item.Bundle.BundledVirtualCurrencies)
                    player.UserVirtualCurrency.Get(currency.Key).Add((int)currency.Value);
            }
        }
    }
}

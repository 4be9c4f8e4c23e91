/*
 * Applies a batch of reward grants. Every currency grant is added to its balance. Each item grant
 * tops up the RemainingUses of the first inventory item with a matching ItemId, or creates and
 * adds a new item first when none exists. Only the dictionaries' values are used; their keys play
 * no part.
 */
using System.Collections.Generic;
using HeliumMetagame.DataModels;
using HeliumMetagame.Util;

namespace HeliumMetagame.Actions
{
    public class GrantRewardsAction : MetagameAction
    {
        private Dictionary<string, RewardGrant> itemGrants;
        private Dictionary<string, RewardGrant> currencyGrants;

        public GrantRewardsAction(Dictionary<string, RewardGrant> itemGrants, Dictionary<string, RewardGrant> currencyGrants)
        {
            this.itemGrants = itemGrants;
            this.currencyGrants = currencyGrants;
        }

        public override string Execute(Player player)
        {
            foreach (var currency in currencyGrants.Values)
            {
                player.UserVirtualCurrency.Get(currency.id).Add(currency.count);
            }

            foreach (var item in itemGrants.Values)
            {
                // TryGetItem scans the inventory in order and returns the first match, or null if
                // there is none.
                var entityItem = TryGetItem(player, item.id);
                if (entityItem == null)
                {
                    entityItem = EntityItem.New(item.id);
                    player.UserInventory.Add(entityItem);
                }

                // Uses are added to the existing item, so two grants for the same id accumulate on
                // one inventory entry.
                entityItem.RemainingUses.Add(item.count);
            }
            return "";
        }

        private EntityItem TryGetItem(Player player, string itemID)
        {
            foreach (var item in player.UserInventory.list)
            {
                if (item.ItemId == itemID)
                    return item;
            }

            return null;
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

    /// <summary>
    /// A single grant: the currency code or item id, plus the amount to add.
    /// </summary>
    public class RewardGrant
    {
        public string id;
        public int count;
        public RewardGrant()
        {

        }
    }
}

/*
 * Raises an owned entity by one level once every requirement is met, paying soft currency and, for
 * non-ship entities, cards. The entity's level and the "ship-building" item's level drive the
 * requirements, which are read from the title data's per-level stat tables. Each failed check
 * returns an error text before anything is changed. Only when every check has passed are currency,
 * cards and level changed, in that order, and an empty string is returned.
 */
using System;
using HeliumMetagame.DataModels;
using HeliumMetagame.Util;

namespace HeliumMetagame.Actions
{
	public class UpgradeAction : MetagameAction
	{
		private enum Finish
		{
			Buy,
			Upgrade
		}
		public string entityID;
		public UpgradeAction(string entityID)
		{
			this.entityID = entityID;
		}
		
		public UpgradeAction(UpgradeAction data)
		{
			Setup(data);
			entityID = data.entityID;
		}
		
		public override string Execute(Player player)
		{
			StringEntityStats entityDef = player.TitleData.EntityStats[entityID];

			var entity = default(EntityItem);
			
			var ship = default(EntityItem);
			// One pass finds both the target and the ship item, and stops once both are set; if
			// entityID is "ship-building", both refer to the same object.
			foreach (EntityItem i in player.UserInventory.GetAll())
			{
				if (i.ItemId == entityID)
				{
					entity = i;
				}

				if (i.ItemId == "ship-building")
				{
					ship = i;
				}

				if (entity != null && ship != null)
				{
					break;
				}
			}
			
			Finish finish;
			if (entity == null)
			{
				finish = Finish.Buy;
			}
			else
			{
				finish = Finish.Upgrade;
			}

			if (ReferenceEquals(entity, ship) && (finish == Finish.Upgrade))
			{
				// Ship levels are indexed by current level minus one, so a ship at level 3 is
				// checked against ShipLevels[2].MinimumPlayerLevel.
				if (StatGetter.GetValueByName(player.PlayerStatistics, "Level").value < player.TitleData.ShipLevels[entity.CustomData.Level.value - 1].MinimumPlayerLevel)
				{
					return "Player tried to upgrade their ship but they didn't meet the player level requirement.";
				}
			}

			int entityLevel = entity.CustomData.Level.Get();
			int shipLevel = ship.CustomData.Level.Get();

			// Requirements are read for the next level, so an entity at level 2 needs the ship to
			// reach the level-3 MinimumShipLevel.
			if (shipLevel < StringEntityStats.ByLevelStatic(entityDef, "MinimumShipLevel", entityLevel+1))
			{
				return "Player tried to upgrade entity that they didn't meet the minimum ship level requirement for.";
			}

			int cardCost = 0;
			//check / use cards
			if (finish == Finish.Upgrade && !ReferenceEquals(entity, ship))
			{
				DInt remainingUses = entity.RemainingUses;
				
				float cardCostF = StringEntityStats.ByLevelStatic(entityDef, "UpgradeCardCost", entityLevel + 1);
				cardCost = MathI.Round(cardCostF);
				// This compares against the unrounded cost and keeps one card in reserve: with a
				// cost of 5, the player needs at least 6 uses.
				if (remainingUses.Value - 1 < cardCostF)
				{
					return "Player tried to upgrade entity that they didn't have enough cards for.";
				}
			}

			float[] cost = entityDef["UpgradeCost"];
			// UpgradeCost is indexed by the current level, so a table of three costs allows
			// upgrades from levels 0, 1 and 2 only.
			if (entityLevel >= cost.Length)
			{
				return "Player tried to upgrade entity that is already at max level.";
			}
			int c = MathI.Round(cost[entityLevel]);
			
			var sc = player.UserVirtualCurrency.Get("SO");
			if (sc.Get() < c)
			{
				return "Player tried to upgrade entity they don't have enough money for the upgrade for.";
			}
			
			//update resources
			player.UserVirtualCurrency.Get("SO").Subtract(c);
			if (cardCost > 0)
			{
				entity.RemainingUses.Subtract(cardCost);
			}

			switch (finish)
			{
				case Finish.Upgrade:
					entity.CustomData.Level.Add(1);
					break;
				default:
					throw new ArgumentOutOfRangeException(">:|");
			}

			return string.Empty;
		}

		public override DataCategory[] DataCategories => new DataCategory[] { new GetUserData(new string[] { "Doot!" }) };
	}
}

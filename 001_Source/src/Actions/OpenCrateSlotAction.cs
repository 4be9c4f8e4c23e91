/*
 * Opens a filled crate slot and moves its crate into the inventory. Execute checks that the index
 * is in range, that the slot holds a crate, and that its unlock timer was started. If the unlock
 * time is still after TimeStamp, the open goes ahead only when PayWithPremium is set, the
 * server-computed cost equals ExpectedPremium, and the player can afford it. After granting, the
 * slot is reset to its empty, unstarted state.
 */
using System;
using HeliumMetagame.DataModels;
using HeliumMetagame.Util;

namespace HeliumMetagame.Actions
{
    public class OpenCrateSlotAction : MetagameAction
    {
        public int SlotID;
        public bool PayWithPremium;
        public int ExpectedPremium;

        /// <summary>
        /// This form opens only when the timer has run out, because PayWithPremium stays false.
        /// </summary>
        public OpenCrateSlotAction(int slotID)
        {
            SlotID = slotID;
        }

        /// <summary>
        /// This form lets the player pay premium to skip any remaining time, at the cost the caller
        /// expects.
        /// </summary>
        public OpenCrateSlotAction(int slotID, int expectedPremium)
        {
            SlotID = slotID;
            PayWithPremium = true;
            ExpectedPremium = expectedPremium;
        }

        public OpenCrateSlotAction(OpenCrateSlotAction data)
        {
            Setup(data);

            SlotID = data.SlotID;
            PayWithPremium = data.PayWithPremium;
            ExpectedPremium = data.ExpectedPremium;
        }

        public override string Execute(Player player)
        {
            PlayerCrateSlot[] crateSlots = player.UserReadOnlyData.CrateSlots.Value.Slots.GetAll();
            if (SlotID < 0 || (SlotID >= crateSlots.Length))
            {
                return "Slot " + SlotID + " out of range! Max slots: " + crateSlots.Length;
            }

            PlayerCrateSlot crateSlot = player.UserReadOnlyData.CrateSlots.Value.Slots.Get(SlotID);

            if (String.IsNullOrEmpty(crateSlot.CrateType.Value))
            {
                return "Slot " + SlotID + " was empty!";
            }

            if (crateSlot.UnlockTime.Value == -1)
            {
                return "Slot " + crateSlot.ID + " unlock hasn't been started yet!";
            }

            // For example, an unlock time of 1000 and a TimeStamp of 940 leave 60. Zero or less
            // means the slot opens without payment.
            double timeDifference = crateSlot.UnlockTime.Value - TimeStamp;
            if (timeDifference > 0)
            {
                if (PayWithPremium == true)
                {
                    int prermiumCost = PremiumUtil.BuyTime(player, timeDifference);
                    // A mismatch between the caller's expected cost and the computed cost rejects
                    // the action before any premium is taken.
                    if (prermiumCost != ExpectedPremium)
                    {
                        return "Expected premium was " + ExpectedPremium + " but we calculated " + prermiumCost + "! Something is very wrong.";
                    }

                    if (player.PremiumCurrency.Value < prermiumCost)
                    {
                        return "Player didn't have enough premium to skip this crate timer! They had " + player.PremiumCurrency.Value + " but needed " + prermiumCost;
                    }
                    player.PremiumCurrency.Subtract(prermiumCost);
                }
                else
                {
                    return "Unlock time has not passed! Unlock time is " + crateSlot.UnlockTime.Value + " but the current time it " + TimeUtil.GetTime();
                }
            }

            {//give the player their crate
                // The granted item takes the slot's crate type as its item id and keeps the slot's
                // variant.
                EntityItem newItem = EntityItem.New(crateSlot.CrateType.Value);
                newItem.CustomData.Variant.Set(crateSlot.CrateVariant.Value);
                player.UserInventory.Add(newItem);
            }

            // The cleared slot matches the states rejected at the empty and -1 checks above, so it
            // cannot be opened again until refilled.
            crateSlot.CrateType.Set(null);
            crateSlot.CrateVariant.Set(null);
            crateSlot.UnlockTime.Set(-1);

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

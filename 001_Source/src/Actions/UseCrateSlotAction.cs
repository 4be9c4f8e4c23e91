/*
 * Starts the unlock timer on one crate slot and stores the time at which it finishes. Checks run
 * in order: no other slot may be unlocking, the index must be in range, and the slot must hold a
 * crate that has not been started. The title data must also define that slot, and the player level
 * must reach its unlock level. The crate's unlock duration comes from the title data, keyed by
 * crate type and variant, and falls back to variant "1" when needed.
 */
using System.Linq;
using HeliumMetagame.DataModels;
using HeliumMetagame.Util;

namespace HeliumMetagame.Actions
{
	public class UseCrateSlotAction : MetagameAction
	{
		public int SlotID;

		public UseCrateSlotAction(int slotID)
		{
			SlotID = slotID;
		}

		public UseCrateSlotAction(UseCrateSlotAction data)
		{
			Setup(data);
			SlotID = data.SlotID;
		}

		public override string Execute(Player player)
		{
			PlayerCrateSlot[] slots = player.UserReadOnlyData.CrateSlots.Value.Slots.GetAll();
			
			// Any slot whose unlock time lies after this action's TimeStamp counts as in progress,
			// so only one crate can unlock at a time.
			PlayerCrateSlot unlockingSlot = slots.FirstOrDefault(crateSlot => crateSlot.UnlockTime.Value > TimeStamp);
			if (unlockingSlot != null)
			{
				return "Unlocking already in progress on slot " + unlockingSlot.ID + "!";
			}
			
			if (SlotID < 0 || SlotID >= slots.Length)
			{
				return "Slot " + SlotID + " out of range! Max slots: " + slots.Length;
			}

			PlayerCrateSlot slot = slots[SlotID];
		
			if (string.IsNullOrEmpty(slot.CrateType.Value))
			{
				return "Slot " + SlotID + " was empty!";
			}

			// -1 marks a crate that has not started; any other value, even a time already passed,
			// means it was already started.
			if (slot.UnlockTime.Value != -1)
			{
				return "Slot " + SlotID + " was already in an unlocking state!";
			}
			
			// Player slots and slot definitions share the same index, so SlotID selects both.
			CrateSlotDefinition slotDefinition = player.TitleData.CrateSlots[SlotID];

			if (Host.IsNull(slotDefinition))
			{
				return "No slot definition found for ID " + SlotID + "! There are " +player.TitleData.CrateSlots.Length+" slots defined";
			}
			
			int playerLevel = StatGetter.GetValueByName(player.PlayerStatistics, "Level").Value;
			if (playerLevel < slotDefinition.UnlockLevel)
			{
				return "Player level " + playerLevel + " is not high enough to unlock slot " + slot.ID;
			}
			
			string crateKey = CrateDefinition.CreateKey(slot.CrateType.Value, slot.CrateVariant.Value);
			
			// A missing variant logs a warning and retries with variant "1" of the same crate
			// type; only when that fails too does the action fail.
			if (!player.TitleData.Crates.TryGetValue(crateKey, out CrateDefinition crateDef))
			{
				Logger.LogWarning("Crate " + crateKey + " was not defined in Title Data!");
				
				string backupKey = CrateDefinition.CreateKey(slot.CrateType.Value, "1");
				
				if (!player.TitleData.Crates.TryGetValue(backupKey, out crateDef))
					return "Faild to use backup key after a crate couldn't be found: " + backupKey;
			}

			// For example, an action timestamp of 1000 and a crate UnlockTime of 300 store 1300.
			slot.UnlockTime.Set(TimeStamp+crateDef.UnlockTime);
			
			return string.Empty;
		}

		public override DataCategory[] DataCategories => new DataCategory[0];
	}
}

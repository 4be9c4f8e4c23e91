/*
 * Describes crate types and their loot entries, and tracks the player's crate slots. A crate is
 * identified by a key that joins type and variant with an underscore, and both definitions and
 * filled slots produce that key. Slots are dirty-tracked values. Filling one takes the first empty
 * slot, checks that its slot definition exists and that the player's Level statistic reaches its
 * unlock level, then sets the slot's type and variant.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using HeliumMetagame.Util;

namespace HeliumMetagame.DataModels
{
    public class LootEntryDefinition
    {
        public LootType Type;
        public string Entry;
        public int Min;
        public int Max;
        public int Weight;
        public int MinimumPlanet;

        public void Clone(LootEntryDefinition data)
        {
            Type = data.Type;
            Entry = data.Entry;
            Min = data.Min;
            Max = data.Max;
            Weight = data.Weight;
            MinimumPlanet = data.MinimumPlanet;
        }

        public static LootEntryDefinition New(LootEntryDefinition data)
        {
            var n = new LootEntryDefinition();
            n.Clone(data);
            return n;
        }
    }

    public class CrateDefinition
    {
        public string Type;
        public string Variant;
        public string[] Tags;
        public int UnlockTime;
        public LootEntryDefinition[] Contents;

        public string Key
        {
            get => CreateKey(Type, Variant);
        }

        /// <summary>
        /// Contents is assigned by reference, so the copy shares the source's loot array. Tags gets
        /// its own array, and when Host.IsNull reports no tags, an empty array is used instead.
        /// </summary>
        public void Clone(CrateDefinition data)
        {
            Type = data.Type;
            Variant = data.Variant;
            UnlockTime = data.UnlockTime;
            Contents = data.Contents;

            if (Host.IsNull(data.Tags))
            {
                Tags = new string[0];
            }
            else
            {
                Tags = new string[data.Tags.Length];
                for (int i = 0; i < data.Tags.Length; i++)
                    Tags[i] = data.Tags[i];
            }
        }

        public static CrateDefinition New(object data)
        {
            var n = new CrateDefinition();
            n.Clone(Host.Cast<CrateDefinition>(data));
            return n;
        }

        /// <summary>
        /// Filters all crates in the title data by Type. The result is lazy and reads the crate
        /// table again each time it is enumerated.
        /// </summary>
        public static IEnumerable<CrateDefinition> GetVariants(Player player, string type)
        {
            return player.TitleData.Crates.Values.Where(crate => crate.Type == type);
        }

        /// <summary>
        /// Type A with variant B gives the key A_B.
        /// </summary>
        public static string CreateKey(string type, string variant)
            => type + "_" + variant;
    }

    public class PlayerCrateSlot : DirtyValue
    {
        public int ID;
        public DString CrateType;
        public DString CrateVariant;
        public DInt UnlockTime;

        /// <summary>
        /// ID is a plain int and is left out of the children; only the three dirty fields are
        /// listed.
        /// </summary>
        protected override DirtyValue[] Children
            => new DirtyValue[]
            {
                CrateType,
                CrateVariant,
                UnlockTime
            };

        public void Clone(PlayerCrateSlot data)
        {
            ID = data.ID;
            CrateType = DString.New(data.CrateType);
            CrateVariant = DString.New(data.CrateVariant);
            UnlockTime = DInt.New(data.UnlockTime);
        }

        public static PlayerCrateSlot New(PlayerCrateSlot data)
        {
            var n = new PlayerCrateSlot();
            n.Clone(data);
            return n;
        }

        /// <summary>
        /// The keys are the member names, so renaming a field changes its serialized key.
        /// </summary>
        public override object AsSerializable()
        {
            return new Dictionary<string, object>()
            {
                [nameof(ID)] = ID,
                [nameof(CrateType)] = CrateType.AsSerializable(),
                [nameof(CrateVariant)] = CrateVariant.AsSerializable(),
                [nameof(UnlockTime)] = UnlockTime.AsSerializable()
            };
        }

        public string Key
        {
            get => CrateDefinition.CreateKey(CrateType.Value, CrateVariant.Value);
        }
    }

    public class PlayerCrateSlots : DirtyValue
    {
        public DirtyArray<PlayerCrateSlot> Slots;

        protected override DirtyValue[] Children
            => new DirtyValue[]
            {
                Slots
            };

        public void Clone(PlayerCrateSlots data)
        {
            Slots = Factory.DirtyArray<PlayerCrateSlot>(data.Slots, PlayerCrateSlot.New);
        }

        public static PlayerCrateSlots New(PlayerCrateSlots data)
        {
            var n = new PlayerCrateSlots();
            n.Clone(data);
            return n;
        }

        /// <summary>
        /// Throws when no slot can be used, because it asks for a non-silent slot. UnlockTime is
        /// not set here.
        /// </summary>
        public PlayerCrateSlot FillSlot(Player player, CrateDefinition crate)
        {
            var slot = GetAvailableSlot(player);
            slot.CrateType.Set(crate.Type);
            slot.CrateVariant.Set(crate.Variant);
            return slot;
        }

        /// <summary>
        /// Checks only the first slot whose CrateType is null or empty; if that slot is locked,
        /// later empty slots are not tried. With silent set, every failure returns null instead of
        /// throwing.
        /// </summary>
        public PlayerCrateSlot GetAvailableSlot(Player player, bool silent = false)
        {
            var firstEmptySlot = Slots.list.FirstOrDefault(s => String.IsNullOrEmpty(s.CrateType.Value));

            if (firstEmptySlot == null)
            {
                if (silent) return null;
                throw new Exception("No available slots!");
            }

            // Slot IDs index directly into the CrateSlots array, so ID n uses the definition at
            // position n.
            var slotDef = player.TitleData.CrateSlots[firstEmptySlot.ID];
            if (Host.IsNull(slotDef))
            {
                if (silent) return null;
                throw new Exception("No slot definition found for ID " + firstEmptySlot.ID + "! There are " + player.TitleData.CrateSlots.Length + " slots defined");
            }

            // A missing Level statistic makes GetValueByName return null.
            var level = player.PlayerStatistics.GetValueByName("Level").Value;

            if (level < slotDef.UnlockLevel)
            {
                if (silent) return null;
                throw new Exception("Player level "+level+" is not high enough to unlock slot " + firstEmptySlot.ID);
            }

            return firstEmptySlot;
        }
    }

    public class CrateSlotDefinition
    {
        public int ID;
        public int UnlockLevel;

        public void Clone(CrateSlotDefinition data)
        {
            ID = data.ID;
            UnlockLevel = data.UnlockLevel;
        }

        public static CrateSlotDefinition New(CrateSlotDefinition data)
        {
            var n = new CrateSlotDefinition();
            n.Clone(data);
            return n;
        }
    }

}

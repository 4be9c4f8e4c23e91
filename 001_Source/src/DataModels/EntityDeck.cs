/*
 * Defines decks, which wrap a change-tracked array of DString values, and inventory items with
 * plain catalog fields plus two tracked children, RemainingUses and CustomData. CustomData in turn
 * holds Level and Variant. Each type's New method builds an instance through Clone. Only
 * EntityItem.New(string) also calls Init; the other New methods leave change wiring to the caller.
 */
using System.Collections.Generic;
using HeliumMetagame.Util;

namespace HeliumMetagame.DataModels
{
    public class EntityDeck : DirtyValue
    {               
        public DirtyArray<DString> Entities;

        protected override DirtyValue[] Children { get { return new DirtyValue[] { Entities }; } }

        /// <summary>
        /// Both All and Count read the live backing array of Entities, so they fail if Entities or
        /// its list is null.
        /// </summary>
        public DString[] All { get { return Entities.list; } }
        public int Count()
        {
            return Entities.list.Length;
        }

        public void Clone(EntityDeck data)
        {
            // Each entry is rebuilt through DString.New, so the new deck shares no elements with
            // data.
            Entities = Factory.DirtyArray(data.Entities, DString.New);
        }

        public static EntityDeck New(EntityDeck data)
        {
            EntityDeck newItem = new EntityDeck();
            newItem.Clone(data);
            return newItem;
        }
    }

    public class EntityItem : DirtyValue1<EntityItem>
    {
        public string ItemId;
        public string ItemInstanceId;
        public string PurchaseDate;
        public string Annotation;
        public string CatalogVersion;
        public string DisplayName;
        public int UnitPrice;

        public DInt RemainingUses;
        public EntityItemData CustomData;

        protected override DirtyValue[] Children { get { return new DirtyValue[] { CustomData, RemainingUses }; } }

        public void Clone(EntityItem data)
        {
            ItemId = data.ItemId;
            ItemInstanceId = data.ItemInstanceId;
            PurchaseDate = data.PurchaseDate;
            Annotation = data.Annotation;
            CatalogVersion = data.CatalogVersion;
            DisplayName = data.DisplayName;
            UnitPrice = data.UnitPrice;
            RemainingUses = DInt.New(data.RemainingUses);
            // CustomData is copied only on CloudScript, and only when Host.Objectify reports the
            // source data as truthy. On other platforms an item always starts from the default
            // data: Level 1 and an empty Variant.
            if (Host.Platform == Platform.CloudScript && (bool)Host.Objectify(data.CustomData))
            {
                CustomData = EntityItemData.New(data.CustomData);
            }
            else
            {
                CustomData = CreateDefaultData();
            }
        }

        private EntityItemData CreateDefaultData()
        {
            return new EntityItemData
            {
                Level = new DInt { value = 1, originalValue = 1 },
                Variant = new DString { value = "", originalValue = "" },
            };
        }

        private void SubscribeToCustomData()
        {
            CustomData.OnChanged.Add(ChildModified, this);
        }

        /// <summary>
        /// Clone(newItem) copies the item's own fields onto itself. This replaces CustomData with a
        /// fresh default, or a copy on CloudScript, and sets RemainingUses to 0 from null.
        /// RemainingUses is then set to 1 with originalValue 0, so its Delta is 1. It is assigned
        /// before Init so that Init wires it as a child.
        /// </summary>
        public static EntityItem New(string itemId)
        {
            EntityItem newItem = new EntityItem();
            newItem.ItemId = itemId;
            newItem.CustomData = newItem.CreateDefaultData();
            newItem.Clone(newItem);
            newItem.RemainingUses = new DInt { value = 1, originalValue = 0 };
            newItem.SubscribeToCustomData();
            newItem.Init();
            return newItem;
        }

        /// <summary>
        /// Does not call Init, so changes on the copy do not bubble until the caller calls it.
        /// </summary>
        public static EntityItem New(EntityItem data)
        {
            EntityItem newItem = new EntityItem();
            newItem.Clone(data);
            return newItem;
        }
    }

    public class EntityItemData : DirtyValue1<EntityItemData>
    {
        public DInt Level;
        public DString Variant;
        
        protected override DirtyValue[] Children { get { return new DirtyValue[] { Level, Variant }; } }

        /// <summary>
        /// Variant is filled before base.Init because base.Init asserts that every child is
        /// non-null.
        /// </summary>
        public override void Init()
        {
            if (Variant == null)
                Variant = DString.New("");
            base.Init();
        }

        public void Clone(EntityItemData data)
        {
            // A null Level becomes a DInt of 0 through DInt.New, and a missing Variant becomes an
            // empty string.
            Level = DInt.New(data.Level);
            if (Host.IsNull(data.Variant))
                Variant = DString.New(""); 
            else
                Variant = DString.New(data.Variant);
        }

        public static EntityItemData New(EntityItemData data)
        {
            EntityItemData newItem = new EntityItemData();
            newItem.Clone(data);
            return newItem;
        }

        /// <summary>
        /// Builds a dictionary with fixed key names whose values come from the children's own
        /// AsSerializable methods, an int and a string.
        /// </summary>
        public override object AsSerializable()
        {
            return new Dictionary<string, object> // Keep serialized names
            {
                { "Level", Level.AsSerializable() },
                { "Variant", Variant.AsSerializable() }
            };
        }
    }
}

/*
 * Describes one entity: its asset, type, rarity and roster flags. New turns an untyped object into
 * this type through Host.Cast, then copies it field by field into a new instance.
 */
using System;
using System.Linq;
using HeliumMetagame.Util;

namespace HeliumMetagame.DataModels.Entities
{
    public class EntityDefinition
    {
        public AssetDefinition Asset;
        public bool Enabled;
        public bool IncludedAutomatically;
        public bool HiddenFromRoster;
        public EntityTypeDefinition Type;
        public EntityRarityDefinition Rarity;

        //------------------------------

        public EntityDefinition()
        {

        }

        /// <summary>
        /// The copy is shallow: Asset, Type and Rarity refer to the same objects as the source.
        /// </summary>
        public void Clone(EntityDefinition data)
        {
            Asset = data.Asset;
            Enabled = data.Enabled;
            Type = data.Type;
            Rarity = data.Rarity;
            IncludedAutomatically = data.IncludedAutomatically;
            HiddenFromRoster = data.HiddenFromRoster;
        }

        public static EntityDefinition New(object data)
        {
            var result = new EntityDefinition();
            result.Clone(Host.Cast<EntityDefinition>(data));
            return result;
        }
    }
}

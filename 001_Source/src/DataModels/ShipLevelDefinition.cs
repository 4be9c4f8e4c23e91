/*
 * Holds the minimum player level for a ship level. New casts an untyped object through Host.Cast
 * and copies its single field into a fresh instance.
 */
using System.Linq;
using HeliumMetagame.Util;

namespace HeliumMetagame.DataModels
{
    public class ShipLevelDefinition
    {
        public int MinimumPlayerLevel;

        //------------------------------

        public ShipLevelDefinition()
        {

        }

        public void Clone(ShipLevelDefinition data)
        {
            MinimumPlayerLevel = data.MinimumPlayerLevel;
        }

        public static ShipLevelDefinition New(object data)
        {
            var result = new ShipLevelDefinition();
            result.Clone(Host.Cast<ShipLevelDefinition>(data));
            return result;
        }
    }

}

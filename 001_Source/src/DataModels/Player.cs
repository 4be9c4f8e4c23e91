/*
 * Player aggregates a player's inventory, currencies, statistics, read-only data, title data and
 * account info. Clone builds each part afresh through Factory or the part's New method. Children
 * names the dirty-tracked parts, which are the inventory, currencies, statistics and read-only
 * data, leaving out TitleData, AccountInfo and UserDataVersion. FixSerializationStructure also
 * forwards to TitleData, which is not one of the Children. SoftCurrency and PremiumCurrency read
 * the "SO" and "PR" entries.
 */
using HeliumMetagame.Util;

namespace HeliumMetagame.DataModels
{
    public class Player : DirtyValue1<Player>
    {
        public DirtyArray<EntityItem> UserInventory;
        public DirtyDict<string, DInt> UserVirtualCurrency;
        public TitleData TitleData;
        public DirtyArray<PlayerStatistic> PlayerStatistics;
        public int UserDataVersion;
        public PlayerData UserReadOnlyData;
        public AccountInfo AccountInfo;

        //------------------------------

        public void Clone(Player data)
        {
            UserInventory = Factory.DirtyArray(data.UserInventory, EntityItem.New);
            //------------------------------
            UserVirtualCurrency = Factory.DirtyDict(data.UserVirtualCurrency, DInt.New);
            //------------------------------
            TitleData = TitleData.New(data.TitleData);
            //------------------------------
            PlayerStatistics = Factory.DirtyArray(data.PlayerStatistics, PlayerStatistic.New);
            //------------------------------
            UserDataVersion = data.UserDataVersion;
            UserReadOnlyData = PlayerData.New(data.UserReadOnlyData);
            //------------------------------
            AccountInfo = AccountInfo.New(data.AccountInfo);
        }

        //------------------------------

        public Player()
        {

        }

        public static Player New(Player data)
        {
            var result = new Player();
            result.Clone(data);
            return result;
        }

        /// <summary>
        /// Only the parts listed here take part in the base class's child handling.
        /// </summary>
        protected override DirtyValue[] Children
        {
            get
            {
                return new DirtyValue[]
                {
                    UserInventory,
                    UserVirtualCurrency,
                    PlayerStatistics,
                    UserReadOnlyData
                };
            }
        }

        protected override void FixSerializationStructure()
        {
            base.FixSerializationStructure();
            // TitleData is not a DirtyValue child, so its flattening has to be called explicitly
            // after the base pass.
            TitleData.FixSerializationStructure();
        }

        public DInt SoftCurrency
        {
            // This indexes the dictionary directly, which throws KeyNotFoundException when there
            // is no "SO" entry.
            get { return UserVirtualCurrency.dict["SO"]; }
        }

        public DInt PremiumCurrency
        {
            get { return UserVirtualCurrency.dict["PR"]; }
        }

    }
}

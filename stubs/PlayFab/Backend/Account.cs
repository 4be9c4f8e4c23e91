// Stand-in for the PlayFab backend: one player account of the stand-in, as kept in the accounts file.
using System.Collections.Generic;

namespace PlayFab.Backend
{
    internal class Account
    {
        public string PlayFabId;
        public string TitleId;
        public string Created;
        public string FirstLogin;
        public string LastLogin;
        public string Origination;
        public string DisplayName;
        public string SessionTicket;

        public string AndroidDeviceId;
        public string IOSDeviceId;
        public string GoogleId;
        public string GameCenterId;
        public List<string> CustomIds = new List<string>();
        public string PushToken;

        public List<InventoryItem> Inventory = new List<InventoryItem>();
        public Dictionary<string, int> VirtualCurrency = new Dictionary<string, int>();
        public Dictionary<string, StatisticRecord> Statistics = new Dictionary<string, StatisticRecord>();
        public Dictionary<string, DataRecord> UserData = new Dictionary<string, DataRecord>();
        public Dictionary<string, DataRecord> ReadOnlyData = new Dictionary<string, DataRecord>();
        public uint DataVersion;
        public bool PlayerSetUp;
    }

    internal class InventoryItem
    {
        public string ItemId;
        public string ItemInstanceId;
        public string ItemClass;
        public string CatalogVersion;
        public string DisplayName;
        public string PurchaseDate;
        public int UnitPrice;
        /// <summary>
        /// Every item here starts with one use, whereas PlayFab leaves RemainingUses null for items
        /// that are not consumable.
        /// </summary>
        public int RemainingUses = 1;
        public Dictionary<string, string> CustomData = new Dictionary<string, string>();

        public string Variant => CustomData != null && CustomData.TryGetValue("Variant", out var v) ? v ?? "" : "";
    }

    internal class StatisticRecord
    {
        public int Value;
        public int Version;
    }

    internal class DataRecord
    {
        public string Value;
        public string LastUpdated;
        public string Permission = "Private";
    }
}

// Stand-in for the PlayFab backend: the in-process service that answers PlayFabClientAPI.
// Accounts live in a JSON file (AccountsPath); title data, catalog, stores and the new-player set-up come from the
// data folder shipped with the stand-in (DataFolder). Tests may switch it offline or make logins fail.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PlayFab.ClientModels;
using PlayFab.Json;

namespace PlayFab.Backend
{
    public static partial class PlayFabBackend
    {
        /// <summary>
        /// An in-process imitation of the PlayFab service, where the real one is a remote web
        /// service. Accounts are kept in a local JSON file, reloaded when its write time changes
        /// and rewritten after each change. Title data, catalog and stores come from JSON files in
        /// a data folder; each is read once and cached until DataFolder is set or Reset is called.
        /// Get finds an account by its id, and the other helpers work on such an account. Failures
        /// are thrown as BackendException, which turns into a PlayFabError.
        /// </summary>
        public const string AccountsPathVariable = "HELIUM_PLAYFAB_ACCOUNTS";
        public const string DataFolderVariable = "HELIUM_PLAYFAB_DATA";

        /// <summary>Every call fails with ServiceUnavailable, as when the device has no connection.</summary>
        public static bool Offline;

        /// <summary>Calls are never answered (no callback at all), as when a request hangs until the caller times out.</summary>
        public static bool Unresponsive;

        /// <summary>When set, every log-in call fails with this code (other calls still work).</summary>
        public static PlayFabErrorCode? ForcedLoginError;

        /// <summary>The dice of the CloudScript side (crate rolls, rewards); tests may seed it.</summary>
        public static Random Random = new Random();

        /// <summary>The key the secure matchmaking packet is signed with.</summary>
        public static string SecretKey = Environment.GetEnvironmentVariable("HELIUM_PLAYFAB_SECRET") ?? "helium-playfab-stand-in";

        static string accountsPath;
        static string dataFolder;

        /// <summary>The accounts file. Default: $HELIUM_PLAYFAB_ACCOUNTS, else &lt;temp&gt;/helium-playfab/accounts.json.</summary>
        public static string AccountsPath
        {
            get => accountsPath ?? Environment.GetEnvironmentVariable(AccountsPathVariable)
                   ?? Path.Combine(Path.GetTempPath(), "helium-playfab", "accounts.json");
            set { accountsPath = value; store = null; }
        }

        /// <summary>The folder of TitleData.json, Catalog.json, Stores.json and NewPlayer.json.
        /// Default: $HELIUM_PLAYFAB_DATA, else PlayFab/Data next to the program.</summary>
        public static string DataFolder
        {
            get => dataFolder ?? Environment.GetEnvironmentVariable(DataFolderVariable)
                   ?? Path.Combine(AppContext.BaseDirectory, "PlayFab", "Data");
            set { dataFolder = value; title = null; }
        }

        /// <summary>Forgets the loaded accounts and data (they are read again on the next call) and clears the switches.</summary>
        public static void Reset()
        {
            store = null;
            title = null;
            Offline = false;
            Unresponsive = false;
            ForcedLoginError = null;
            PlayFabClientAPI.ForgetSession();
        }

        /// <summary>Reads a packet made by the CloudScript function getSecurePacket; false when it was not signed by this backend.</summary>
        public static bool TryReadSecurePacket(string packet, string hash, string salt, out string playFabId)
        {
            playFabId = null;
            if (packet == null || hash == null || salt == null) return false;
            if (!string.Equals(CloudScript.Sign(packet, salt), hash, StringComparison.OrdinalIgnoreCase)) return false;
            playFabId = (string)JObject.Parse(packet)["PlayFabId"];
            return playFabId != null;
        }

        // ------------------------------------------------------------------ storage

        internal static readonly object Sync = new object();

        static AccountStore store;
        static TitleFiles title;

        internal static AccountStore Accounts
        {
            get
            {
                if (store == null || store.Path != AccountsPath) store = new AccountStore(AccountsPath);
                store.ReloadIfChanged();
                return store;
            }
        }

        internal static TitleFiles Title => title ?? (title = new TitleFiles(DataFolder));

        internal static string Now() => DateTime.UtcNow.ToString("o", CultureInfo.InvariantCulture);

        internal static DateTime ParseTime(string s) =>
            s == null ? default : DateTime.Parse(s, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);

        internal static Account Get(string playFabId)
        {
            var account = Accounts.Find(a => a.PlayFabId == playFabId);
            if (account == null) throw new BackendException(PlayFabErrorCode.AccountNotFound, "Account not found: " + playFabId);
            return account;
        }

        // ------------------------------------------------------------------ log-in

        internal static LoginResult Login(Func<Account, bool> match, Action<Account> identify, bool? createAccount,
            string titleId, string origination, GetPlayerCombinedInfoRequestParams info)
        {
            if (ForcedLoginError.HasValue)
                throw new BackendException(ForcedLoginError.Value, "Log-in refused (" + ForcedLoginError.Value + ")");

            var accounts = Accounts;
            var account = accounts.Find(match);
            bool created = false;
            if (account == null)
            {
                if (createAccount != true)
                    throw new BackendException(PlayFabErrorCode.AccountNotFound, "User not found");
                account = new Account
                {
                    PlayFabId = NewId(16),
                    TitleId = titleId ?? PlayFabSettings.TitleId,
                    Created = Now(),
                    Origination = origination,
                };
                identify(account);
                accounts.All.Add(account);
                CloudScript.SetUpPlayer(account);
                created = true;
            }

            var previous = account.LastLogin;
            account.LastLogin = Now();
            if (account.FirstLogin == null) account.FirstLogin = account.LastLogin;
            account.SessionTicket = account.PlayFabId + "-" + NewId(24);
            accounts.Save();

            var result = new LoginResult
            {
                PlayFabId = account.PlayFabId,
                SessionTicket = account.SessionTicket,
                NewlyCreated = created,
                LastLoginTime = previous == null ? (DateTime?)null : ParseTime(previous),
            };
            if (info != null)
            {
                result.InfoResultPayload = new GetPlayerCombinedInfoResultPayload
                {
                    AccountInfo = info.GetUserAccountInfo ? AccountInfo(account) : null,
                    TitleData = info.GetTitleData ? TitleData(info.TitleDataKeys) : null,
                    UserData = info.GetUserData ? UserData(account, info.UserDataKeys, false) : null,
                };
            }
            return result;
        }

        internal static string NewId(int length)
        {
            var chars = new char[length];
            const string hex = "0123456789ABCDEF";
            lock (Random)
                for (int i = 0; i < length; i++) chars[i] = hex[Random.Next(16)];
            return new string(chars);
        }

        // ------------------------------------------------------------------ account

        internal static UserAccountInfo AccountInfo(Account a)
        {
            // isBanned is always reported as false here, whereas the real service reports true for
            // a banned player.
            return new UserAccountInfo
            {
                PlayFabId = a.PlayFabId,
                Created = ParseTime(a.Created),
                TitleInfo = new UserTitleInfo
                {
                    DisplayName = a.DisplayName,
                    Origination = a.Origination,
                    Created = ParseTime(a.Created),
                    FirstLogin = a.FirstLogin == null ? (DateTime?)null : ParseTime(a.FirstLogin),
                    LastLogin = a.LastLogin == null ? (DateTime?)null : ParseTime(a.LastLogin),
                    isBanned = false,
                },
                GoogleInfo = a.GoogleId == null ? null : new UserGoogleInfo { GoogleId = a.GoogleId },
                GameCenterInfo = a.GameCenterId == null ? null : new UserGameCenterInfo { GameCenterId = a.GameCenterId },
            };
        }

        internal static string SetDisplayName(Account account, string name)
        {
            name = name?.Trim();
            if (string.IsNullOrEmpty(name) || name.Length < 3 || name.Length > 25)
                throw new BackendException(PlayFabErrorCode.InvalidParams, "Display name must be 3 to 25 characters long.",
                    new Dictionary<string, List<string>> { { "DisplayName", new List<string> { "length must be between 3 and 25" } } });
            if (Accounts.All.Any(a => a != account && string.Equals(a.DisplayName, name, StringComparison.OrdinalIgnoreCase)))
                throw new BackendException(PlayFabErrorCode.NameNotAvailable, "Name not available");
            account.DisplayName = name;
            Accounts.Save();
            return name;
        }

        /// <summary>Links an identity to the account: refused when another account holds it, unless forced.</summary>
        internal static void Link(Account account, string value, Func<Account, string> get, Action<Account, string> set, bool? force)
        {
            if (string.IsNullOrEmpty(value)) throw new BackendException(PlayFabErrorCode.InvalidParams, "Missing identifier");
            var holder = Accounts.Find(a => a != account && get(a) == value);
            if (holder != null)
            {
                if (force != true)
                    throw new BackendException(PlayFabErrorCode.LinkedAccountAlreadyClaimed, "Another account is already linked to this identity");
                set(holder, null);
            }
            set(account, value);
            Accounts.Save();
        }

        internal static void Unlink(Account account, Func<Account, string> get, Action<Account, string> set)
        {
            if (get(account) == null) throw new BackendException(PlayFabErrorCode.AccountNotLinked, "Account not linked");
            set(account, null);
            Accounts.Save();
        }

        internal static void LinkCustomId(Account account, string customId, bool? force)
        {
            if (string.IsNullOrEmpty(customId)) throw new BackendException(PlayFabErrorCode.InvalidParams, "Missing custom id");
            var holder = Accounts.Find(a => a != account && a.CustomIds.Contains(customId));
            if (holder != null)
            {
                if (force != true)
                    throw new BackendException(PlayFabErrorCode.LinkedAccountAlreadyClaimed, "Another account is already linked to this custom id");
                holder.CustomIds.Remove(customId);
            }
            if (!account.CustomIds.Contains(customId)) account.CustomIds.Add(customId);
            Accounts.Save();
        }

        // ------------------------------------------------------------------ title and player data

        internal static Dictionary<string, string> TitleData(IEnumerable<string> keys)
        {
            var all = Title.TitleDataStrings();
            if (keys == null) return all;
            return keys.Where(all.ContainsKey).Distinct().ToDictionary(k => k, k => all[k]);
        }

        internal static Dictionary<string, UserDataRecord> UserData(Account a, IEnumerable<string> keys, bool publicOnly)
        {
            var result = new Dictionary<string, UserDataRecord>();
            foreach (var pair in a.UserData)
            {
                if (keys != null && !keys.Contains(pair.Key)) continue;
                if (publicOnly && pair.Value.Permission != nameof(UserDataPermission.Public)) continue;
                result[pair.Key] = new UserDataRecord
                {
                    Value = pair.Value.Value,
                    LastUpdated = ParseTime(pair.Value.LastUpdated),
                    Permission = (UserDataPermission)Enum.Parse(typeof(UserDataPermission), pair.Value.Permission ?? "Private"),
                };
            }
            return result;
        }

        internal static uint UpdateUserData(Account a, Dictionary<string, string> data, List<string> remove, UserDataPermission? permission)
        {
            if (data != null)
                foreach (var pair in data)
                    a.UserData[pair.Key] = new DataRecord
                    {
                        Value = pair.Value,
                        LastUpdated = Now(),
                        Permission = (permission ?? UserDataPermission.Private).ToString(),
                    };
            if (remove != null)
                foreach (var key in remove) a.UserData.Remove(key);
            a.DataVersion++;
            Accounts.Save();
            return a.DataVersion;
        }

        internal static uint UpdateUserReadOnlyData(Account a, Dictionary<string, string> data)
        {
            foreach (var pair in data)
            {
                a.ReadOnlyData.TryGetValue(pair.Key, out var record);
                a.ReadOnlyData[pair.Key] = new DataRecord { Value = pair.Value, LastUpdated = Now(), Permission = record?.Permission ?? "Private" };
            }
            a.DataVersion++;
            Accounts.Save();
            return a.DataVersion;
        }

        // ------------------------------------------------------------------ catalog, stores, purchases

        /// <summary>The items of a catalog version; the primary (first) catalog of Catalog.json when the version is not given or not known.</summary>
        internal static List<CatalogItem> Catalog(string version)
        {
            var all = Title.Catalog();
            if (version == null || !all.Any(c => c.CatalogVersion == version))
                version = all.FirstOrDefault()?.CatalogVersion;
            return all.Where(c => c.CatalogVersion == version).ToList();
        }

        internal static GetStoreItemsResult Store(string version, string storeId)
        {
            var stores = Title.Stores();
            if (storeId == null || !stores.TryGetValue(storeId, out var items))
                throw new BackendException(PlayFabErrorCode.StoreNotFound, "Store not found: " + storeId);
            return new GetStoreItemsResult { CatalogVersion = version, StoreId = storeId, Store = items };
        }

        internal static PurchaseItemResult Purchase(Account account, PurchaseItemRequest request)
        {
            var item = Catalog(request.CatalogVersion).FirstOrDefault(c => c.ItemId == request.ItemId);
            if (item == null) throw new BackendException(PlayFabErrorCode.ItemNotFound, "Item not found: " + request.ItemId);

            var prices = item.VirtualCurrencyPrices;
            if (request.StoreId != null && Title.Stores().TryGetValue(request.StoreId, out var store))
                prices = store.FirstOrDefault(s => s.ItemId == item.ItemId)?.VirtualCurrencyPrices ?? prices;
            if (request.VirtualCurrency == null || prices == null || !prices.TryGetValue(request.VirtualCurrency, out uint price)
                || !account.VirtualCurrency.ContainsKey(request.VirtualCurrency))
                throw new BackendException(PlayFabErrorCode.WrongVirtualCurrency, "Item cannot be bought with " + request.VirtualCurrency);
            if (request.Price != price)
                throw new BackendException(PlayFabErrorCode.WrongPrice, "Price was " + request.Price + ", the item costs " + price);
            if (account.VirtualCurrency[request.VirtualCurrency] < price)
                throw new BackendException(PlayFabErrorCode.InsufficientFunds, "Insufficient funds");

            account.VirtualCurrency[request.VirtualCurrency] -= (int)price;

            var granted = new List<ItemInstance>();
            if (item.Bundle != null)
            {
                // A bundle hands out its contents; the bundle itself is reported but not kept.
                granted.Add(new ItemInstance
                {
                    ItemId = item.ItemId, ItemInstanceId = NewId(16), ItemClass = item.ItemClass,
                    CatalogVersion = item.CatalogVersion, DisplayName = item.DisplayName, PurchaseDate = DateTime.UtcNow, RemainingUses = 1,
                });
                if (item.Bundle.BundledVirtualCurrencies != null)
                    foreach (var currency in item.Bundle.BundledVirtualCurrencies)
                        account.VirtualCurrency[currency.Key] = account.VirtualCurrency.TryGetValue(currency.Key, out int had) ? had + (int)currency.Value : (int)currency.Value;
                if (item.Bundle.BundledItems != null)
                    foreach (var id in item.Bundle.BundledItems)
                        granted.Add(Instance(Grant(account, id, VariantOf(Title.Catalog().FirstOrDefault(c => c.ItemId == id)), 1)));
            }
            else
            {
                granted.Add(Instance(Grant(account, item.ItemId, VariantOf(item), 1, (int)price)));
            }
            Accounts.Save();
            return new PurchaseItemResult { Items = granted };
        }

        static string VariantOf(CatalogItem item)
        {
            if (item?.CustomData == null) return "";
            try { return (string)JObject.Parse(item.CustomData)["Variant"] ?? ""; }
            catch (JsonException) { return ""; }
        }

        /// <summary>Adds copies of an item: an instance of the same item and variant gains uses, else a new instance is made.</summary>
        internal static InventoryItem Grant(Account account, string itemId, string variant, int count, int unitPrice = 0)
        {
            variant = variant ?? "";
            var existing = account.Inventory.FirstOrDefault(i => i.ItemId == itemId && i.Variant == variant);
            if (existing != null)
            {
                existing.RemainingUses += count;
                return existing;
            }
            var catalogItem = Title.Catalog().FirstOrDefault(c => c.ItemId == itemId);
            var instance = new InventoryItem
            {
                ItemId = itemId,
                ItemInstanceId = NewId(16),
                ItemClass = catalogItem?.ItemClass,
                CatalogVersion = catalogItem?.CatalogVersion,
                DisplayName = catalogItem?.DisplayName,
                PurchaseDate = Now(),
                UnitPrice = unitPrice,
                RemainingUses = count,
                CustomData = new Dictionary<string, string> { { "Level", "1" }, { "Variant", variant } },
            };
            account.Inventory.Add(instance);
            return instance;
        }

        static ItemInstance Instance(InventoryItem i) => new ItemInstance
        {
            ItemId = i.ItemId,
            ItemInstanceId = i.ItemInstanceId,
            ItemClass = i.ItemClass,
            CatalogVersion = i.CatalogVersion,
            DisplayName = i.DisplayName,
            PurchaseDate = ParseTime(i.PurchaseDate),
            RemainingUses = i.RemainingUses,
            CustomData = new Dictionary<string, string>(i.CustomData),
        };

        // ------------------------------------------------------------------ leaderboards

        internal static List<PlayerLeaderboardEntry> Leaderboard(string statistic, int start, int? max, PlayerProfileViewConstraints constraints)
        {
            var ranked = Ranked(statistic);
            int count = Math.Max(1, Math.Min(max ?? 10, 100));
            return ranked.Skip(Math.Max(0, start)).Take(count)
                         .Select(e => Entry(e.account, e.value, e.position, statistic, constraints)).ToList();
        }

        internal static List<PlayerLeaderboardEntry> LeaderboardAround(Account player, string statistic, int? max, PlayerProfileViewConstraints constraints)
        {
            var ranked = Ranked(statistic);
            if (!ranked.Any(e => e.account == player))
                ranked.Add((player, 0, ranked.Count));
            int count = Math.Max(1, Math.Min(max ?? 10, 100));
            int index = ranked.FindIndex(e => e.account == player);
            int start = Math.Max(0, Math.Min(index - (count - 1) / 2, ranked.Count - count));
            return ranked.Skip(start).Take(count)
                         .Select(e => Entry(e.account, e.value, e.position, statistic, constraints)).ToList();
        }

        static List<(Account account, int value, int position)> Ranked(string statistic)
        {
            if (string.IsNullOrEmpty(statistic)) throw new BackendException(PlayFabErrorCode.InvalidParams, "StatisticName is required");
            return Accounts.All.Where(a => a.Statistics.ContainsKey(statistic))
                           .OrderByDescending(a => a.Statistics[statistic].Value)
                           .ThenBy(a => a.Created, StringComparer.Ordinal)
                           .Select((a, i) => (a, a.Statistics[statistic].Value, i)).ToList();
        }

        static PlayerLeaderboardEntry Entry(Account a, int value, int position, string statistic, PlayerProfileViewConstraints c)
        {
            c = c ?? new PlayerProfileViewConstraints { ShowDisplayName = true };
            return new PlayerLeaderboardEntry
            {
                PlayFabId = a.PlayFabId,
                DisplayName = a.DisplayName,
                StatValue = value,
                Position = position,
                Profile = new PlayerProfileModel
                {
                    PlayerId = a.PlayFabId,
                    DisplayName = c.ShowDisplayName ? a.DisplayName : null,
                    Locations = c.ShowLocations ? new List<LocationModel>() : null, // the stand-in knows no locations
                    Statistics = c.ShowStatistics
                        ? a.Statistics.Select(s => new StatisticModel { Name = s.Key, Value = s.Value.Value, Version = s.Value.Version }).ToList()
                        : null,
                },
            };
        }
    }

    /// <summary>A failure the backend answers with; becomes the PlayFabError of the error callback.</summary>
    internal class BackendException : Exception
    {
        public readonly PlayFabErrorCode Code;
        public readonly Dictionary<string, List<string>> Details;

        public BackendException(PlayFabErrorCode code, string message, Dictionary<string, List<string>> details = null) : base(message)
        {
            Code = code;
            Details = details;
        }

        public int HttpCode
        {
            get
            {
                switch (Code)
                {
                    case PlayFabErrorCode.ServiceUnavailable: return 503;
                    case PlayFabErrorCode.NotAuthenticated: return 401;
                    case PlayFabErrorCode.Unknown: return 500;
                    default: return 400;
                }
            }
        }

        public PlayFabError ToError(object customData)
        {
            int http = HttpCode;
            return new PlayFabError
            {
                HttpCode = http,
                HttpStatus = http == 503 ? "ServiceUnavailable" : http == 401 ? "Unauthorized" : http == 500 ? "InternalServerError" : "BadRequest",
                Error = Code,
                ErrorMessage = Message,
                ErrorDetails = Details,
                CustomData = customData,
            };
        }
    }

    /// <summary>The accounts file: read when first needed (and again when another program changed it), written after each change.</summary>
    internal class AccountStore
    {
        public readonly string Path;
        public List<Account> All = new List<Account>();
        DateTime stamp;

        class FileShape { public List<Account> Accounts = new List<Account>(); }

        public AccountStore(string path)
        {
            Path = path;
            Load();
        }

        public Account Find(Func<Account, bool> match) => All.FirstOrDefault(match);

        void Load()
        {
            All = new List<Account>();
            stamp = default;
            if (!File.Exists(Path)) return;
            var shape = JsonConvert.DeserializeObject<FileShape>(File.ReadAllText(Path));
            All = shape?.Accounts ?? new List<Account>();
            stamp = File.GetLastWriteTimeUtc(Path);
        }

        public void ReloadIfChanged()
        {
            if (File.Exists(Path) && File.GetLastWriteTimeUtc(Path) != stamp) Load();
        }

        public void Save()
        {
            var dir = System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(Path));
            if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
            var temp = Path + ".tmp";
            File.WriteAllText(temp, JsonConvert.SerializeObject(new FileShape { Accounts = All }, Formatting.Indented));
            // The file is written beside the target and then moved over it, so another program
            // reading the accounts file never finds it half written.
            File.Move(temp, Path, true);
            stamp = File.GetLastWriteTimeUtc(Path);
        }
    }

    /// <summary>The stand-in's data files: TitleData.json (the title data keys), Catalog.json, Stores.json, NewPlayer.json.</summary>
    internal class TitleFiles
    {
        readonly string folder;
        JObject titleData;
        List<CatalogItem> catalog;
        Dictionary<string, List<StoreItem>> stores;
        JObject newPlayer;

        public TitleFiles(string folder) { this.folder = folder; }

        JToken Read(string name)
        {
            var path = Path.Combine(folder, name);
            if (!File.Exists(path))
                throw new BackendException(PlayFabErrorCode.Unknown, "Stand-in data file missing: " + path);
            using (var reader = new JsonTextReader(new StreamReader(path)) { DateParseHandling = DateParseHandling.None })
                return JToken.ReadFrom(reader);
        }

        public JObject TitleDataObject() => titleData ?? (titleData = (JObject)Read("TitleData.json"));

        /// <summary>Each title data key with its value as PlayFab keeps it: a string (JSON text for objects and arrays).</summary>
        public Dictionary<string, string> TitleDataStrings() =>
            TitleDataObject().Properties().ToDictionary(p => p.Name,
                p => p.Value.Type == JTokenType.String ? (string)p.Value : p.Value.ToString(Formatting.None));

        /// <summary>A fresh copy of the title data for the rules.</summary>
        public HeliumMetagame.DataModels.TitleData TitleData() =>
            TitleDataObject().ToObject<HeliumMetagame.DataModels.TitleData>(PlayFabJsonSettings.Serializer);

        public List<CatalogItem> Catalog()
        {
            if (catalog == null)
            {
                var file = Read("Catalog.json");
                catalog = new List<CatalogItem>();
                foreach (var version in (JObject)file)
                    foreach (var item in version.Value.ToObject<List<CatalogItem>>(PlayFabJsonSettings.Serializer))
                    {
                        item.CatalogVersion = item.CatalogVersion ?? version.Key;
                        catalog.Add(item);
                    }
            }
            return catalog;
        }

        public Dictionary<string, List<StoreItem>> Stores() =>
            stores ?? (stores = Read("Stores.json").ToObject<Dictionary<string, List<StoreItem>>>(PlayFabJsonSettings.Serializer));

        public JObject NewPlayer() => newPlayer ?? (newPlayer = (JObject)Read("NewPlayer.json"));
    }
}

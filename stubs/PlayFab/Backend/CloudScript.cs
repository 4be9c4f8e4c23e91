// Stand-in for the PlayFab backend: the game's CloudScript functions (the absent server half), answered by handing on
// to the HeliumMetagame rules: getPlayerData, applyActions, applyRewards, openCrates, getTime, getPlayerProfile, getSecurePacket.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using HeliumMetagame;
using HeliumMetagame.Actions;
using HeliumMetagame.DataModels;
using HeliumMetagame.DataModels.Entities;
using HeliumMetagame.Systems;
using HeliumMetagame.Util;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PlayFab.ClientModels;
using PlayFab.Json;

namespace PlayFab.Backend
{
    internal static class CloudScript
    {
        /// <summary>Runs a function for the logged-in player; returns its result object (serialized by the caller) and fills the log.</summary>
        public static object Execute(string playFabId, string functionName, JToken parameter, List<LogStatement> logs)
        {
            CloudScriptBindings.Bind();
            var account = PlayFabBackend.Get(playFabId);
            using (new LogCapture(logs))
            {
                // Whatever a function throws leaves Execute as an exception. On PlayFab, an
                // exception in a handler comes back in the result's Error field instead.
                switch (functionName)
                {
                    case "getPlayerData": return GetPlayerData(account);
                    case "applyActions": return ApplyActions(account, parameter);
                    case "applyRewards": return ApplyRewards(account, parameter);
                    case "openCrates": return OpenCrates(account, parameter);
                    case "getTime": return (ulong)TimeUtil.GetLocalUTCNow();
                    case "getPlayerProfile": return GetPlayerProfile(parameter);
                    case "getSecurePacket": return GetSecurePacket(account);
                    default:
                        throw new BackendException(PlayFabErrorCode.CloudScriptNotFound, "No CloudScript function named '" + functionName + "'");
                }
            }
        }

        // ------------------------------------------------------------------ functions

        static Player GetPlayerData(Account account)
        {
            SetUpPlayer(account);
            PlayFabBackend.Accounts.Save();
            Logger.LogInfo("Loaded player " + account.PlayFabId);
            return BuildPlayer(account);
        }

        static object ApplyActions(Account account, JToken parameter)
        {
            var queue = parameter as JObject ?? throw new BackendException(PlayFabErrorCode.InvalidParams, "applyActions needs an action queue");
            int id = (int?)queue["ID"] ?? 0;
            var actions = new List<MetagameAction>();
            foreach (var token in queue["Actions"] as JArray ?? new JArray())
            {
                var action = RebuildAction(token as JObject);
                if (action != null) actions.Add(action);
            }

            var player = BuildPlayer(account);
            RunRules(player, manager => manager.ExecuteActionQueue(actions.ToArray()));
            StorePlayer(account, player);
            return new { ID = id, Executed = actions.Count };
        }

        /// <summary>A finished match's rewards, sent by the player who played it with its secure packet (the one getSecurePacket signed for
        /// this player): run as applyActions runs its actions, then the player's planet follows the skill rating.</summary>
        static object ApplyRewards(Account account, JToken parameter)
        {
            var request = parameter as JObject ?? throw new BackendException(PlayFabErrorCode.InvalidParams, "applyRewards needs a rewards request");
            string packet = (string)request["SecurePacket"], salt = (string)request["SecurePacketSalt"];
            if (packet == null || salt == null || (string)request["SecurePacketHash"] != Sign(packet, salt)
                || (string)JObject.Parse(packet)["PlayFabId"] != account.PlayFabId)
                throw new BackendException(PlayFabErrorCode.NotAuthenticated, "The rewards' secure packet is not this player's");
            var actions = (request["Actions"] as JArray ?? new JArray()).Select(t => RebuildAction(t as JObject)).Where(a => a is MatchRewardAction).ToArray();

            var player = BuildPlayer(account);
            RunRules(player, manager =>
            {
                manager.ExecuteActionQueue(actions);
                player.TitleData.Config.PlanetInfo.UpdateCurrentPlanet(player);
            });
            StorePlayer(account, player);
            return new { Executed = actions.Length };
        }

        /// <summary>An action is rebuilt from its Type name through its copy constructor, as the server did.</summary>
        static MetagameAction RebuildAction(JObject data)
        {
            var typeName = (string)data?["Type"];
            var type = typeof(MetagameAction).Assembly.GetTypes()
                .FirstOrDefault(t => t.Name == typeName && typeof(MetagameAction).IsAssignableFrom(t) && !t.IsAbstract);
            if (type == null)
            {
                Logger.LogError("Unknown action type '" + typeName + "'");
                return null;
            }
            var copyConstructor = type.GetConstructor(new[] { type });
            if (copyConstructor == null)
            {
                Logger.LogError("Action " + typeName + " has no copy constructor; it cannot be run on the server");
                return null;
            }
            var raw = RuntimeHelpers.GetUninitializedObject(type);
            using (var reader = data.CreateReader())
                PlayFabJsonSettings.Serializer.Populate(reader, raw);
            return (MetagameAction)copyConstructor.Invoke(new[] { raw });
        }

        static LootGrants OpenCrates(Account account, JToken parameter)
        {
            bool verbose = (bool?)parameter?["verbose"] ?? false;
            var player = BuildPlayer(account);
            var crates = player.TitleData.Crates;
            var grants = new LootGrants();
            var opened = new List<string>();

            foreach (var item in player.UserInventory.list.ToArray())
            {
                var key = CrateDefinition.CreateKey(item.ItemId, item.CustomData.Variant.value);
                if (!crates.TryGetValue(key, out var crate))
                {
                    if (!crates.Keys.Any(k => k.StartsWith(item.ItemId + "_", StringComparison.Ordinal))) continue; // not a crate
                    key = CrateDefinition.CreateKey(item.ItemId, "1");
                    if (!crates.TryGetValue(key, out crate))
                    {
                        Logger.LogError("Crate " + item.ItemId + " (variant '" + item.CustomData.Variant.value + "') has no definition");
                        continue;
                    }
                }
                for (int n = 0; n < Math.Max(1, item.RemainingUses.value); n++)
                {
                    Roll(player, crate, grants, verbose);
                    opened.Add(key);
                }
            }

            player.UserInventory.list = player.UserInventory.list.Where(i => !IsCrate(crates, i)).ToArray();
            grants.OpenedCrates = opened.ToArray();
            if (opened.Count > 0)
                RunRules(player, _ =>
                {
                    var err = new GrantRewardsAction(grants.ItemGrants, grants.CurrencyGrants).Execute(player);
                    if (!string.IsNullOrEmpty(err)) Logger.LogError(err);
                });
            StorePlayer(account, player);
            Logger.LogInfo("Opened " + opened.Count + " crate(s)");
            return grants;
        }

        static bool IsCrate(Dictionary<string, CrateDefinition> crates, EntityItem item) =>
            crates.Keys.Any(k => k.StartsWith(item.ItemId + "_", StringComparison.Ordinal));

        /// <summary>Rolls one crate: entries without weight are all given; of the weighted ones, one is picked by weight.
        /// Entries above the player's planet are skipped. Each entry gives Min..Max of its currency, item or loot table.</summary>
        static void Roll(Player player, CrateDefinition crate, LootGrants grants, bool verbose)
        {
            int planet = player.PlayerStatistics.GetValueByName("Planet")?.value ?? 0;
            var eligible = (crate.Contents ?? new LootEntryDefinition[0]).Where(e => e != null && planet >= e.MinimumPlanet).ToList();
            var chosen = eligible.Where(e => e.Weight <= 0).ToList();
            var weighted = eligible.Where(e => e.Weight > 0).ToList();
            if (weighted.Count > 0)
            {
                int roll = Dice(0, weighted.Sum(e => e.Weight));
                foreach (var e in weighted)
                {
                    if (roll < e.Weight) { chosen.Add(e); break; }
                    roll -= e.Weight;
                }
            }

            foreach (var entry in chosen)
            {
                int count = entry.Max > entry.Min ? Dice(entry.Min, entry.Max + 1) : entry.Min;
                if (count <= 0) continue;
                if (verbose) Logger.LogInfo(crate.Key + ": " + entry.Type + " " + entry.Entry + " x" + count);
                switch (entry.Type)
                {
                    case LootType.Currency:
                        grants.AddCurrency(entry.Entry, count);
                        break;
                    case LootType.Item:
                        grants.AddItem(entry.Entry, count);
                        break;
                    case LootType.LootTable:
                        RollTable(player, entry.Entry, count, grants);
                        break;
                    case LootType.Bundle:
                        var bundle = PlayFabBackend.Title.Catalog().FirstOrDefault(c => c.ItemId == entry.Entry)?.Bundle;
                        if (bundle == null) { Logger.LogError("Bundle " + entry.Entry + " is not in the catalog"); break; }
                        for (int n = 0; n < count; n++)
                        {
                            foreach (var id in bundle.BundledItems ?? new List<string>()) grants.AddItem(id, 1);
                            foreach (var c in bundle.BundledVirtualCurrencies ?? new Dictionary<string, uint>()) grants.AddCurrency(c.Key, (int)c.Value);
                        }
                        break;
                }
            }
        }

        /// <summary>A loot table named after a rarity ("CommonItems", "RareItems", ...) gives its copies of one obtainable entity of that rarity,
        /// picked at random: a crate's cards are one per entry, as many as the client's reveal shows (six at most).</summary>
        static void RollTable(Player player, string table, int count, LootGrants grants)
        {
            var rarityName = table != null && table.EndsWith("Items") ? table.Substring(0, table.Length - "Items".Length) : table;
            if (!Enum.TryParse(rarityName, true, out EntityRarityDefinition rarity))
            {
                Logger.LogError("Unknown loot table '" + table + "'");
                return;
            }
            var pool = player.TitleData.Entities
                .Where(e => e.Value.Enabled && !e.Value.IncludedAutomatically && !e.Value.HiddenFromRoster && e.Value.Rarity == rarity)
                .Select(e => e.Key).OrderBy(k => k, StringComparer.Ordinal).ToList();
            if (pool.Count == 0)
            {
                Logger.LogWarning("Loot table '" + table + "' has no entities");
                return;
            }
            grants.AddItem(pool[Dice(0, pool.Count)], count);
        }

        static int Dice(int min, int maxExclusive)
        {
            lock (PlayFabBackend.Random) return PlayFabBackend.Random.Next(min, maxExclusive);
        }

        static object GetPlayerProfile(JToken parameter)
        {
            var id = (string)parameter?["PlayfabId"] ?? (string)parameter?["PlayFabId"];
            var account = PlayFabBackend.Accounts.Find(a => a.PlayFabId == id);
            if (account == null) return null;
            var player = BuildPlayer(account);
            var entities = player.TitleData.Entities ?? new Dictionary<string, EntityDefinition>();
            var data = player.UserReadOnlyData;
            var deck = data.Decks.Value.list.ElementAtOrDefault(data.SelectedDeck.Value.value);
            var deckIds = deck?.Entities.list.Select(s => s.value).Where(s => !string.IsNullOrEmpty(s)) ?? Enumerable.Empty<string>();
            var owned = new HashSet<string>(player.UserInventory.list.Select(i => i.ItemId));
            var current = entities.Where(e => owned.Contains(e.Key) && (e.Value.IncludedAutomatically || deckIds.Contains(e.Key)) && !e.Value.HiddenFromRoster)
                                  .Select(e => e.Key).ToArray();

            var profile = new JObject
            {
                ["CurrentDeck"] = new JArray(current),
                ["PlayerStatistics"] = new JArray(account.Statistics.Select(s => new JObject { ["Name"] = s.Key, ["Value"] = s.Value.Value, ["Version"] = s.Value.Version })),
                ["PlayerInventory"] = new JArray(player.UserInventory.list.Select(i => new JObject { ["Name"] = i.ItemId, ["Level"] = i.CustomData.Level.value })),
            };
            if (account.DisplayName != null) profile["DisplayName"] = account.DisplayName;
            if (account.UserData.TryGetValue("CardHistory", out var history) && history.Permission == nameof(UserDataPermission.Public))
            {
                try { profile["CardHistory"] = JToken.Parse(history.Value); }
                catch (JsonException) { Logger.LogWarning("CardHistory of " + id + " is not JSON"); }
            }
            return profile;
        }

        static object GetSecurePacket(Account account)
        {
            var packet = new JObject
            {
                ["PlayFabId"] = account.PlayFabId,
                ["SessionTicket"] = account.SessionTicket,
                ["DisplayName"] = account.DisplayName,
                ["Issued"] = TimeUtil.GetLocalUTCNow(),
            }.ToString(Formatting.None);
            var salt = PlayFabBackend.NewId(16);
            return new Dictionary<string, string>
            {
                { "SecurePacket", packet },
                { "SecurePacketSalt", salt },
                { "SecurePacketHash", Sign(packet, salt) },
            };
        }

        internal static string Sign(string packet, string salt)
        {
            using (var sha = SHA256.Create())
                return Convert.ToHexString(sha.ComputeHash(Encoding.UTF8.GetBytes(salt + packet + PlayFabBackend.SecretKey)));
        }

        // ------------------------------------------------------------------ new players

        /// <summary>Gives an account what NewPlayer.json says a new player has: starting items (once), and any missing
        /// currency, statistic or read-only data key.</summary>
        internal static void SetUpPlayer(Account account)
        {
            var setup = PlayFabBackend.Title.NewPlayer();
            if (!account.PlayerSetUp)
            {
                foreach (var item in setup["Inventory"] as JArray ?? new JArray())
                {
                    var granted = PlayFabBackend.Grant(account, (string)item["ItemId"], (string)item["Variant"] ?? "", (int?)item["Count"] ?? 1);
                    if (item["Level"] != null) granted.CustomData["Level"] = ((int)item["Level"]).ToString();
                }
                account.PlayerSetUp = true;
            }
            foreach (var pair in setup["VirtualCurrency"] as JObject ?? new JObject())
                if (!account.VirtualCurrency.ContainsKey(pair.Key)) account.VirtualCurrency[pair.Key] = (int)pair.Value;
            foreach (var pair in setup["Statistics"] as JObject ?? new JObject())
                if (!account.Statistics.ContainsKey(pair.Key)) account.Statistics[pair.Key] = new StatisticRecord { Value = (int)pair.Value };
            foreach (var pair in setup["ReadOnlyData"] as JObject ?? new JObject())
                if (!account.ReadOnlyData.ContainsKey(pair.Key))
                    account.ReadOnlyData[pair.Key] = new DataRecord { Value = pair.Value.ToString(Formatting.None), LastUpdated = PlayFabBackend.Now() };
        }

        // ------------------------------------------------------------------ account <-> rules' Player

        static readonly FieldInfo[] PlayerDataFields = typeof(PlayerData).GetFields(BindingFlags.Public | BindingFlags.Instance)
            .Where(f => f.FieldType.GetField("Value") != null).ToArray();

        /// <summary>The rules' view of an account: inventory, currencies, title data, statistics, read-only data and account info.</summary>
        internal static Player BuildPlayer(Account account)
        {
            var readOnly = new PlayerData();
            foreach (var field in PlayerDataFields)
            {
                var wrapper = Activator.CreateInstance(field.FieldType);
                var valueField = field.FieldType.GetField("Value");
                account.ReadOnlyData.TryGetValue(field.Name, out var record);
                object value = record?.Value == null ? null
                    : JsonConvert.DeserializeObject(record.Value, valueField.FieldType, PlayFabJsonSettings.Settings);
                if (value == null)
                    throw new BackendException(PlayFabErrorCode.Unknown, "Read-only data '" + field.Name + "' missing for " + account.PlayFabId);
                valueField.SetValue(wrapper, value);
                field.FieldType.GetField("LastUpdated").SetValue(wrapper, record.LastUpdated);
                field.FieldType.GetField("Permission").SetValue(wrapper, record.Permission);
                field.SetValue(readOnly, wrapper);
            }

            var player = new Player
            {
                UserInventory = new DirtyArray<EntityItem> { list = account.Inventory.Select(ToEntityItem).ToArray() },
                UserVirtualCurrency = new DirtyDict<string, DInt> { dict = account.VirtualCurrency.ToDictionary(p => p.Key, p => Int(p.Value)) },
                TitleData = PlayFabBackend.Title.TitleData(),
                PlayerStatistics = new DirtyArray<PlayerStatistic>
                {
                    list = account.Statistics.Select(s => new PlayerStatistic { StatisticName = s.Key, Value = Int(s.Value.Value), Version = s.Value.Version }).ToArray()
                },
                UserDataVersion = (int)account.DataVersion,
                UserReadOnlyData = readOnly,
                AccountInfo = new HeliumMetagame.DataModels.AccountInfo
                {
                    PlayFabId = account.PlayFabId,
                    Created = account.Created,
                    TitleInfo = new TitleInfo
                    {
                        DisplayName = account.DisplayName,
                        Origination = account.Origination,
                        Created = account.Created,
                        FirstLogin = account.FirstLogin,
                        LastLogin = account.LastLogin,
                    },
                },
            };
            player.Init();
            return player;
        }

        static DInt Int(int v) => new DInt { value = v, originalValue = v };

        static EntityItem ToEntityItem(InventoryItem i)
        {
            i.CustomData.TryGetValue("Level", out var level);
            return new EntityItem
            {
                ItemId = i.ItemId,
                ItemInstanceId = i.ItemInstanceId,
                PurchaseDate = i.PurchaseDate,
                CatalogVersion = i.CatalogVersion,
                DisplayName = i.DisplayName,
                UnitPrice = i.UnitPrice,
                RemainingUses = Int(i.RemainingUses),
                CustomData = new EntityItemData
                {
                    Level = Int(int.TryParse(level, out var l) ? l : 1),
                    Variant = new DString { value = i.Variant, originalValue = i.Variant },
                },
            };
        }

        /// <summary>Writes the rules' changes back into the account.</summary>
        internal static void StorePlayer(Account account, Player player)
        {
            var inventory = new List<InventoryItem>();
            foreach (var e in player.UserInventory.list)
            {
                var item = account.Inventory.FirstOrDefault(i => e.ItemInstanceId != null && i.ItemInstanceId == e.ItemInstanceId);
                if (item == null)
                {
                    var catalogItem = PlayFabBackend.Title.Catalog().FirstOrDefault(c => c.ItemId == e.ItemId);
                    item = new InventoryItem
                    {
                        ItemId = e.ItemId,
                        ItemInstanceId = PlayFabBackend.NewId(16),
                        ItemClass = catalogItem?.ItemClass,
                        CatalogVersion = catalogItem?.CatalogVersion,
                        DisplayName = catalogItem?.DisplayName,
                        PurchaseDate = PlayFabBackend.Now(),
                    };
                }
                item.RemainingUses = e.RemainingUses?.value ?? 1;
                item.CustomData["Level"] = (e.CustomData?.Level?.value ?? 1).ToString();
                item.CustomData["Variant"] = e.CustomData?.Variant?.value ?? "";
                inventory.Add(item);
            }
            account.Inventory = inventory;

            foreach (var pair in player.UserVirtualCurrency.dict) account.VirtualCurrency[pair.Key] = pair.Value.value;
            foreach (var stat in player.PlayerStatistics.list)
            {
                if (!account.Statistics.TryGetValue(stat.StatisticName, out var record))
                    account.Statistics[stat.StatisticName] = record = new StatisticRecord { Version = stat.Version };
                record.Value = stat.Value.value;
            }

            bool changed = false;
            foreach (var field in PlayerDataFields)
            {
                var wrapper = field.GetValue(player.UserReadOnlyData);
                if (wrapper == null) continue;
                var json = JsonConvert.SerializeObject(field.FieldType.GetField("Value").GetValue(wrapper), PlayFabJsonSettings.Settings);
                if (account.ReadOnlyData.TryGetValue(field.Name, out var record) && record.Value == json) continue;
                account.ReadOnlyData[field.Name] = new DataRecord { Value = json, LastUpdated = PlayFabBackend.Now(), Permission = record?.Permission ?? "Private" };
                changed = true;
            }
            if (changed) account.DataVersion++;
            PlayFabBackend.Accounts.Save();
        }

        /// <summary>Runs the rules on the server's copy of a player. The systems the MetagameManager makes register
        /// themselves in static Instance properties, which the client's own systems also use: those are put back after.</summary>
        static void RunRules(Player player, Action<MetagameManager> run)
        {
            var xp = XpRewardSystem.Instance;
            var leveling = PlayerLevelingSystem.Instance;
            try
            {
                run(new MetagameManager(player));
            }
            finally
            {
                SetInstance(typeof(XpRewardSystem), xp);
                SetInstance(typeof(PlayerLevelingSystem), leveling);
            }
        }

        static void SetInstance(Type type, object value) =>
            type.GetProperty("Instance", BindingFlags.Public | BindingFlags.Static)?.SetValue(null, value);

        /// <summary>While a function runs, the rules' log goes into the call's Logs (as CloudScript's log did), not to the client's log.</summary>
        sealed class LogCapture : IDisposable
        {
            readonly Action<string> info = Logger.EvtLogInfo, warning = Logger.EvtLogWarning, error = Logger.EvtLogError;
            readonly Action<string, Exception> exception = Logger.EvtLogException;

            public LogCapture(List<LogStatement> logs)
            {
                Logger.EvtLogInfo = s => logs.Add(new LogStatement { Level = "Info", Message = s });
                Logger.EvtLogWarning = s => logs.Add(new LogStatement { Level = "Warning", Message = s });
                Logger.EvtLogError = s => logs.Add(new LogStatement { Level = "Error", Message = s });
                Logger.EvtLogException = (s, e) => logs.Add(new LogStatement { Level = "Error", Message = s + "\n" + e });
            }

            public void Dispose()
            {
                Logger.EvtLogInfo = info;
                Logger.EvtLogWarning = warning;
                Logger.EvtLogError = error;
                Logger.EvtLogException = exception;
            }
        }
    }
}

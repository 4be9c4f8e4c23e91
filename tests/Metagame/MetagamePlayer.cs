/*
 * Builds test players for the metagame rules. Load wires the static Host and Logger hooks,
 * deserializes a fixed player with its title data and initializes it. The extension methods run
 * action queues and read or prepare parts of the player. Warnings, errors and exceptions go into
 * one static list that Load and each Run clear, so Run and Log report only what the last run
 * produced. Refused also checks that a failed action leaves the serialized player unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using HeliumMetagame.Actions;
using HeliumMetagame.DataModels;
using HeliumMetagame.Systems;
using HeliumMetagame.Util;
using Newtonsoft.Json;
using Xunit;

namespace Tests.Metagame;

// The rules share static Host bindings, Logger events and the TimeUtil clock, so these tests run alone.
[CollectionDefinition("Metagame", DisableParallelization = true)]
public class MetagameCollection { }

// Binds the Host as the client's MetagameBindings does and loads a Player from getPlayerData JSON, then Init().
public static class MetagamePlayer
{
    /// <summary>
    /// Every test shares this list through the static Logger hooks, so it relies on the collection
    /// running its tests one at a time.
    /// </summary>
    static readonly List<string> log = new List<string>();

    /// <summary>
    /// Keys and strings use single quotes, which Json.NET accepts when reading. The inventory has
    /// five items and the player holds 1000 SO and 100 PR. Deck 0 holds turret and then an empty
    /// place, the three crate slots are empty with unlock time -1, and daily deal d1 has card 1
    /// bought. The tests' expected numbers come from the costs, thresholds and config in TitleData.
    /// </summary>
    const string Json = @"{
UserInventory:{list:[
 {ItemId:'ship-building',RemainingUses:{value:1},CustomData:{Level:{value:1}}},
 {ItemId:'turret',RemainingUses:{value:5},CustomData:{Level:{value:1}}},
 {ItemId:'mortar',RemainingUses:{value:1},CustomData:{Level:{value:1}}},
 {ItemId:'auto',RemainingUses:{value:1},CustomData:{Level:{value:1}}},
 {ItemId:'hidden',RemainingUses:{value:1},CustomData:{Level:{value:1}}}]},
UserVirtualCurrency:{dict:{SO:{value:1000},PR:{value:100}}},
PlayerStatistics:{list:[
 {StatisticName:'Level',Value:{value:1}},{StatisticName:'XP',Value:{}},{StatisticName:'Planet',Value:{}},
 {StatisticName:'Games Played',Value:{}},{StatisticName:'Wins',Value:{}},{StatisticName:'Losses',Value:{}},
 {StatisticName:'Skill Rating',Value:{}},{StatisticName:'Skill Record High',Value:{}},{StatisticName:'Win Streak',Value:{}},
 {StatisticName:'Record Win Streak',Value:{}},{StatisticName:'3 Star Victories',Value:{}}]},
UserReadOnlyData:{
 Decks:{Value:{list:[{Entities:{list:[{value:'turret'},{}]}},{Entities:{list:[{},{}]}}]}},
 SelectedDeck:{Value:{}},CampaignLevel:{Value:{value:4}},BattleStats:{Value:{dict:{}}},DevOptions:{Value:{}},
 NextSupplyCrateTimeSeconds:{Value:{}},PlanetCrateProgress:{Value:{}},CrateCycle:{Value:{}},
 CrateSlots:{Value:{Slots:{list:[
  {ID:0,CrateType:{},CrateVariant:{},UnlockTime:{value:-1}},{ID:1,CrateType:{},CrateVariant:{},UnlockTime:{value:-1}},
  {ID:2,CrateType:{},CrateVariant:{},UnlockTime:{value:-1}}]}}},
 DailyDealHistory:{Value:{Id:{value:'d1'},Availability:{list:[{value:true},{value:false},{value:true},{value:true},{value:true},{value:true}]}}}},
TitleData:{
 EntityStats:{'ship-building':{UpgradeCost:[0,100,200],MinimumShipLevel:[1,1,1]},
  turret:{UpgradeCost:[0,100,200],UpgradeCardCost:[0,2,4],MinimumShipLevel:[1,1,2],UpgradeXP:[0,10,20]},
  laser:{UpgradeCost:[0,50],UpgradeCardCost:[0,1],MinimumShipLevel:[1,1],UpgradeXP:[0,5]}},
 Entities:{turret:{},mortar:{},laser:{},auto:{IncludedAutomatically:true},hidden:{HiddenFromRoster:true}},
 PlayerLevels:[{MinimumXP:0},{MinimumXP:50},{MinimumXP:100}],
 ShipLevels:[{MinimumPlayerLevel:1},{MinimumPlayerLevel:2},{MinimumPlayerLevel:3}],
 CrateSlots:[{ID:0,UnlockLevel:1},{ID:1,UnlockLevel:1},{ID:2,UnlockLevel:2}],
 Crates:{SilverCrate_1:{Type:'SilverCrate',Variant:'1',Tags:['Planet:0'],UnlockTime:3600},
  SilverCrate_2:{Type:'SilverCrate',Variant:'2',Tags:['Planet:1'],UnlockTime:7200},
  GoldCrate_1:{Type:'GoldCrate',Variant:'1',Tags:['Planet:0'],UnlockTime:14400}},
 CrateCycle:['SilverCrate','GoldCrate'],
 Config:{SupplyCrateIntervalHours:4,PlanetCrateWinRequirement:10,ActionSendInterval:5,TimeBuyInterval:10,TimeBuyPremiumPerInterval:2,
  ConversionRate:{SO:{CurrencyDefinitions:[{Max:100,Rate:10},{Max:1000,Rate:20}]}}}}}";

    public static Player Load(bool dev = false)
    {
        // Info messages are dropped, and only warnings, errors and exceptions reach the log. An
        // exception is logged as its message, its type name and its text.
        Logger.EvtLogInfo = s => { };
        Logger.EvtLogWarning = log.Add;
        Logger.EvtLogError = log.Add;
        Logger.EvtLogException = (s, e) => log.Add(s + " " + e.GetType().Name + ": " + e.Message);
        Host.Platform = Platform.Unity;
        // Each context binding invokes the delegate at once, and dynamic dispatch lets one binding
        // call delegates of any parameter types.
        Host.CallInContext0 = (action, context) => action();
        Host.CallInContext1 = (action, a, context) => ((dynamic)action)((dynamic)a);
        Host.CallInContext2 = (action, a, b, context) => ((dynamic)action)((dynamic)a, (dynamic)b);
        Host.IsNull = o => o == null;
        Host.Random = Random.Shared.Next;
        // Returns a new array one element longer with the item last, without modifying the array
        // passed in, so the result is what holds the item.
        Host.ListAdd = (list, item) =>
        {
            var grown = Array.CreateInstance(list.GetType().GetElementType(), ((Array)list).Length + 1);
            ((Array)list).CopyTo(grown, 0);
            grown.SetValue(item, grown.Length - 1);
            return grown;
        };
        // Clears messages left by an earlier test before this player is built.
        log.Clear();

        var player = JsonConvert.DeserializeObject<Player>(Json);
        // The developer flag is set before Init runs.
        player.UserReadOnlyData.DevOptions.Value.IsDev = dev;
        player.Init();
        return player;
    }

    // As MetagameSystem.ExecuteClientAction: stamp with the clock, run the queue; returns the warnings and errors logged.
    public static string Run(this MetagameManager manager, params MetagameAction[] actions)
    {
        // Each run starts from an empty log, so the returned text covers only this queue.
        log.Clear();
        // Every action is stamped with the current clock, which overwrites any TimeStamp the test
        // set. Tests that need their own timestamps call ExecuteActionQueue directly.
        foreach (var action in actions)
            action.TimeStamp = TimeUtil.GetTime();
        manager.ExecuteActionQueue(actions);
        return Log;
    }

    /// <summary>
    /// Wraps the player in a new MetagameManager for each call.
    /// </summary>
    public static string Run(this Player player, params MetagameAction[] actions) => new MetagameManager(player).Run(actions);

    // Runs an action that must fail: an error is logged and the player is left as it was.
    public static string Refused(this Player player, MetagameAction action)
    {
        // Serializing the whole player before and after means a change to any serialized field
        // fails the check, not only a change to the field a test reads.
        var before = JsonConvert.SerializeObject(player);
        var result = player.Run(action);
        // A failure is logged as the action's type name, then " Failed! - " and the reason, for
        // example "PlanetCrateAction Failed! - Player didn't have enough wins yet."
        Assert.Contains(action.GetType().Name + " Failed! - ", result);
        Assert.Equal(before, JsonConvert.SerializeObject(player));
        return result;
    }

    /// <summary>
    /// Messages are joined with newlines, and the text is empty when nothing was logged.
    /// </summary>
    public static string Log => string.Join("\n", log);

    public static DInt Stat(this Player player, string name) => player.PlayerStatistics.GetValueByName(name);

    /// <summary>
    /// Returns null when the player owns no item with that id.
    /// </summary>
    public static EntityItem Item(this Player player, string id) => player.UserInventory.list.FirstOrDefault(i => i.ItemId == id);

    public static PlayerCrateSlot Slot(this Player player, int id) => player.UserReadOnlyData.CrateSlots.Value.Slots.Get(id);

    /// <summary>
    /// ToDictionary throws on a repeated id, so each id may appear only once. A call with no
    /// arguments gives an empty dictionary.
    /// </summary>
    public static Dictionary<string, RewardGrant> Grants(params (string id, int count)[] grants) =>
        grants.ToDictionary(g => g.id, g => new RewardGrant { id = g.id, count = g.count });

    /// <summary>
    /// Sets the type, variant and unlock time together. An unlock time of -1 leaves the timer
    /// unstarted, and a time in the past makes the crate ready to open.
    /// </summary>
    public static void Fill(this PlayerCrateSlot slot, string type, string variant, int unlockTime)
    {
        slot.CrateType.Set(type);
        slot.CrateVariant.Set(variant);
        slot.UnlockTime.Set(unlockTime);
    }
}

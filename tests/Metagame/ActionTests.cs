/*
 * Runs single metagame actions against a freshly loaded player and checks the currencies,
 * statistics, crate slots, inventory and read-only data that each action changes. Each test calls
 * Load, so no change carries over from one test to the next. Run returns the warnings and errors
 * logged during the queue, and that text is empty when the action succeeds. The expected numbers
 * come from the title data in MetagamePlayer's JSON, such as crate unlock times, conversion tiers,
 * upgrade costs and the crate cycle.
 */
using System.Linq;
using HeliumMetagame.Actions;
using HeliumMetagame.DataModels;
using HeliumMetagame.Util;
using Xunit;
using static Tests.Metagame.MetagamePlayer;

namespace Tests.Metagame;

/// <summary>
/// Joining the collection defined in MetagamePlayer keeps this class out of parallel runs.
/// </summary>
[Collection("Metagame")]
public class ActionTests
{
    [Fact]
    public void Conversion_PaysGemsAtTheTierRate()
    {
        var p = Load();
        Assert.Equal("", p.Run(new ConversionAction("SO", 150))); // second tier: 150 / 20 = 7.5 -> 8 gems
        // The player starts with 100 premium and 1000 soft currency, so the 8 gems leave 92 and
        // the 150 converted raise soft currency to 1150.
        Assert.Equal(92, p.PremiumCurrency.Value);
        Assert.Equal(1150, p.SoftCurrency.Value);
    }

    [Fact]
    public void MatchReward_WinUpdatesStatsAndFillsAFreeSlotWithThePlanetsNextCrate()
    {
        var p = Load();
        // Slot 0 is occupied, so the won crate must land in the next free slot, 1. The streak
        // starts at 2, so one win makes it 3 and lifts the record with it.
        p.Slot(0).Fill("GoldCrate", "1", -1);
        p.Stat("Win Streak").Set(2);
        p.Stat("Record Win Streak").Set(2);
        var win = new MatchRewardAction(true, false, 3, 0, 20, -15, 0);

        Assert.Equal("", p.Run(win));

        // On a fresh player each counter goes from 0 to 1 except Losses, and Skill Rating and its
        // record high both rise by the 20 passed to the action.
        Assert.Equal(new[] { 1, 1, 0, 20, 20, 3, 3, 1 },
            new[] { "Games Played", "Wins", "Losses", "Skill Rating", "Skill Record High", "Win Streak", "Record Win Streak", "3 Star Victories" }
                .Select(s => p.Stat(s).Value));
        // Progress starts at 0 and rises by the 3 passed to the action.
        Assert.Equal(3, p.UserReadOnlyData.PlanetCrateProgress.Value.Value);
        // CrateCycle's first entry is SilverCrate and the Planet statistic is 0, so the crate is
        // the SilverCrate tagged Planet:0.
        Assert.Equal("SilverCrate_1", win.CrateRewarded.Key); // SilverCrate_2 is tagged for another planet
        Assert.Equal("SilverCrate_1", p.Slot(1).Key);
        // The cycle index advances from 0 to 1, the position of GoldCrate in CrateCycle.
        Assert.Equal(1, p.UserReadOnlyData.CrateCycle.Value.Value);
    }

    [Fact]
    public void MatchReward_LossLowersRatingAndEndsTheStreak()
    {
        var p = Load();
        // With the record high above the rating, the test can show that a loss leaves the record
        // untouched.
        p.Stat("Skill Rating").Set(100);
        p.Stat("Skill Record High").Set(120);
        p.Stat("Win Streak").Set(2);

        Assert.Equal("", p.Run(new MatchRewardAction(false, true, 1, 0, 20, -15, 0)));

        // 100 - 15 = 85, the record high stays at 120, and the streak of 2 drops to 0.
        Assert.Equal(new[] { 1, 0, 1, 85, 120, 0 },
            new[] { "Games Played", "Wins", "Losses", "Skill Rating", "Skill Record High", "Win Streak" }.Select(s => p.Stat(s).Value));
        // A loss still adds the 1 passed to the action to planet crate progress.
        Assert.Equal(1, p.UserReadOnlyData.PlanetCrateProgress.Value.Value);
        // A loss gives no crate, so slot 0 stays empty.
        Assert.Null(p.Slot(0).CrateType.Value);
    }

    [Fact]
    public void UseCrateSlot_StartsTheCrateTimer()
    {
        var p = Load();
        // An unlock time of -1 leaves the timer unstarted, as in the empty slots the player starts
        // with.
        p.Slot(0).Fill("GoldCrate", "1", -1);
        var use = new UseCrateSlotAction(0);
        Assert.Equal("", p.Run(use));
        // GoldCrate_1 has an UnlockTime of 14400 in the title data, and it is added to the
        // action's own timestamp.
        Assert.Equal(use.TimeStamp + 14400, p.Slot(0).UnlockTime.Value);
    }

    [Fact]
    public void UseCrateSlot_UnknownVariantFallsBackToVariantOne()
    {
        var p = Load();
        // The title data defines only SilverCrate variants 1 and 2, so variant 9 has no entry.
        p.Slot(0).Fill("SilverCrate", "9", -1);
        var use = new UseCrateSlotAction(0);
        Assert.Equal("Crate SilverCrate_9 was not defined in Title Data!", p.Run(use));
        // The fallback uses SilverCrate_1's 3600, and the timer still starts despite the logged
        // message.
        Assert.Equal(use.TimeStamp + 3600, p.Slot(0).UnlockTime.Value);
    }

    [Fact]
    public void OpenCrateSlot_AfterTheTimerGivesTheCrate()
    {
        var p = Load();
        // An unlock time one second in the past means the timer has run out, so opening costs no
        // gems.
        p.Slot(0).Fill("GoldCrate", "1", TimeUtil.GetTime() - 1);
        Assert.Equal("", p.Run(new OpenCrateSlotAction(0)));
        Assert.Equal("1", p.Item("GoldCrate").CustomData.Variant.Value);
        // Opening empties the slot: its type is cleared and its unlock time goes back to -1.
        Assert.Null(p.Slot(0).CrateType.Value);
        Assert.Equal(-1, p.Slot(0).UnlockTime.Value);
    }

    [Fact]
    public void OpenCrateSlot_EarlyPaysGemsPerStartedInterval()
    {
        var p = Load();
        p.Slot(0).Fill("GoldCrate", "1", TimeUtil.GetTime() + 25 * 60); // 3 intervals of 10 minutes, 2 gems each
        // The 6 passed here equals the computed price, and the player's 100 gems drop to 94.
        Assert.Equal("", p.Run(new OpenCrateSlotAction(0, 6)));
        Assert.Equal(94, p.PremiumCurrency.Value);
        Assert.NotNull(p.Item("GoldCrate"));
    }

    [Fact]
    public void PlanetCrate_SpendsStarsForACrate()
    {
        var p = Load();
        // PlanetCrateWinRequirement is 10, so 12 is enough and the surplus of 2 carries over.
        p.UserReadOnlyData.PlanetCrateProgress.Value.Set(12);
        Assert.Equal("", p.Run(new PlanetCrateAction()));
        Assert.Equal(2, p.UserReadOnlyData.PlanetCrateProgress.Value.Value);
        Assert.Equal("1", p.Item("PlanetCrate").CustomData.Variant.Value);
    }

    [Fact]
    public void SupplyCrate_FollowsTheServerClock()
    {
        var p = Load();
        TimeUtil.SetServerTime(TimeUtil.GetLocalUTCNow() + 86400); // the server is a day ahead of this device
        try
        {
            // One hour ahead of local time is still almost a day behind the server clock, so the
            // supply crate is already due.
            p.UserReadOnlyData.NextSupplyCrateTimeSeconds.Value.Set(TimeUtil.GetLocalUTCNow() + 3600);
            var before = TimeUtil.GetTime();
            Assert.Equal("", p.Run(new SupplyCrateAction()));
            // SupplyCrateIntervalHours is 4. Reading the clock before and after the run lets the
            // bounds allow for its ticking, and both bounds use server time, not local time.
            Assert.InRange(p.UserReadOnlyData.NextSupplyCrateTimeSeconds.Value.Value, before + 4 * 3600, TimeUtil.GetTime() + 4 * 3600);
            Assert.Equal("1", p.Item("SilverCrate").CustomData.Variant.Value);
        }
        finally
        {
            // Restores the server clock to local time so later tests in the collection are not a
            // day ahead.
            TimeUtil.SetServerTime(TimeUtil.GetLocalUTCNow());
        }
    }

    [Fact]
    public void Upgrade_SpendsGoldAndCards()
    {
        var p = Load();
        // The turret goes from level 1 to 2, which reads the second entry of each cost table: 100
        // gold from UpgradeCost and 2 cards from UpgradeCardCost.
        Assert.Equal("", p.Run(new UpgradeAction("turret")));
        var turret = p.Item("turret");
        Assert.Equal(2, turret.CustomData.Level.Value);
        // 5 - 2 = 3 cards, and 1000 - 100 = 900 soft currency.
        Assert.Equal(3, turret.RemainingUses.Value);
        Assert.Equal(900, p.SoftCurrency.Value);
    }

    [Fact]
    public void RosterChange_AddsAndRemovesCards()
    {
        var p = Load();
        // Both changes run in one queue, in order: mortar goes into deck 0 at position 1, then
        // turret is taken out of position 0.
        Assert.Equal("", p.Run(
            new RosterChangeAction(RosterChangeCommand.Add, 0, "mortar", 1),
            new RosterChangeAction(RosterChangeCommand.Remove, 0, "turret", 0)));
        // Removing leaves a null entry in place rather than shifting mortar down.
        Assert.Equal(new string[] { null, "mortar" }, p.UserReadOnlyData.Decks.Value.Get(0).All.Select(s => s.Value));
    }

    [Fact]
    public void SelectDeck_SelectsTheDeck()
    {
        var p = Load();
        // Deck 1 is the player's second, empty deck, and SelectedDeck starts unset, which reads as
        // 0.
        Assert.Equal("", p.Run(new SelectDeckAction(1)));
        Assert.Equal(1, p.UserReadOnlyData.SelectedDeck.Value.Value);
    }

    [Fact]
    public void PurchaseDailyDeal_MarksTheCardAndResetsOnANewDeal()
    {
        var p = Load(); // deal d1, card 1 already bought
        var deals = p.UserReadOnlyData.DailyDealHistory.Value;
        // Buying card 2 of the current deal d1 marks only that entry false, next to card 1, which
        // was already bought.
        Assert.Equal("", p.Run(new PurchaseDailyDealAction("d1", 2)));
        Assert.Equal(new[] { true, false, false, true, true, true }, deals.Availability.list.Select(b => b.Value));
        // A new deal id resets every card to available before card 3 is marked bought.
        Assert.Equal("", p.Run(new PurchaseDailyDealAction("d2", 3)));
        Assert.Equal(new[] { true, true, true, false, true, true }, deals.Availability.list.Select(b => b.Value));
        Assert.Equal("d2", deals.Id.Value);
    }

    [Fact]
    public void GrantRewards_AddsCurrencyCopiesAndItems()
    {
        var p = Load();
        // Cards go in the first dictionary and currencies in the second, so PR 50 takes the
        // player's 100 gems to 150.
        Assert.Equal("", p.Run(new GrantRewardsAction(Grants(("turret", 3), ("laser", 2)), Grants(("PR", 50)))));
        Assert.Equal(150, p.PremiumCurrency.Value);
        // 5 + 3 turret copies make 8. Laser was not in the inventory, so it is added at level 1.
        Assert.Equal(8, p.Item("turret").RemainingUses.Value);
        Assert.Equal(1, p.Item("laser").CustomData.Level.Value);
    }
}

/*
 * Checks how MetagameManager.ExecuteActionQueue treats a queue. A failing action ends the queue,
 * while an action whose timestamp is refused is skipped and the next one still runs. These tests
 * call ExecuteActionQueue directly when they need to set timestamps, because Run would overwrite
 * them.
 */
using HeliumMetagame.Actions;
using HeliumMetagame.Systems;
using HeliumMetagame.Util;
using Xunit;
using static Tests.Metagame.MetagamePlayer;

namespace Tests.Metagame;

// MetagameManager.ExecuteActionQueue: stop at the first refused action, and the timestamp policy.
[Collection("Metagame")]
public class QueueTests
{
    [Fact]
    public void Queue_StopsAtTheFirstRefusedAction()
    {
        var p = Load();
        // The player has 0 planet crate progress against a requirement of 10, so the first action
        // fails and SelectDeck never runs.
        Assert.Equal("PlanetCrateAction Failed! - Player didn't have enough wins yet.", p.Run(new PlanetCrateAction(), new SelectDeckAction(1)));
        Assert.Equal(0, p.UserReadOnlyData.SelectedDeck.Value.Value);
    }

    [Theory]
    [InlineData(true, false)] // the server's clock replaces the timestamp
    [InlineData(false, true)] // the client's timestamp is trusted
    public void DevTimePolicy_ChoosesTheClock(bool serverTime, bool clientTime)
    {
        var p = Load();
        p.UserReadOnlyData.DevOptions.Value.UseServerTime = serverTime;
        p.UserReadOnlyData.DevOptions.Value.UseClientTime = clientTime;
        p.Slot(0).Fill("SilverCrate", "1", -1);
        var now = TimeUtil.GetTime();

        // A timestamp of 1000 is far from the current clock, so the two policies give clearly
        // different unlock times.
        new MetagameManager(p).ExecuteActionQueue(new MetagameAction[] { new UseCrateSlotAction(0) { TimeStamp = 1000 } });

        // Load cleared the log, so this is everything the queue logged.
        Assert.Equal("", Log);
        if (serverTime)
            Assert.InRange(p.Slot(0).UnlockTime.Value, now + 3600, TimeUtil.GetTime() + 3600);
        else
            Assert.Equal(1000 + 3600, p.Slot(0).UnlockTime.Value);
    }

    [Theory]
    [InlineData(0, "Timestamp was zero!")]
    [InlineData(-3600, "Timestamp was too far off!")]
    public void PlayerTimestamp_OutsideTheSendWindowIsRefusedAndTheQueueGoesOn(int offset, string error)
    {
        var p = Load();
        p.Slot(0).Fill("SilverCrate", "1", -1);
        // An offset of 0 sends a zero timestamp, and -3600 stamps the action an hour in the past.
        var use = new UseCrateSlotAction(0) { TimeStamp = offset == 0 ? 0 : TimeUtil.GetTime() + offset };
        var select = new SelectDeckAction(1) { TimeStamp = TimeUtil.GetTime() };

        new MetagameManager(p).ExecuteActionQueue(new MetagameAction[] { use, select });

        Assert.Contains(error, Log);
        // The refused UseCrateSlot leaves the slot's timer unstarted, while the SelectDeck after
        // it still applies.
        Assert.Equal(-1, p.Slot(0).UnlockTime.Value);
        Assert.Equal(1, p.UserReadOnlyData.SelectedDeck.Value.Value);
    }
}

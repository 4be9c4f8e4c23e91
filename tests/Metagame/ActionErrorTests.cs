/*
 * Gives metagame actions to a freshly loaded player and checks the error text each refusal
 * returns. Every case starts from Load(). A test may then set slots, levels, card counts or
 * currency on that player before Refused runs the action and returns its message. Each theory row
 * pairs one setup with the message of the rule it breaks. EndsWith checks the end of the text,
 * while Contains finds the message anywhere in it.
 */
using HeliumMetagame.Actions;
using HeliumMetagame.Util;
using Xunit;
using static Tests.Metagame.MetagamePlayer;

namespace Tests.Metagame;

// Each case: the action is refused with the error the rules return and the player is left unchanged.
[Collection("Metagame")]
public class ActionErrorTests
{
    [Theory]
    [InlineData("XX", 10, "Passed in a invalid currency code.")]
    [InlineData("SO", 5000, "User did not have enough gems for the conversion.")]
    public void Conversion(string code, int amount, string error)
    {
        Assert.EndsWith(error, Load().Refused(new ConversionAction(code, amount)));
    }

    // fill: slot given a crate (-1: none); unlockIn: seconds from now (null: not started)
    [Theory]
    [InlineData(1, "SilverCrate", 600, 0, "Unlocking already in progress on slot 1!")]
    [InlineData(-1, null, null, 3, "Slot 3 out of range! Max slots: 3")]
    [InlineData(-1, null, null, 0, "Slot 0 was empty!")]
    [InlineData(0, "SilverCrate", -10, 0, "Slot 0 was already in an unlocking state!")]
    [InlineData(2, "SilverCrate", null, 2, "Player level 1 is not high enough to unlock slot 2")]
    [InlineData(0, "BronzeCrate", null, 0, "couldn't be found: BronzeCrate_1")]
    public void UseCrateSlot(int fill, string type, int? unlockIn, int slot, string error)
    {
        var p = Load();
        // A fill of -1 leaves every slot empty.
        if (fill >= 0)
            p.Slot(fill).Fill(type, "1", unlockIn.HasValue ? TimeUtil.GetTime() + unlockIn.Value : -1);
        Assert.EndsWith(error, p.Refused(new UseCrateSlotAction(slot)));
    }

    // unlockIn: seconds from now for a crate in slot 0 (null: empty, -1: not started); premium -1: wait for the timer
    [Theory]
    [InlineData(null, -1, 3, "Slot 3 out of range! Max slots: 3")]
    [InlineData(null, -1, 0, "Slot 0 was empty!")]
    [InlineData(-1, -1, 0, "Slot 0 unlock hasn't been started yet!")]
    [InlineData(600, -1, 0, "Unlock time has not passed!")]
    [InlineData(600, 1, 0, "Expected premium was 1 but we calculated 2!")]
    [InlineData(60000, 200, 0, "They had 100 but needed 200")]
    public void OpenCrateSlot(int? unlockIn, int premium, int slot, string error)
    {
        var p = Load();
        if (unlockIn.HasValue)
            p.Slot(0).Fill("SilverCrate", "1", unlockIn == -1 ? -1 : TimeUtil.GetTime() + unlockIn.Value);
        // A negative premium picks the constructor without one, so the action waits for the timer
        // instead of paying to skip it.
        var open = premium < 0 ? new OpenCrateSlotAction(slot) : new OpenCrateSlotAction(slot, premium);
        // The premium rows depend on the time left: 1 offered for 600 seconds is refused because
        // the rules work out 2, and 200 for 60000 seconds is refused for lack of balance.
        Assert.Contains(error, p.Refused(open));
    }

    [Fact]
    public void PlanetCrate_WithTooFewStars()
    {
        var p = Load();
        // Nine is below what the rules ask, so the action is refused for lack of wins.
        p.UserReadOnlyData.PlanetCrateProgress.Value.Set(9);
        Assert.EndsWith("Player didn't have enough wins yet.", p.Refused(new PlanetCrateAction()));
    }

    [Fact]
    public void SupplyCrate_BeforeTheNextClaimTime()
    {
        var p = Load();
        // Sets the next claim a minute ahead, so the interval has not yet passed.
        p.UserReadOnlyData.NextSupplyCrateTimeSeconds.Value.Set(TimeUtil.GetTime() + 60);
        Assert.EndsWith("Supply chest time interval has not been passed yet.", p.Refused(new SupplyCrateAction()));
    }

    [Theory]
    [InlineData("ship-building", 2, 1, 5, 1000, "didn't meet the player level requirement.")]
    [InlineData("turret", 1, 2, 5, 1000, "minimum ship level requirement for.")]
    [InlineData("turret", 1, 1, 2, 1000, "didn't have enough cards for.")]
    [InlineData("turret", 2, 3, 10, 1000, "already at max level.")]
    [InlineData("turret", 1, 1, 5, 99, "enough money for the upgrade for.")]
    public void Upgrade(string id, int shipLevel, int turretLevel, int uses, int gold, string error)
    {
        var p = Load();
        // Every row sets both items' levels, the turret's card count and the gold, and the id
        // picks which item the action tries to upgrade.
        p.Item("ship-building").CustomData.Level.Set(shipLevel);
        p.Item("turret").CustomData.Level.Set(turretLevel);
        p.Item("turret").RemainingUses.Set(uses);
        p.SoftCurrency.Set(gold);
        Assert.EndsWith(error, p.Refused(new UpgradeAction(id)));
    }

    [Theory]
    [InlineData("Add", 0, "laser", 1, "an entity they don't own.")]
    [InlineData("Add", 2, "mortar", 1, "Player tried to access deck 2!")]
    [InlineData("Add", 0, "mortar", 2, "Player tried to set deck position 2!")]
    [InlineData("Add", 0, "turret", 1, "Duplicate!")]
    [InlineData("Add", 0, "auto", 1, "Included automatically!")]
    [InlineData("Add", 0, "hidden", 1, "Hidden From Roster!")]
    [InlineData("Swap", 0, "mortar", 1, "Command was out of range: Swap")]
    public void RosterChange(string command, int deck, string entity, int position, string error)
    {
        // The Swap row uses a deck, entity and position that are otherwise valid, so the unknown
        // command is the only thing refused.
        Assert.Contains(error, Load().Refused(new RosterChangeAction(command, deck, entity, position)));
    }

    [Fact]
    public void SelectDeck_ThatDoesNotExist()
    {
        Assert.EndsWith("Deck selection invalid! 2", Load().Refused(new SelectDeckAction(2)));
    }
}

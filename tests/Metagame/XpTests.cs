/*
 * Checks that upgrading a card grants experience, raises the player's level at each XP threshold
 * and lifts the ship building along with it. XpRewardSystem and PlayerLevelingSystem are read
 * through their static instances, so the collection's one-at-a-time running keeps their state from
 * mixing between tests.
 */
using System.Collections.Generic;
using HeliumMetagame.Actions;
using HeliumMetagame.Systems;
using Xunit;
using static Tests.Metagame.MetagamePlayer;

namespace Tests.Metagame;

// Player levels need 0, 50 and 100 XP; turret upgrades give 10 then 20 XP, laser upgrades 5; the ship's top level is 3.
[Collection("Metagame")]
public class XpTests
{
    [Fact]
    public void XpReward_CoversCardsAddedAfterStartAndIsAnnounced()
    {
        var p = Load();
        var manager = new MetagameManager(p);
        var rewarded = new List<string>();
        // The listener records each id and amount, and this test object is passed as its second
        // argument.
        XpRewardSystem.Instance.OnXpRewarded.Add((id, xp) => rewarded.Add(id + " " + xp), this);

        // Both actions run in one queue on the same manager, so laser is granted and then upgraded
        // from level 1, which gives UpgradeXP[1] = 5.
        Assert.Equal("", manager.Run(new GrantRewardsAction(Grants(("laser", 2)), Grants()), new UpgradeAction("laser")));

        Assert.Equal(5, p.Stat("XP").Value);
        Assert.Equal(new[] { "laser 5" }, rewarded);
    }

    [Fact]
    public void Leveling_ReachingTheThresholdRaisesTheLevelAndTheShip()
    {
        var p = Load();
        p.Stat("XP").Set(45);
        // 45 XP plus 10 from the turret's first upgrade makes 55, past level 2's minimum of 50.
        Assert.Equal("", p.Run(new UpgradeAction("turret")));
        Assert.Equal(2, p.Stat("Level").Value);
        // Ship level 2 needs player level 2, so the ship rises with the player.
        Assert.Equal(2, p.Item("ship-building").CustomData.Level.Value);
        Assert.Equal(5, PlayerLevelingSystem.Instance.RelativeCurrentXP.Value); // 55 XP, level 2 spans 50..100
        Assert.Equal(50, PlayerLevelingSystem.Instance.RelativeNextXP.Value);
    }

    [Fact]
    public void Leveling_ReachesTheLastLevelAndStaysThere()
    {
        var p = Load();
        // The ship is already at level 2, which is the MinimumShipLevel for the turret's third
        // level.
        p.Stat("Level").Set(2);
        p.Stat("XP").Set(95);
        p.Item("ship-building").CustomData.Level.Set(2);
        p.Item("turret").RemainingUses.Set(10);

        // 95 + 10 = 105 reaches level 3 at 100, and then + 20 = 125. PlayerLevels has three
        // entries, so level 3 is the last.
        Assert.Equal("", p.Run(new UpgradeAction("turret"), new UpgradeAction("turret")));

        Assert.Equal(3, p.Item("turret").CustomData.Level.Value);
        Assert.Equal(125, p.Stat("XP").Value);
        Assert.Equal(3, p.Stat("Level").Value);
        Assert.Equal(3, p.Item("ship-building").CustomData.Level.Value);
    }

    [Fact]
    public void Leveling_DoesNotRaiseAShipAlreadyAtItsTopLevel()
    {
        var p = Load();
        p.Stat("XP").Set(45);
        // ShipLevels has three entries, so 3 is the ship's top level.
        p.Item("ship-building").CustomData.Level.Set(3);
        Assert.Equal("", p.Run(new UpgradeAction("turret")));
        Assert.Equal(2, p.Stat("Level").Value);
        Assert.Equal(3, p.Item("ship-building").CustomData.Level.Value);
    }
}

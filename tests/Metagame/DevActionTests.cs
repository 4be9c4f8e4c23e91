/*
 * Runs each developer-only action for a player flagged as a developer and for one who is not,
 * checking the value that the action targets. Both theories share the same rows, and each row
 * holds the action, a reader for the changed value and the value expected after a developer run.
 */
using System;
using System.Collections.Generic;
using HeliumMetagame.Actions;
using HeliumMetagame.Actions.DevActions;
using HeliumMetagame.DataModels;
using Xunit;
using static Tests.Metagame.MetagamePlayer;

namespace Tests.Metagame;

[Collection("Metagame")]
public class DevActionTests
{
    /// <summary>
    /// The expected values start from the loaded player: turret 5 + 4 = 9 uses, soft currency 1000
    /// + 25 = 1025, and campaign level 4 reset to 0.
    /// </summary>
    public static IEnumerable<object[]> DevActions() => new[]
    {
        new object[] { new CurrencyChangeAction("PR", 999), (Func<Player, int>)(p => p.PremiumCurrency.Value), 999 },
        new object[] { new StatisticsChangeAction("Wins", 7), (Func<Player, int>)(p => p.Stat("Wins").Value), 7 },
        new object[] { new ResetCampaignAction(), (Func<Player, int>)(p => p.UserReadOnlyData.CampaignLevel.Value.Value), 0 },
        new object[] { new CardUsesChangeAction("turret", 4), (Func<Player, int>)(p => p.Item("turret").RemainingUses.Value), 9 },
        new object[] { new ExampleAction(25), (Func<Player, int>)(p => p.SoftCurrency.Value), 1025 },
    };

    [Theory, MemberData(nameof(DevActions))]
    public void DevAction_ChangesTheDevelopersData(MetagameAction action, Func<Player, int> read, int expected)
    {
        var p = Load(dev: true);
        Assert.Equal("", p.Run(action));
        Assert.Equal(expected, read(p));
    }

    [Theory, MemberData(nameof(DevActions))]
    public void DevAction_IsRefusedForOtherPlayers(MetagameAction action, Func<Player, int> read, int expected)
    {
        var p = Load();
        p.Refused(action);
        // Every starting value differs from its expected one, so this confirms the refused action
        // did not apply.
        Assert.NotEqual(expected, read(p));
    }
}

/*
 * Checks that GameRules.GetRulesFromUserSettings maps each board text to its GameType and that
 * ToString gives the same text back, and that an empty setting leaves GameType null.
 */
using Contracts;
using Contracts.Enums;

namespace XO.Tests;

public class GameRulesTests
{
    [Theory]
    [InlineData("3x3", GameType.ThreeXThree)]
    [InlineData("5x5", GameType.FiveXFive)]
    [InlineData("10x10", GameType.TenXTen)]
    [InlineData("15x15", GameType.FifteenXFifteen)]
    public void BoardTextGivesItsRules(string settings, GameType expected)
    {
        var rules = GameRules.GetRulesFromUserSettings(settings);

        Assert.Equal(expected, rules.GameType);
        Assert.Equal(settings, rules.ToString());
    }

    [Fact]
    public void EmptySettingMeansAnyBoard()
    {
        Assert.Null(GameRules.GetRulesFromUserSettings("").GameType);
    }
}

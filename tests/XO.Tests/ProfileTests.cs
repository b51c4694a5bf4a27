/*
 * Drives the profile tab of the app against a stub server with 2-second turns: counts and charts
 * after a lost game, saving name and bio, the Wins filter over a paged game history, and account
 * deletion guarded by a typed number. Games are set up either through the app or straight over the
 * hub with XOUserTests.Play, and results are checked on the screen or in the server's Store.
 */
using System.Text.RegularExpressions;
using Contracts;
using Microsoft.AspNetCore.SignalR.Client;

namespace XO.Tests;

/// <summary>A stand-in server whose turns last 2 seconds.</summary>
public sealed class ShortTurnServer : ServerFixture
{
    /// <summary>
    /// Short turns let a game with no moves end on time within WaitFor's limit.
    /// </summary>
    protected override string[] Options => ["--turn-seconds", "2"];
}

public class ProfileTests(ShortTurnServer fixture) : IClassFixture<ShortTurnServer>
{
    readonly ServerFixture server = fixture;

    [Fact]
    public void OwnProfileShowsTheCountsAndChartsAfterAGame()
    {
        var host = Harness.SignIn(server, "petra");
        try
        {
            var p = Sync(() => Player.Create(server.Url));
            host.Run("tap Random opponent");
            // The app searched first, so it plays X and moves first; as nobody moves, the app's
            // 2-second turn runs out and it loses.
            Sync(() => p.Hub.InvokeAsync("SearchAGame", GameRules.GetRulesFromUserSettings("3x3")));
            Harness.WaitFor(host, s => s.StartsWith("== FinishedGameAchievementsPopup"));
            host.Run("tap Close");
            host.Run("back");
            host.Run("tab 1");
            // One defeat and no wins or draws give a win rate of 0%.
            var s = Harness.WaitFor(host, s => s.Contains("PieChart WinRateChart \"Win rate: 0% | Wins 0 | Defeats 1 | Draws 0\""));
            // The four counts follow the label, each value three lines after the previous one, and
            // read 1, 0, 1, 0.
            Assert.Matches("\"Games played\"\n.*\"1\"\n(.*\n){2}.*\"0\"\n(.*\n){2}.*\"1\"\n(.*\n){2}.*\"0\"", s);
            Assert.Contains("PieChart GameTypeChart \"Favourite board: 3x3 | 3x3 1 |", s);
            Assert.Contains("PieChart XOChart", s);
        }
        finally { host.Stop(); }
    }

    [Fact]
    public void SaveSendsTheNewNameAndBio()
    {
        var host = Harness.SignIn(server, "sam");
        try
        {
            host.Run("tab 1");
            var s = host.Run("tap Edit");
            Assert.Contains("EditDoneButton \"Save\"", s);
            // Editors are addressed by their element number, found by the text each shows: "sam"
            // for the name, "()" for the other one.
            host.Run($"type {Regex.Match(s, @"(\d+) Editor ""sam""").Groups[1].Value} Samuel");
            host.Run($"type {Regex.Match(s, @"(\d+) Editor ""\(\)""").Groups[1].Value} likes 5x5");
            host.Run("tap Save");
            // The screen is not consulted; the wait ends once the server's Store holds the new
            // name and bio.
            Harness.WaitFor(host, _ => server.Store.Accounts.Values.Any(a => a.Name == "Samuel" && a.Bio == "likes 5x5"));
        }
        finally { host.Stop(); }
    }

    [Fact]
    public void WinsFilterListsWonGamesAndLoadsTheNextPageAtTheLastRow()
    {
        var (a, b) = Sync(async () => (await Player.Create(server.Url), await Player.Create(server.Url)));
        Sync(async () =>
        {
            await a.Hub.InvokeAsync("UpdateNameAndBio", "winona", "");
            // b plays X and takes the top row, so winona has one defeat before her 31 wins.
            await XOUserTests.Play(b, a, (0, 0), (1, 0), (0, 1), (1, 1), (0, 2));
            for (int i = 0; i < 31; i++) await XOUserTests.Play(a, b, (0, 0), (1, 0), (0, 1), (1, 1), (0, 2));
        });
        var host = Harness.SignIn(server, "vera");
        try
        {
            host.Run("tab 1");
            host.Run("tap Friends");
            host.Run("type 0 winona");
            host.Run("search 0");
            host.Run("tap 1");
            Harness.WaitFor(host, s => s.Contains("Label \"31\""));
            var rows = (string s) => Regex.Matches(s, "Row .*").Select(m => m.Value).ToList();
            // The first load gives 30 rows; the 31st win arrives only with the next page.
            Assert.Equal(30, rows(host.Run("tap Wins")).Count);
            var all = rows(Harness.WaitFor(host, s => rows(s).Count == 31));
            // The single defeat must not appear under the Wins filter.
            Assert.All(all, r => Assert.Contains("| Win |", r));
            Assert.Contains("Wins winona", host.Run("screen"));
        }
        finally { host.Stop(); }
    }

    [Fact]
    public void DeleteWithTheWrongNumberDoesNothing()
    {
        var host = Harness.SignIn(server, "dora");
        try
        {
            host.Run("tab 1");
            host.Run("tap Delete");
            // Answering 1 is not the requested number, so the main tabs stay and the account stays
            // undeleted.
            var s = host.Run("answer 1");
            host.Run("wait 1");
            Assert.StartsWith("== MTB", s);
            Assert.DoesNotContain(server.Store.Accounts.Values, a => a.Name == "dora" && a.Deleted);
            // The prompt text holds the number to type, as "number N:".
            var number = Regex.Match(host.Run("tap Delete"), @"number (\d+):").Groups[1].Value;
            host.Run("answer " + number);
            Harness.WaitFor(host, s => s.StartsWith("== LogInPage"));
        }
        finally { host.Stop(); }
    }
}

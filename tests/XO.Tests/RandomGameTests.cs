/*
 * Plays 3x3 games between the app in the host and a hub-connected Player on a shared stub server.
 * Pair decides who searches first and so who plays X, and returns the game the Player was told
 * about; Tap turns a cell into an element number on the app's screen, and Move sends the Player's
 * moves over the hub. The tests check the moves and win line, the result popup, the out-of-turn
 * snackbar and a reaction shown and spoken.
 */
using System.Text.RegularExpressions;
using Contracts;
using Contracts.Enums;
using DataTransferObjects.HubResponses;
using Microsoft.AspNetCore.SignalR.Client;
using XOHost;

namespace XO.Tests;

public class RandomGameTests(ServerFixture server) : IClassFixture<ServerFixture>
{
    /// <summary>The app and a hub client search 3x3; the one searching first plays X. Returns the game.</summary>
    static GameInfo Pair(Host host, Player p, bool appFirst)
    {
        // A lambda so the Player's search can run before or after the app's tap.
        var search = () => Sync(() => p.Hub.InvokeAsync("SearchAGame", GameRules.GetRulesFromUserSettings("3x3")));
        if (!appFirst) search();
        host.Run("tap Random opponent");
        if (appFirst) search();
        Harness.WaitFor(host, s => s.StartsWith("== Table") && s.Contains(p.User.Name));
        // The first ActiveGames push for this Player must list exactly one game.
        return Sync(async () => (await p.Games.Reader.ReadAsync()).Single());
    }

    static string Tap(Host host, int row, int col) =>
        host.Run($"tap {int.Parse(Regex.Match(host.Run("screen"), @"(\d+) Button ShowLastMoveBtn").Groups[1].Value) - 9 + row * 3 + col}");

    static void Move(Player p, GameInfo g, byte row, byte col) =>
        Sync(() => p.Hub.InvokeAsync("MakeMove", g.GameId, new Coordinate(row, col)));

    [Fact]
    public void GameToAWinShowsTheMovesTheWinLineAndThePopup()
    {
        var host = Harness.SignIn(server, "wendy");
        try
        {
            var p = Sync(() => Player.Create(server.Url));
            var g = Pair(host, p, true);
            Tap(host, 0, 0);
            Move(p, g, 1, 0);
            // O sits three element lines below X, one row down in the same column.
            Harness.WaitFor(host, s => Regex.IsMatch(s, "Button \"❌\"\n.*\n.*\n.*Button \"⭕️\""));
            Tap(host, 0, 1);
            Move(p, g, 1, 1);
            Tap(host, 0, 2);
            // The app's third X completes the top row and wins.
            var popup = Harness.WaitFor(host, s => s.StartsWith("== FinishedGameAchievementsPopup") && s.Contains("+16 🎖"));
            Assert.Contains("MatchResultLabel \"Win\"", popup);
            Assert.Contains("🏆 wendy", popup);
            var board = host.Run("tap Close");
            // The winning cells show as ❎ while the O cells stay.
            Assert.Matches("Button \"❎\"\n.*Button \"❎\"\n.*Button \"❎\"\n.*Button \"⭕️\"\n.*Button \"⭕️\"", board);
            Assert.Contains("FirstPlPref \"🏆 \"", board);
        }
        finally { host.Stop(); }
    }

    [Fact]
    public void MoveOutOfTurnShowsTheSnackbarAndAReactionShowsOnTheBoard()
    {
        var host = Harness.SignIn(server, "otto");
        try
        {
            var p = Sync(() => Player.Create(server.Url));
            // The Player searches first, so it plays X and the app's tap comes out of turn.
            var g = Pair(host, p, false);
            Tap(host, 1, 1);
            Harness.WaitFor(host, s => host.Lines.Contains("[snackbar] It's not your turn"));
            // The app is the second player, so its id is the reaction's target.
            Sync(() => p.Hub.InvokeAsync("SendReaction", new ReactionDto { Reaction = ReactionType.Custom, CustomReaction = "gl hf", GameId = g.GameId, ToOpponentId = g.SecondPlayerId }));
            Harness.WaitFor(host, s => s.Contains("Label \"gl hf\"") && host.Lines.Contains("[speak] gl hf"));
        }
        finally { host.Stop(); }
    }
}

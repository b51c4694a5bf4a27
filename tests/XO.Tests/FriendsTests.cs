/*
 * Drives friend features of the app in the host against a stub server whose invitations expire
 * after 3 seconds, with a hub-connected Player as the friend. MakeFriends sends the request from
 * the app and has the friend answer over the hub, and each test builds on it. The tests then check
 * the friend list, invitations in both directions on four board sizes while earlier games stay
 * open, and an unanswered invitation closing its popup by itself.
 */
using System.Text.RegularExpressions;
using Contracts;
using Contracts.Enums;
using DataTransferObjects.HubResponses;
using Microsoft.AspNetCore.SignalR.Client;
using XOHost;
using XOUser.Abstractions;

namespace XO.Tests;

/// <summary>A stand-in server whose invitations expire after 3 seconds.</summary>
public sealed class ShortInviteServer : ServerFixture
{
    /// <summary>
    /// ServerFixture.InitializeAsync appends these arguments to the server's command line.
    /// </summary>
    protected override string[] Options => ["--invite-seconds", "3"];
}

public class FriendsTests(ShortInviteServer fixture) : IClassFixture<ShortInviteServer>
{
    /// <summary>
    /// Kept as the base type, which is what Harness.SignIn takes.
    /// </summary>
    readonly ServerFixture server = fixture;

    /// <summary>The app asks <paramref name="friend"/> from his profile, he accepts; returns the app's user id.</summary>
    static long MakeFriends(Host host, Player friend)
    {
        // The profile tab shows the id as "#digits"; a line UserIdLabel "#42" gives 42.
        var id = long.Parse(Regex.Match(host.Run("tab 1"), "UserIdLabel \"#(\\d+)\"").Groups[1].Value);
        host.Run("tap Friends");
        host.Run("type 0 " + friend.User.Name);
        host.Run("search 0");
        host.Run("tap 1");
        host.Run("tap Add as friend");
        // Leaving the profile shows the list with the request still pending.
        Assert.Contains("Request sent", host.Run("back"));
        // Asking back from the other side accepts the pending request, as
        // FriendsAndGlobalSearchFollowRequests shows with FriendRequestAccepted.
        Sync(() => friend.Hub.InvokeAsync("AddAsFriend", id));
        return id;
    }

    [Fact]
    public void AcceptedFriendRequestShowsInTheList()
    {
        var friend = Sync(() => Player.Create(server.Url));
        var host = Harness.SignIn(server, "fran");
        try
        {
            MakeFriends(host, friend);
            // Passes only once the friend's row shows Online and the pending marker is gone.
            Harness.WaitFor(host, s => s.Contains($"| {friend.User.Name} | Online |") && !s.Contains("Request sent"));
        }
        finally { host.Stop(); }
    }

    [Fact]
    public void AcceptedInviteOpensTheGameItStarted()
    {
        var friend = Sync(() => Player.Create(server.Url));
        // TrySetResult keeps only the first call, so each round where the app invites replaces
        // this source before sending.
        var call = new TaskCompletionSource<IncomingCallToPlayRequest>();
        friend.Hub.On<IncomingCallToPlayRequest>("IncomingCallToPlay", r => call.TrySetResult(r));
        var host = Harness.SignIn(server, "finn");
        try
        {
            var id = MakeFriends(host, friend);
            host.Run("back");
            host.Run("tab 0");
            // The earlier games stay active; each accepted invite opens its own board, whoever invited.
            foreach (var (board, cells, appInvites) in new[] { ("5x5", 25, true), ("3x3", 9, false), ("10x10", 100, true), ("15x15", 225, false) })
            {
                // Each tuple gives the board text, its cell count (side squared, 5x5 gives 25) and
                // whether the app or the friend invites.
                if (appInvites)
                {
                    call = new TaskCompletionSource<IncomingCallToPlayRequest>();
                    host.Run("tap Play with a friend");
                    host.Run("tap 3");
                    host.Run("tap " + board);
                    host.Run("tap Send invitation");
                    Sync(async () =>
                    {
                        // Fails with a TimeoutException if the invitation does not reach the
                        // friend within 10 seconds.
                        var r = await call.Task.WaitAsync(TimeSpan.FromSeconds(10));
                        // The rules' ToString gives back the board text, as GameRulesTests checks.
                        Assert.Equal(board, r.Rules.ToString());
                        await friend.Hub.InvokeAsync("ResponseInviteToPlayRequest", new ResponseInviteToPlayRequest { RequestId = r.RequestId, InviteResponse = CallFriendStatus.Accepted });
                    });
                }
                else
                {
                    // The friend invites the app's user id, found by MakeFriends.
                    Sync(() => friend.Hub.InvokeAsync("InviteFriendToPlay", GameRules.GetRulesFromUserSettings(board), id));
                    Harness.WaitFor(host, s => s.StartsWith("== ReceivedRequestToPlayPopupPage"));
                    host.Run("tap Accept");
                }
                var screen = Harness.WaitFor(host, s => s.StartsWith("== Table"));
                // A new board has every cell empty, so the count of empty-cell buttons must equal
                // the board's cells.
                Assert.Equal(cells, Regex.Matches(screen, "Button \"⬜️\"").Count);
                host.Run("back");
            }
        }
        finally { host.Stop(); }
    }

    [Fact]
    public void ExpiredInviteClosesTheIncomingPopup()
    {
        var friend = Sync(() => Player.Create(server.Url));
        var host = Harness.SignIn(server, "fay");
        try
        {
            var id = MakeFriends(host, friend);
            Sync(() => friend.Hub.InvokeAsync("InviteFriendToPlay", GameRules.GetRulesFromUserSettings("5x5"), id));
            Harness.WaitFor(host, s => s.StartsWith("== ReceivedRequestToPlayPopupPage") && s.Contains("\"5x5\""));
            // Nothing is tapped here: the popup has to close on its own once the 3-second expiry
            // passes, within WaitFor's 10 seconds.
            Harness.WaitFor(host, s => !s.Contains("ReceivedRequestToPlayPopupPage"));
        }
        finally { host.Stop(); }
    }
}

/*
 * Checks app screens fed by the server and by local services: the top players board and taps on
 * it, choosing a stone, a snackbar for a pushed friend request, and the daily reminder scheduled
 * through the notification stub once signed in.
 */
using Microsoft.AspNetCore.SignalR.Client;
using Plugin.LocalNotification;

namespace XO.Tests;

public class ShowsTests(ServerFixture server) : IClassFixture<ServerFixture>
{
    [Fact]
    public void TopPlayersBoardFillsFromTheServerAndATapOpensThePlayer()
    {
        var host = Harness.SignIn(server, "tom");
        try
        {
            var p = Sync(() => Player.Create(server.Url));
            host.Run("tap Top players");
            // Waits until both the new Player and the signed-in user appear on the board.
            var board = Harness.WaitFor(host, s => s.Contains("Top of the month") && s.Contains($"\"{p.User.Name}\"") && s.Contains("\"tom\""));
            Assert.Contains("🔟", board);
            Assert.Contains("\"Empty place\"", board);
            Assert.StartsWith($"== Account \"{p.User.Name}\"", host.Run("tap " + p.User.Name));
            host.Run("back");
            // An empty place opens an alert instead of a player's profile.
            Assert.Contains("! alert \"Empty place\"", host.Run("tap Empty place"));
        }
        finally { host.Stop(); }
    }

    [Fact]
    public void ChoosingAStoneDisablesItsButton()
    {
        var host = Harness.SignIn(server, "sam");
        try
        {
            // The chosen stone's button is shown off; choosing another one moves that state to it.
            Assert.Contains("Button \"❌\" off", host.Run("tap ❌"));
            host.Run("tap 🔥");
            var page = Harness.WaitFor(host, s => s.Contains("Button \"🔥\" off"));
            Assert.DoesNotContain("Button \"❌\" off", page);
            Assert.Contains("Button \"🔥\"", host.Run("tap Close"));
        }
        finally { host.Stop(); }
    }

    [Fact]
    public void PushedSnackbarShowsItsText()
    {
        var host = Harness.SignIn(server, "sue");
        try
        {
            var p = Sync(() => Player.Create(server.Url));
            // XOApp.App.Client.Id is the signed-in app user's id, so the request reaches this app.
            Sync(() => p.Hub.InvokeAsync("AddAsFriend", XOApp.App.Client.Id));
            Harness.WaitFor(host, _ => host.Lines.Contains("[snackbar] Friend request from " + p.User.Name));
        }
        finally { host.Stop(); }
    }

    [Fact]
    public void DailyReminderIsScheduled12HoursAheadOnceSignedIn()
    {
        var before = DateTime.Now;
        var host = Harness.SignIn(server, "rita");
        try
        {
            Harness.WaitFor(host, _ => host.Lines.Any(l => l.StartsWith("[notification]")));
            // Pending is shared by every test in the process, but each reminder uses id 1 and Show
            // drops an earlier request with the same id, so one remains.
            var r = Assert.Single(LocalNotificationCenter.Current.Pending);
            Assert.Equal(1, r.NotificationId);
            Assert.Equal(TimeSpan.FromDays(1), r.Schedule.NotifyRepeatInterval);
            Assert.Equal(NotificationRepeat.TimeInterval, r.Schedule.RepeatType);
            Assert.Equal(0, r.Schedule.NotifyTime.Value.Second);
            // With seconds cut to zero the time may fall up to a minute before 12 hours after the
            // start; a start at 10:00:40 gives 22:00:00.
            Assert.InRange(r.Schedule.NotifyTime.Value, before.AddHours(12).AddMinutes(-1), DateTime.Now.AddHours(12));
        }
        finally { host.Stop(); }
    }
}

/*
 * Checks signing in and out against the stub server by reading its Store: one hub connection after
 * the Apple button, a deleted account refused with an alert on the login page, and log out
 * dropping the connection.
 */
using System.Text.RegularExpressions;
using GameServerStub;

namespace XO.Tests;

public class SignInTests(ServerFixture server) : IClassFixture<ServerFixture>
{
    /// <summary>
    /// Single fails if two accounts share the name, so each test here signs in under its own name.
    /// </summary>
    Account Account(string name) => server.Store.Accounts.Values.Single(a => a.Name == name);

    [Fact]
    public void AppleButtonShowsTheMainTabsOnOneConnection()
    {
        var host = Harness.SignIn(server, "sid");
        try
        {
            // After two more seconds the app still holds exactly one connection.
            Assert.StartsWith("== MTB \"\" tabs: 0 Play*, 1 sid", host.Run("wait 2"));
            Assert.Equal(1, Account("sid").Connections);
        }
        finally { host.Stop(); }
    }

    [Fact]
    public void DeletedAccountShowsTheAlertAndKeepsTheLoginPage()
    {
        var host = Harness.SignIn(server, "dora");
        try
        {
            // The number to type appears in the delete prompt opened from the profile tab.
            var number = Regex.Match(host.Run("tab 1") + host.Run("tap Delete"), @"number (\d+)").Groups[1].Value;
            host.Run("answer " + number);
            Harness.WaitFor(host, s => s.StartsWith("== LogInPage"));
            host.Run("tap Sign in with Apple");
            Assert.Contains("This account has been deleted", Harness.WaitFor(host, s => s.Contains("! alert")));
            host.Run("answer Close");
            // Closing the alert leaves the app on the login page.
            Assert.StartsWith("== LogInPage", host.Run("wait 2"));
        }
        finally { host.Stop(); }
    }

    [Fact]
    public void LogOutShowsTheLoginPageAndTheServerDropsTheUser()
    {
        var host = Harness.SignIn(server, "lou");
        try
        {
            host.Run("tab 1");
            host.Run("tap Log out");
            // Answering No keeps the main tabs.
            Assert.StartsWith("== MTB", host.Run("answer No"));
            host.Run("tap Log out");
            host.Run("answer Yes");
            Assert.StartsWith("== LogInPage", Harness.WaitFor(host, s => s.StartsWith("== LogInPage") && Account("lou").Connections == 0));
            host.Run("wait 2");
            // Still zero after two seconds, so the app does not reconnect after logging out.
            Assert.Equal(0, Account("lou").Connections);
        }
        finally { host.Stop(); }
    }
}

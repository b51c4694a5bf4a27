/*
 * Starts the app in the host from a prepared preferences JSON file and checks the first screen:
 * the login page for empty preferences, and the main tabs connected when a stored login is given.
 */
using XOHost;
using XOUser;
using XOUser.Abstractions;

namespace XO.Tests;

public class HostStartTests(ServerFixture server) : IClassFixture<ServerFixture>
{
    string Run(string prefs, Func<string, bool> until)
    {
        var file = Path.GetTempFileName();
        File.WriteAllText(file, prefs);
        var host = new Host();
        host.Start(new HostOptions { Server = server.Url, Prefs = file });
        try
        {
            var screen = host.Run("screen");
            // Polls for at most ten one-second waits and returns the last screen even if the
            // condition never held, so the asserts show it.
            for (int i = 0; i < 10 && !until(screen); i++) screen = host.Run("wait 1");
            return screen;
        }
        finally { host.Stop(); }
    }

    [Fact]
    public void NewUserSeesTheSignInButtons()
    {
        var screen = Run("{}", s => true);
        Assert.StartsWith("== LogInPage", screen);
        Assert.Contains("Button AppleSignInButton \"Sign in with Apple\"", screen);
        Assert.Contains("Button GoogleSignIn \"Sign in with Google\"", screen);
    }

    [Fact]
    public async Task StoredLoginShowsTheMainTabsConnected()
    {
        // AppUser's requests use this static address, so it must point at this server before
        // SignUp.
        RequestBase.BASE_ADDRESS = server.Url + "/api/";
        var user = new AppUser();
        Assert.True(await user.SignUp("test device"));
        // The $$ raw string keeps single braces as JSON; only {{...}} takes the signed-up user's
        // name, id, login id and token.
        var screen = Run($$"""{"name":"{{user.Name}}","id":{{user.Id}},"loginid":{{user.LoginId}},"jwt":"{{user.JwtToken}}"}""",
            s => s.Contains("0 Label \"Connected\""));
        Assert.StartsWith("== MTB \"\" tabs: 0 Play*, 1 " + user.Name, screen);
        Assert.Contains("0 Label \"Connected\"", screen);
    }
}

using XOHost;

namespace XO.Tests;

/// <summary>The app in the host, started as a new user and signed in with the Apple button.</summary>
static class Harness
{
    public static Host SignIn(ServerFixture server, string user)
    {
        var host = new Host();
        host.Start(new HostOptions { Server = server.Url, Prefs = Path.GetTempFileName() + ".json", User = user });
        host.Run("tap Sign in with Apple");
        WaitFor(host, s => s.Contains("0 Label \"Connected\""));
        return host;
    }

    /// <summary>Runs hub or HTTP work off the host's UI thread and waits for it.</summary>
    public static T Sync<T>(Func<Task<T>> work) => Task.Run(work).GetAwaiter().GetResult();
    public static void Sync(Func<Task> work) => Task.Run(work).GetAwaiter().GetResult();

    /// <summary>Pumps the host until the screen fits, at most <paramref name="seconds"/> seconds.</summary>
    public static string WaitFor(Host host, Func<string, bool> until, int seconds = 10)
    {
        var screen = host.Run("screen");
        for (int i = 0; i < seconds * 4 && !until(screen); i++) screen = host.Run("wait 0.25");
        Assert.True(until(screen), screen);
        return screen;
    }
}

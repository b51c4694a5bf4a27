using Contracts.Enums;
using DataTransferObjects.HubResponses;
using Microsoft.AspNetCore.SignalR;
using Microsoft.Extensions.DependencyInjection;
namespace XO.Tests;
public class Job10TempTests(ServerFixture server) : IClassFixture<ServerFixture>
{
    [Fact]
    public void Temp()
    {
        var host = Harness.SignIn(server, "tmp");
        try
        {
            var hub = server.App.Services.GetRequiredService<IHubContext<GameServerStub.GameHub>>();
            foreach (var t in Enum.GetValues<SnackNotificationType>())
                hub.Clients.User(XOApp.App.Client.Id.ToString()).SendAsync("SendSnackBar", new SnackBarInfo { Type = t, AdditionalInfo = "Zed" }).Wait();
            host.Run("wait 2");
            XOApp.Utilities.HelperMethods.SendLog("boom", "at X.Y()", new { Game = 7 });
            host.Run("wait 2");
            XOApp.Utilities.HelperMethods.ScheduleNotification();
            host.Run("wait 1");
            File.WriteAllLines("/tmp/job10/temp.lines", host.Lines);
        }
        finally { host.Stop(); }
    }
}

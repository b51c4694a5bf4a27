// Stands in for the phone's links to the app: the address settings pointed at the stand-in server, and the main activity resuming.
namespace XOHost;

static class AppAddresses
{
    public static void Set(string server)
    {
        XOApp.Connections.GameServer.HubAddress = server + "/gamehub";
        XOUser.Abstractions.RequestBase.BASE_ADDRESS = server + "/api/";
        XOApp.Utilities.HelperMethods.MaintenanceAddress = server + "/Maintenance.txt";
        XOApp.Utilities.HelperMethods.LogAddress = server + "/api/account/PostLog";
        XOApp.App.PhotoAddress = server + "/api/account/getphoto?filename=";
    }

    // What MainActivity.OnResume does.
    public static void Resumed() => XOApp.App.NeedExtraHandleLoginState?.Invoke();
}

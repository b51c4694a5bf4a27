/*
 * Base for view models: raises PropertyChanged for bindings and exposes the app's current server,
 * user, router and messaging service. SetProperty stores a value and notifies only when it
 * differs, under the calling property's name.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using XOApp.Connections;

namespace XOApp.ViewModels;

public class BaseViewModel : INotifyPropertyChanged
{
    public event PropertyChangedEventHandler PropertyChanged;

    // Read anew on every access: App replaces these at every login.
    public GameServer HubServer => App.GameServer;
    public XOUser.AppUser Client => App.Client;
    public GameRouter GameRouter => App.GameRouter;
    public AppMessagingService AppMessagingService => DependencyService.Get<AppMessagingService>();

    /// <summary>
    /// iOS gets OpenSansRegular; every other platform gets the bundled AppleEmoji font.
    /// </summary>
    public string EmojiFontFamily => DeviceInfo.Platform == DevicePlatform.iOS ? "OpenSansRegular" : "AppleEmoji";

    private string _name;
    public string Name
    {
        get => _name;
        set => SetProperty(ref _name, value);
    }

    protected void SetProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
    {
        // Equal values leave the field unchanged and raise no event, so bindings are not refreshed
        // needlessly.
        if (EqualityComparer<T>.Default.Equals(field, value)) return;
        field = value;
        OnPropertyChanged(propertyName);
    }

    public void OnPropertyChanged([CallerMemberName] string propertyName = null) =>
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
}

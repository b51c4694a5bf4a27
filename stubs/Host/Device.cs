// Stands in for the phone's Essentials services (an Android phone on the Internet): preferences in a JSON file, opened addresses,
// speech and shares printed as tagged lines, the sign-in services played against the stand-in game server.
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Web;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.ApplicationModel.DataTransfer;
using Microsoft.Maui.Authentication;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Media;
using Microsoft.Maui.Networking;
using Microsoft.Maui.Storage;

namespace XOHost;

/// <summary>
/// All sharedName arguments are ignored here, so every name reads and writes the one JSON file,
/// unlike MAUI Preferences, which keeps a separate store for each shared name.
/// </summary>
class FilePreferences(string file) : IPreferences
{
    readonly JsonObject values = File.Exists(file) ? JsonNode.Parse(File.ReadAllText(file)).AsObject() : new();

    void Change(Action<JsonObject> change) { lock (values) { change(values); File.WriteAllText(file, values.ToJsonString()); } }
    public bool ContainsKey(string key, string sharedName = null) { lock (values) return values.ContainsKey(key); }
    public void Remove(string key, string sharedName = null) => Change(v => v.Remove(key));
    public void Clear(string sharedName = null) => Change(v => v.Clear());
    public void Set<T>(string key, T value, string sharedName = null) => Change(v => v[key] = JsonSerializer.SerializeToNode(value));
    public T Get<T>(string key, T defaultValue, string sharedName = null) { lock (values) return values[key] is { } v ? v.Deserialize<T>() : defaultValue; }
}

class Phone : IDeviceInfo, IConnectivity, IAppInfo
{
    public string Model => "Pixel";
    public string Manufacturer => "Google";
    public string Name => "Phone";
    public string VersionString => "14";
    public Version Version => new(14, 0);
    public DevicePlatform Platform => DevicePlatform.Android;
    public DeviceIdiom Idiom => DeviceIdiom.Phone;
    public DeviceType DeviceType => DeviceType.Physical;

    public IEnumerable<ConnectionProfile> ConnectionProfiles => [ConnectionProfile.WiFi];
    public NetworkAccess NetworkAccess => NetworkAccess.Internet;
    /// <summary>
    /// This event is never raised here, unlike MAUI, which raises it when network access or
    /// profiles change.
    /// </summary>
    public event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged { add { } remove { } }

    public string PackageName => "com.xo.app";
    string IAppInfo.Name => "XO";
    string IAppInfo.VersionString => "1.0";
    Version IAppInfo.Version => new(1, 0);
    public string BuildString => "1";
    public void ShowSettingsUI() { }
    public AppTheme RequestedTheme => AppTheme.Light;
    public AppPackagingModel PackagingModel => AppPackagingModel.Packaged;
    public LayoutDirection RequestedLayoutDirection => LayoutDirection.LeftToRight;
}

class Outside(Host host) : IBrowser, ILauncher, IWebAuthenticator, IMediaPicker, IHapticFeedback, ITextToSpeech, IShare, IFileSystem
{
    // Opens an address; a sign-in address is answered as the sign-in service would: the stand-in server's redirect_uri page,
    // given the account name as its code, redirects to the app's xochatbot:// address, which is returned.
    async Task<string> Open(Uri uri)
    {
        Console.WriteLine($"[open] {uri}");
        var redirect = HttpUtility.ParseQueryString(uri.Query)["redirect_uri"];
        if (uri.Host is not ("appleid.apple.com" or "accounts.google.com") || redirect == null || host.Options.Server == null) return null;
        using var http = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false });
        var reply = await http.GetAsync($"{host.Options.Server}{new Uri(redirect).AbsolutePath}?code={Uri.EscapeDataString(host.Options.User)}");
        return reply.Headers.Location?.OriginalString;
    }

    // Android's browser sign-in: the callback activity stores the address, then the main activity resumes.
    async Task<bool> OpenOnPhone(Uri uri)
    {
        if (await Open(uri) is { } signIn) host.SignedIn(signIn);
        return true;
    }

    public Task<bool> OpenAsync(Uri uri, BrowserLaunchOptions options) => OpenOnPhone(uri);
    public Task<bool> OpenAsync(Uri uri) => OpenOnPhone(uri);
    /// <summary>
    /// Always true here, unlike MAUI, which asks the system whether some app can open the address.
    /// </summary>
    public Task<bool> CanOpenAsync(Uri uri) => Task.FromResult(true);
    public Task<bool> OpenAsync(OpenFileRequest request) { Console.WriteLine($"[open] {request.File.FullPath}"); return Task.FromResult(true); }
    public Task<bool> TryOpenAsync(Uri uri) => OpenOnPhone(uri);

    public Task<WebAuthenticatorResult> AuthenticateAsync(WebAuthenticatorOptions options) => AuthenticateAsync(options, default);
    /// <summary>
    /// The cancellation token is ignored here; a sign-in that yields no redirect ends at once with
    /// TaskCanceledException, as MAUI throws when the user closes the sign-in page.
    /// </summary>
    public async Task<WebAuthenticatorResult> AuthenticateAsync(WebAuthenticatorOptions options, CancellationToken token) =>
        await Open(options.Url) is { } signIn ? new WebAuthenticatorResult(new Uri(signIn)) : throw new TaskCanceledException();

    public bool IsCaptureSupported => false;
    public Task<FileResult> PickPhotoAsync(MediaPickerOptions options = null) => host.Pick();
    public Task<List<FileResult>> PickPhotosAsync(MediaPickerOptions options = null) => throw new NotSupportedException();
    public Task<FileResult> CapturePhotoAsync(MediaPickerOptions options = null) => throw new NotSupportedException();
    public Task<FileResult> PickVideoAsync(MediaPickerOptions options = null) => throw new NotSupportedException();
    public Task<List<FileResult>> PickVideosAsync(MediaPickerOptions options = null) => throw new NotSupportedException();
    public Task<FileResult> CaptureVideoAsync(MediaPickerOptions options = null) => throw new NotSupportedException();

    public bool IsSupported => true;
    public void Perform(HapticFeedbackType type) => Console.WriteLine($"[haptic] {type}");

    public Task<IEnumerable<Locale>> GetLocalesAsync() => Task.FromResult(Enumerable.Empty<Locale>());
    public Task SpeakAsync(string text, SpeechOptions options = null, CancellationToken cancelToken = default) { Console.WriteLine($"[speak] {text}"); return Task.CompletedTask; }

    public Task RequestAsync(ShareTextRequest request) { Console.WriteLine($"[share] {request.Text ?? request.Uri}"); return Task.CompletedTask; }
    public Task RequestAsync(ShareFileRequest request) { Console.WriteLine($"[share] {request.File.FullPath}"); return Task.CompletedTask; }
    public Task RequestAsync(ShareMultipleFilesRequest request) { Console.WriteLine($"[share] {string.Join(", ", request.Files.Select(f => f.FullPath))}"); return Task.CompletedTask; }

    /// <summary>
    /// Both folders are the shared system temp folder here, unlike MAUI, where each is a separate
    /// folder private to the app.
    /// </summary>
    public string CacheDirectory => Path.GetTempPath();
    public string AppDataDirectory => Path.GetTempPath();
    public Task<Stream> OpenAppPackageFileAsync(string filename) => Task.FromResult<Stream>(File.OpenRead(Path.Combine(AppContext.BaseDirectory, filename)));
    public Task<bool> AppPackageFileExistsAsync(string filename) => Task.FromResult(File.Exists(Path.Combine(AppContext.BaseDirectory, filename)));
}

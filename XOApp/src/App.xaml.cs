using CommunityToolkit.Maui.Alerts;
using CommunityToolkit.Maui.Core;
using CommunityToolkit.Maui.Core.Platform;
using XOApp.Connections;
using XOApp.Utilities;

namespace XOApp;

public partial class App : Application
{
    public static XOUser.AppUser Client = null;
    public static GameRouter GameRouter = null;
    public static GameServer GameServer = null;
    public static Action NeedExtraHandleLoginState = null;
    public static string PhotoAddress = "https://photos.example/api/account/getphoto?filename=";
    private AppMessagingService MessagingService = new AppMessagingService();
    public App()
    {
        InitializeComponent();

        DependencyService.RegisterSingleton<AppMessagingService>(MessagingService);
        MessagingService.LoginStateChanged += MessagingService_LoginStateChanged;
        HandleLoginState();
    }

    private async void MessagingService_LoginStateChanged(bool IsLogedin)
    {
        await TryToPopModalPage();

        await MainThread.InvokeOnMainThreadAsync(() =>
        {
            if (IsLogedin)
            {
                Preferences.Set("name", App.Client.Name);
                Preferences.Set("id", App.Client.Id);
                Preferences.Set("loginid", App.Client.LoginId);
                Preferences.Set("jwt", App.Client.JwtToken);
                HandleLoginState();
                return;
            }

            Preferences.Clear();
            HandleLoginState();
        });
    }

    private void InitializeServices()
    {
        GameRouter?.Release();
        GameServer?.Release();
        Client?.SignOut();
        
        Client = null;
        GameServer = null;
        GameRouter = null;
        NeedExtraHandleLoginState = null;

        Client = new XOUser.AppUser();
        GameServer = new GameServer();
        GameRouter = new GameRouter();
    }
#pragma warning disable
    protected override void OnStart()
    {
        base.OnStart();
        HandleThemeOnAndroid();
    }

    protected override void OnResume() 
    { 
        base.OnResume(); 
        HandleThemeOnAndroid();
    }

    private void HandleThemeOnAndroid()
    {
        try
        {
            if (DeviceInfo.Platform != DevicePlatform.Android) return;

            if (Application.Current.PlatformAppTheme == AppTheme.Light)
            {
                StatusBar.SetColor(Color.FromArgb("#937be4"));
            }
            if (Application.Current.PlatformAppTheme == AppTheme.Dark)
            {
                StatusBar.SetColor(Color.FromArgb("#141414"));
            }

        }
        catch (Exception ex)
        {
            ex.ToString();
        }
    }

#pragma warning restore
    protected override Window CreateWindow(IActivationState? activationState)
    {
        Window window = base.CreateWindow(activationState);

        window.Width = 600;
        window.Height = 800;

#if IOS || MACCATALYST
        window.Height = HelperMethods.GetMauiMainWindowFrame().Height;
#endif
        return window;
    }
    #region  Methods
    private void HandleLoginState()
    {
        try
        {
            InitializeServices();

            if (string.IsNullOrWhiteSpace(Preferences.Get("jwt", string.Empty)))
            {
                MainPage = new NavigationPage(new LogInPage());
                return;
            }

            string Name = Preferences.Get("name", string.Empty);
            long accountId = Preferences.Get("id", 0L);
            long loginId = Preferences.Get("loginid", 0L);
            string token = Preferences.Get("jwt", string.Empty);

            Client.InitializeAppUser(accountId, Name, token,loginId);
            MainPage = new NavigationPage(new MTB());
        }
        catch (Exception ex)
        {
            HelperMethods.SendLog(ex.Message, ex.StackTrace, ex.Source);
        }
    }

    #endregion
    #region Navigation stuff

    public static async Task TryToPushModalPage(Page page)
    {
        try
        {
            await MainThread.InvokeOnMainThreadAsync(async () =>
            {
                await Application.Current.MainPage.Navigation.PushModalAsync(page, true);
            });
            
        }
        catch (Exception ex)
        {
           ex.ToString();
        }
    }


    /// <summary>
    /// attempts to open the list of games if neither it nor a table is already opened
    /// </summary>
    /// <returns></returns>
    public static async Task TryToShowActiveGamesPage()
    {
        try
        {
            if (Application.Current.MainPage.Navigation.ModalStack.Any(p => p is ListOfGamesPopupPage) ||
                Application.Current.MainPage.Navigation.NavigationStack.Any(p => p is Table))
                return;


            await MainThread.InvokeOnMainThreadAsync(async () =>
            {
                await Application.Current.MainPage.Navigation.PushModalAsync(new ListOfGamesPopupPage(), true);
            });
        }
        catch (Exception ex)
        {
            ex.ToString();
        }
    }

    public static async Task TryToPopModalPage()
    {
        try
        {
            await MainThread.InvokeOnMainThreadAsync(async () =>
            {
                await Application.Current.MainPage.Navigation.PopModalAsync(true);
            });
        }
        catch { }
    }

    public static async Task PopToRootPage()
    {
        try
        {
            await MainThread.InvokeOnMainThreadAsync(async () =>
            {
                await Application.Current.MainPage.Navigation.PopToRootAsync(true);
            });
        }
        catch { }
    }

    static SemaphoreSlim ss = new SemaphoreSlim(1, 1);
    /// <summary>
    /// this method CANNOT be called if Page we are pushing is a ListOfGamesPopupPage and if game are being resumed
    /// ListOfGamesPopupPage extend popup cannot be pushed at the same time 
    /// </summary>
    /// <returns></returns>
    public static async Task TryToPushPage(Page page)
    {
        await ss.WaitAsync();
        try
        {
            await MainThread.InvokeOnMainThreadAsync(async () =>
            {
                await Application.Current.MainPage.Navigation.PushAsync(page, true);
            });
        }
        catch (Exception ex)
        {
            ex.ToString();
        }
        finally
        {
            ss.Release();
        }
    }

    public static async Task ShowSnackbar(string message, string buttonText = "Ok")
    {
        try
        {
            var snackbarOptions = new SnackbarOptions
            {
                BackgroundColor = Color.FromArgb("#FFD590"),
                TextColor = Color.FromArgb("#212121"),
                ActionButtonTextColor = Colors.Black,
                CornerRadius = new CornerRadius(10),
                Font = Microsoft.Maui.Font.SystemFontOfSize(16),
                ActionButtonFont = Microsoft.Maui.Font.SystemFontOfSize(20),
            };

            ISnackbar snackbar = Snackbar.Make(message, actionButtonText: buttonText, visualOptions: snackbarOptions, duration: TimeSpan.FromSeconds(5));
            await MainThread.InvokeOnMainThreadAsync(async () =>
            {
                await snackbar.Show();
            });

        }
        catch (Exception ex)
        {
            ex.ToString();
        }
    }

    public static async Task CheckMaintenanceState()
    {
        //since it is called at many home login event make sure nothing happen at the same time
        await ss.WaitAsync();
        try
        {
            bool isMaintenance = await HelperMethods.IsUnderMaintenance();
            if (isMaintenance)
                if (!App.Current.MainPage.Navigation.ModalStack.Any(p => p is MaintenancePage))
                    await App.TryToPushModalPage(new MaintenancePage());
        }
        catch (Exception ex)
        {
            ex.ToString();
        }
        finally
        {
            ss.Release();
        }
    }

    public static async Task ShowAlert(string title, string text)
    {
        await MainThread.InvokeOnMainThreadAsync(() => { return Current.MainPage.DisplayAlert(title, text, XOApp.Resources.Strings.AppResources.Close); });
    }

    #endregion

    public static string GetPhotoUriFromFileName(string fileName)
    {
        if (string.IsNullOrWhiteSpace(fileName)){
            return GetDefaultPhotoUri();
        }


        return PhotoAddress + fileName;
    }

    public static void SetUserPhotoUri(string photoUri)
    {
        Preferences.Set("photouri", photoUri);
    }

    public static string GetUserPhotoUri()
    {
        return Preferences.Get("photouri", GetDefaultPhotoUri());
    }

    private static string GetDefaultPhotoUri()
    {
        return PhotoAddress + "default.png";
    }
}

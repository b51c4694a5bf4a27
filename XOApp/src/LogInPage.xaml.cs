/*
 * Login page code-behind that sends Apple and Google sign-in taps to a view model method picked by
 * the running platform, and opens policy, terms and support pages in the system browser. One view
 * model, created in the constructor, is both the XAML binding context and the target of every
 * sign-in handler.
 */
using XOApp.Resources.Strings;
using XOApp.ViewModels;

namespace XOApp;

public partial class LogInPage : ContentPage
{
	public LogInPage()
	{
		InitializeComponent();

        BindingContext = ViewModel = new LoginPageViewModel();
    }

    readonly LoginPageViewModel ViewModel;
    void AppleSignInButton_Clicked(object sender, EventArgs e)
    {
        // iOS uses native sign-in and WinUI uses Windows auth; any other platform, not only
        // Android, takes the browser path.
        if (DeviceInfo.Platform == DevicePlatform.iOS)
            ViewModel.SignInWithApple();
        else if (DeviceInfo.Platform == DevicePlatform.WinUI)
            ViewModel.WindowsAuth(Contracts.Enums.LoginType.Apple);
        else
            ViewModel.SendToSignInInBrowserOnAndroid(Contracts.Enums.LoginType.Apple);
    }

    /// <summary>
    /// Same platform split as the Apple handler, passing the Google login type.
    /// </summary>
    void GoogleSignIn_Clicked(object sender, EventArgs e)
    {
        if (DeviceInfo.Platform == DevicePlatform.iOS)
            ViewModel.SignInWithGoogle();
        else if (DeviceInfo.Platform == DevicePlatform.WinUI)
            ViewModel.WindowsAuth(Contracts.Enums.LoginType.Google);
        else
            ViewModel.SendToSignInInBrowserOnAndroid(Contracts.Enums.LoginType.Google);
    }

    async void PrivacyPolicyButton_Clicked(object sender, EventArgs e)
    {
        await Browser.Default.OpenAsync("https://app.example/privacypolicy");
    }

    async void TermsOfUseButton_Clicked(object sender, EventArgs e)
    {
        await Browser.Default.OpenAsync("https://app.example/termsofuse");
    }

    async void SupportButton_Clicked(object sender, EventArgs e)
    {
        await Browser.Default.OpenAsync("https://app.example/contacts");
    }
}

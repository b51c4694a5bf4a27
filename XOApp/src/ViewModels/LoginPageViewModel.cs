/*
 * Drives sign-in for the app. It offers native Apple sign-in on iOS 13 and later, browser-based
 * Apple and Google flows through the web authenticator elsewhere, plain browser launches, and an
 * in-app web view page. The successful paths end by authorizing the client with the user id, name,
 * login id and token from the server, then raising LoginStateChanged(true). A sign-in string
 * stored in preferences is parsed by CheckLoginString and handled the same way. A waiting page is
 * pushed as a modal while a flow runs and popped when it finishes or fails.
 */
using DataTransferObjects.HubResponses;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Extensions.Logging;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Authentication;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Storage;
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Contracts.Enums;
using XOApp.Resources.Strings;
using XOApp.Utilities;
using SignUpResponse = XOUser.Responses.SignUpResponse;
using XOUser.Abstractions;

namespace XOApp.ViewModels;

public class LoginPageViewModel : BaseViewModel
{
    public LoginPageViewModel()
    {
        //на андроиде есть проблема что первый тригер не срабатывает когда приложение бекграузнде
        if (DeviceInfo.Platform == DevicePlatform.Android)
        {
            // Android only; the handler detaches itself after the first successful login check,
            // and App drops it with the page when the login state is handled again.
            App.NeedExtraHandleLoginState += HandleLoginState;
        }
    }

    private async void HandleLoginState()
    {
        // Waits one second before reading the stored sign-in string. Only a successful check
        // detaches the handler, so a failed check leaves it attached for the next trigger.
        await Task.Delay(TimeSpan.FromSeconds(1));
        if (await CheckLoginString())
        {
            App.NeedExtraHandleLoginState -= HandleLoginState;
            AppMessagingService.LoginStateChanged?.Invoke(true);
        }
    }

    private bool _appleSignInBusy;

    public bool AppleSignInBusy
    {
        get { return _appleSignInBusy; }
        set { SetProperty(ref _appleSignInBusy, value); }
    }

    private bool _googleSignInBusy;

    public bool GoogleSignInBusy
    {
        get { return _googleSignInBusy; }
        set { SetProperty(ref _googleSignInBusy, value); }
    }

    public async void SignInWithApple()
    {
        await App.TryToPushModalPage(new WaitingPage());
        if (DeviceInfo.Platform == DevicePlatform.Android)
            await App.ShowAlert(AppResources.Welcome, AppResources.DefaultBrowserWarning);
        try
        {
            // Native sign-in needs iOS 13 or later. Older iOS versions and all other platforms
            // take the web authenticator branch below.
            if (DeviceInfo.Platform == DevicePlatform.iOS && (DeviceInfo.Version.Major >= 13))
            {
                var auth = await AppleSignInAuthenticator.AuthenticateAsync(
                    new AppleSignInAuthenticator.Options
                    {
                        IncludeEmailScope = true,
                        IncludeFullNameScope = true
                    });

                // A missing key leaves its variable null, and that null is passed on to the server
                // call.
                auth.Properties.TryGetValue("name", out string name);
                auth.Properties.TryGetValue("email", out string email);
                auth.Properties.TryGetValue("user_id", out string userId);
                auth.Properties.TryGetValue("authorization_code", out string authorizationCode);
                auth.Properties.TryGetValue("id_token", out string identityToken);

                // The first argument describes the device as manufacturer, name and OS version
                // separated by spaces.
                var signedInResponse = await Client.SignInWithApple(
                    $"{DeviceInfo.Manufacturer} {DeviceInfo.Name} {DeviceInfo.VersionString}",
                    email, name, userId, identityToken, authorizationCode);
                // The waiting page is popped before the response is checked, so it is gone for
                // both the deleted-account alert and the normal path.
                await App.TryToPopModalPage();

                // Any other response type ends the flow with no login state change.
                if (signedInResponse is SignUpResponse signedInUser)
                {
                    if (signedInUser.IsDeleted)
                    {
                        await App.ShowAlert(AppResources.Account,
                            AppResources.AccountDeleted + $"{signedInUser.UserId}");
                        return;
                    }

                    AppMessagingService.LoginStateChanged?.Invoke(true);
                }
            }
            else
            {
                // Each authorization request gets a fresh random state value.
                string state = Guid.NewGuid().ToString();
                var authUrl = new Uri(
                    $"https://appleid.apple.com/auth/authorize?state={state}&client_id=YOUR_APPLE_CLIENT_ID&redirect_uri=https://app.gameserver.example/api/account/AppleSignIn&response_type=code&scope=name%20email&response_mode=form_post");
                var callbackUrl = new Uri("xochatbot://");

                // Returns when the custom-scheme callback is reached. ProceedAuthResult then turns
                // the callback properties into a signed-in user.
                var authResult = await WebAuthenticator.Default.AuthenticateAsync(authUrl, callbackUrl);
                var authorized = await ProceedAuthResult(authResult);

                await App.TryToPopModalPage();

                if (authorized)
                    AppMessagingService.LoginStateChanged?.Invoke(true);
            }
        }
        catch (Exception ex_wtf)
        {
            // Any failure, including a cancelled browser flow, is logged. The waiting page is then
            // removed and the maintenance state is checked.
            HelperMethods.SendLog(ex_wtf.Message, ex_wtf.StackTrace);
            await App.TryToPopModalPage();
            await App.CheckMaintenanceState();
        }
    }


    public async void SignInWithGoogle()
    {
        await App.TryToPushModalPage(new WaitingPage());
        try
        {
            string state = Guid.NewGuid().ToString();
            var authUrl = new Uri(
                $"https://accounts.google.com/o/oauth2/v2/auth/oauthchooseaccount?client_id=YOUR_GOOGLE_CLIENT_ID&redirect_uri=https://app.gameserver.example/api/account/GoogleSignIn&state={state}&response_type=code&scope=profile%20email");
            var callbackUrl = new Uri("xochatbot://");

            var authResult = await WebAuthenticator.Default.AuthenticateAsync(authUrl, callbackUrl);
            var authorized = await ProceedAuthResult(authResult);

            await App.TryToPopModalPage();
            if (authorized)
                AppMessagingService.LoginStateChanged?.Invoke(true);
        }
        catch (Exception ex_wtf)
        {
            HelperMethods.SendLog(ex_wtf.Message, ex_wtf.StackTrace);

            await App.TryToPopModalPage();
            await App.CheckMaintenanceState();
        }
    }

    /// <summary>
    /// Only opens the authorization page in the external browser; nothing here waits for or reads
    /// the result. Login types other than Apple and Google do nothing.
    /// </summary>
    public async void SendToSignInInBrowserOnAndroid(LoginType logingType)
    {
        if (logingType == LoginType.Apple)
        {
            string state = Guid.NewGuid().ToString();
            await Launcher.OpenAsync(
                $"https://appleid.apple.com/auth/authorize?state={state}&client_id=YOUR_APPLE_CLIENT_ID&redirect_uri=https://app.gameserver.example/api/account/AppleSignIn&response_type=code&scope=name%20email&response_mode=form_post");
        }
        else if (logingType == LoginType.Google)
        {
            string state = Guid.NewGuid().ToString();
            await Launcher.OpenAsync(
                $"https://accounts.google.com/o/oauth2/v2/auth/oauthchooseaccount?client_id=YOUR_GOOGLE_CLIENT_ID&redirect_uri=https://app.gameserver.example/api/account/GoogleSignIn&state={state}&response_type=code&scope=profile%20email");
        }
    }

    /// <summary>
    /// Reads the server's sign-in fields from the callback properties, treating a missing or
    /// unparseable IsDeleted value as not deleted. On success it authorizes the user and returns
    /// true after a two-second pause. A deleted account instead shows an alert and returns false.
    /// </summary>
    public async Task<bool> ProceedAuthResult(WebAuthenticatorResult result)
    {
        try
        {
            result.Properties.TryGetValue("UserId", out var userIdStr);
            result.Properties.TryGetValue("Name", out var name);
            result.Properties.TryGetValue("LoginId", out var loginId);
            result.Properties.TryGetValue("Jwt", out var jwt);
            result.Properties.TryGetValue("IsDeleted", out var isDeleted);
            if (bool.TryParse(isDeleted, out var isDeletedBool))
            {
                if (isDeletedBool)
                {
                    await App.ShowAlert(AppResources.Account, AppResources.AccountDeleted + userIdStr);
                    return false;
                }
            }

            Client.AuthorizeUser(userIdStr, name, loginId, jwt);

            await Task.Delay(TimeSpan.FromSeconds(2)); //connection initialization time

            return true;
        }
        catch (Exception ex_wtf)
        {
            // The log keeps every callback property except the token.
            HelperMethods.SendLog(ex_wtf.Message, ex_wtf.StackTrace,
                result.Properties.Where(p => p.Key != "Jwt").ToDictionary(p => p.Key, p => p.Value));
            return false;
        }
    }

    /// <summary>
    /// Returns false at once when nothing is stored, without showing the waiting page. Otherwise
    /// the callback prefix is removed and the rest is parsed as a query string. For example,
    /// "UserId=7&amp;LoginId=a1&amp;IsDeleted=false" yields UserId "7", LoginId "a1" and a
    /// not-deleted flag.
    /// </summary>
    public async Task<bool> CheckLoginString()
    {
        string queryLoginString = Preferences.Get("signinstring", "");
        if (string.IsNullOrWhiteSpace(queryLoginString))
            return false;

        try
        {
            await App.TryToPushModalPage(new WaitingPage());

            queryLoginString = queryLoginString.Replace("xochatbot://#", "");

            NameValueCollection queryString = System.Web.HttpUtility.ParseQueryString(queryLoginString);

            string userIdStr = queryString.Get("UserId");
            string name = queryString.Get("Name");
            string loginId = queryString.Get("LoginId");
            string jwt = queryString.Get("Jwt");
            var isDeletedStr = queryString.Get("IsDeleted");
            if (bool.TryParse(isDeletedStr, out var isDeleted))
            {
                if (isDeleted)
                {
                    await App.ShowAlert(AppResources.Account, AppResources.AccountDeleted + userIdStr);
                    // Preferences.Clear removes all stored keys, including the sign-in string and
                    // the gameboard setting, so the deleted login is not read again.
                    Preferences.Clear();
                    await App.TryToPopModalPage();
                    return false;
                }
            }

            Client.AuthorizeUser(userIdStr, name, loginId, jwt);

            await Task.Delay(TimeSpan.FromSeconds(2)); //connection initialization time
            await App.TryToPopModalPage();

            return true;
        }
        catch (Exception ex_wtf)
        {
            // The token value is masked, ignoring case, before the string is logged.
            HelperMethods.SendLog(ex_wtf.Message, ex_wtf.StackTrace,
                Regex.Replace(queryLoginString, "Jwt=[^&]*", "Jwt=***", RegexOptions.IgnoreCase));
            await App.TryToPopModalPage();
            return false;
        }
    }

    /// <summary>
    /// Picks the authorization URL for the login type, using the site root for any other type, and
    /// opens it in an in-app web view page. The sign-in result is not awaited here.
    /// </summary>
    public async void WindowsAuth(LoginType loginType)
    {
        string state = Guid.NewGuid().ToString();
        var url = loginType == LoginType.Apple
            ? $"https://appleid.apple.com/auth/authorize?state={state}&client_id=YOUR_APPLE_CLIENT_ID&redirect_uri=https://app.gameserver.example/api/account/AppleSignIn&response_type=code&scope=name%20email&response_mode=form_post"
            : loginType == LoginType.Google
                ? $"https://accounts.google.com/o/oauth2/v2/auth/oauthchooseaccount?client_id=YOUR_GOOGLE_CLIENT_ID&redirect_uri=https://app.gameserver.example/api/account/GoogleSignIn&state={state}&response_type=code&scope=profile%20email"
                : "https://app.gameserver.example";
        await App.TryToPushPage(new AuthWebViewPage(url));
    }
}

/*
 * Watches the sign-in web view's navigations and finishes sign-in when the page redirects to the
 * app's own scheme followed by a fragment of key=value pairs. The fragment gives the user id,
 * name, login id, token and a deleted flag. A deleted account gets an alert and has its stored
 * preferences cleared instead of signing in. Otherwise the client is authorized, the stack is
 * popped to root, and after one second the login-state change is broadcast. The constructor
 * attaches the handler and OnClose detaches it.
 */
using StringResources = XOApp.Resources.Strings;
using Contracts;
using DataTransferObjects;
using DataTransferObjects.HubResponses;
using System.Threading.Tasks;
using System.Web;
using Microsoft.Maui.Storage;
using XOApp.Resources.Strings;
using XOUser.Responses;

namespace XOApp.ViewModels
{
    public class AuthWebViewModel : BaseViewModel
    {
        public string Uri { get; set; }
        WebView _authWebView { get; set; }

        public AuthWebViewModel(string uri, WebView authWebView)
        {
            Uri = uri;
            _authWebView = authWebView;
            _authWebView.Navigating += _authWebView_Navigating;
        }

        private async void _authWebView_Navigating(object sender, WebNavigatingEventArgs e)
        {
            string url = e.Url;
            if (url is not null)
            {
                if (String.IsNullOrWhiteSpace(url))
                {
                    return;
                }
                else if (url.Contains("xochatbot:///#"))
                {
                    // Removing the prefix leaves plain key=value&... text for ParseQueryString,
                    // and Get returns null for a missing key.
                    var resultCollection = HttpUtility.ParseQueryString(url.Replace("xochatbot:///#", ""));
                    string id = resultCollection.Get("UserId");
                    string name = resultCollection.Get("Name");
                    string loginId = resultCollection.Get("LoginId");
                    string jwt = resultCollection.Get("Jwt");
                    // A missing or unparsable flag skips this block, so sign-in goes ahead.
                    if (bool.TryParse(resultCollection.Get("IsDeleted"), out bool isDel))
                    {
                        if (isDel)
                        {
                            await App.ShowAlert(AppResources.Account, AppResources.AccountDeleted + id);
                            Preferences.Clear();
                            return;
                        }
                    }
                    Client.AuthorizeUser(id, name, loginId, jwt);
                    await App.PopToRootPage();
                    await Task.Delay(TimeSpan.FromSeconds(1));
                    AppMessagingService.LoginStateChanged(true);
                }
            }
        }
        public void OnClose()
        {
            _authWebView.Navigating -= _authWebView_Navigating;
        }
    }
}

/*
 * Shows an about screen and opens outside web pages in the system browser. The constructor builds
 * a version label from a localized prefix plus the installed app version, then makes the page its
 * own binding context. Each handler awaits one browser launch or a modal pop.
 */
using System.CodeDom.Compiler;
using Microsoft.Maui.Controls.PlatformConfiguration.iOSSpecific;
using Page = Microsoft.Maui.Controls.Page;
using Grid = Microsoft.Maui.Controls.Grid;
using Color = Microsoft.Maui.Graphics.Color;
using Button = Microsoft.Maui.Controls.Button;
using System;
using System.Runtime.CompilerServices;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace XOApp;

public partial class AboutAppPage : ContentPage
{
    public string AppVersion { get; set; }

    public AboutAppPage()
    {
        InitializeComponent();
        // This runs before BindingContext is set because the property raises no change
        // notification. Bindings therefore read the finished text when the context is applied.
        AppVersion = XOApp.Resources.Strings.AppResources.AppVersion + " " + Microsoft.Maui.ApplicationModel.AppInfo.VersionString;
        BindingContext = this;
    }
    
    async void BackButton_Clicked(object sender, EventArgs e)
    {
        await App.TryToPopModalPage();
    }
    
    async void TapGestureRecognizer_Tapped(object sender, TappedEventArgs e)
    {
        // The chat link passes the current platform name as its start parameter.
        await Browser.Default.OpenAsync($"https://t.me/SampleChatBot?start={Microsoft.Maui.Devices.DeviceInfo.Platform}");
    }
    
    async void MoreAppsButton_Clicked(object sender, EventArgs e)
    {
        // Only Android gets the first store page, and every other platform gets the second.
        var url = (Microsoft.Maui.Devices.DeviceInfo.Platform == Microsoft.Maui.Devices.DevicePlatform.Android) ?  "https://play.google.com/store/apps/developer?id=Sample.Developer" : "https://apps.apple.com/us/developer/sample-developer/id0000000000";
        await Browser.Default.OpenAsync(url);
    }
    
    async void PrivacyButton_Clicked(object sender, EventArgs e)
    {
        await Browser.Default.OpenAsync("https://app.sample-site.example/privacypolicy");
    }
    
    async void TermsButton_Clicked(object sender, EventArgs e)
    {
        await Browser.Default.OpenAsync("https://app.sample-site.example/termsofuse");
    }
    
    async void SupportButton_Clicked(object sender, EventArgs e)
    {
        await Browser.Default.OpenAsync("https://app.sample-site.example/contacts");
    }
}

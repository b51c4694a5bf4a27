/*
 * Account page code-behind: it sets an AccountViewModel as binding context and hands it the three
 * pie charts to refresh. The view model is created for the current user, built from a user id, or
 * passed in. Appearing starts its updates; disappearing leaves edit mode and releases it. Handlers
 * save name and bio, upload a picked photo as JPEG and open game history filtered by outcome.
 * Others manage friendship, send a game invite, and confirm logout, problem reports and account
 * deletion through dialogs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Media;
using DataTransferObjects.HubResponses;
using XOUser.Abstractions;
using XOUser.Extensions;
using XOUser.Responses;
using XOApp.Resources.Strings;
using XOApp.Utilities;
using XOApp.ViewModels;
using AppResources = XOApp.Resources.Strings.AppResources;
using Application = Microsoft.Maui.Controls.Application;

namespace XOApp;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class Account : ContentPage
{
    public AccountViewModel _vm;
    public Account()
    {
        InitializeComponent();
        BindingContext = _vm = new AccountViewModel();
        // Charts are passed after InitializeComponent because the named chart fields are set only
        // once the XAML is loaded.
        _vm.SetPieChartsToUpdate(WinRateChart, XOChart, GameTypeChart);
    }
    public Account(long userId)
    {
        InitializeComponent();

        BindingContext = _vm = new AccountViewModel(userId);
        _vm.SetPieChartsToUpdate(WinRateChart, XOChart,GameTypeChart);
    }

    public Account(AccountViewModel vm)
    {
        InitializeComponent();

        BindingContext = _vm = vm;
        _vm.SetPieChartsToUpdate(WinRateChart, XOChart, GameTypeChart);
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        _vm.StartUpdating();
    }

    protected override void OnDisappearing()
    {
        base.OnDisappearing();
        // Edit mode is cleared before Release so the page reopens in view mode; pending edits are
        // not sent here, since only EditDoneButton_Clicked calls UpdateNameAndBio.
        _vm.Editing = false;
        _vm.Release();
    }

    public async void EditDoneButton_Clicked()
    {
        // The old state is kept so the save runs only when leaving edit mode: Editing true becomes
        // false and Name and Bio go to the hub, while false becomes true with nothing sent.
        bool wasEditing = _vm.Editing;
        _vm.Editing = !_vm.Editing;
        if (wasEditing)
            await _vm.HubServer.UpdateNameAndBio(_vm.Name!, _vm.Bio!);
    }
    private async void SetPhotoButton_Clicked(object sender, EventArgs e)
    {
        try
        {
            var photo = await MediaPicker.PickPhotoAsync();
            if (photo is null) return;
            Stream fileStream = await photo.OpenReadAsync();
            _vm.IsSettingPhoto = true;
            using (var ms = new MemoryStream())
            {
                await fileStream.CopyToAsync(ms);
                fileStream.Dispose();
                byte[] data = ms.ToArray();

                // Bytes are converted to JPEG before upload; any reply other than a
                // SetPhotoResponse leaves PhotoUri unchanged.
                var image = new ImageToJpegConverter(data);
                data = image.Convert();
                var response = await _vm.Client.SetPhoto(data);
                if (response is NotSuccessResponse) return;
                if (response is not SetPhotoResponse setPhotoResponse) return;

                _vm.PhotoUri = App.GetPhotoUriFromFileName(setPhotoResponse.FileName);
            }
        }
        catch (Exception exception)
        {
            exception.ToString();
        }
        finally
        {
            // Runs on success, failure and early return alike: waits two seconds, clicks and clears
            // the spinner, which shows only once a photo is opened.
            await Task.Delay(TimeSpan.FromSeconds(2));
            HapticFeedback.Perform(HapticFeedbackType.Click); 

            _vm.IsSettingPhoto = false;
        }
    }

    private void Editor_Focused(object sender, FocusEventArgs e)
    {
    }

    private void Editor_Unfocused(object sender, FocusEventArgs e)
    {
    }

    private async void TotalGamesplayed_Tapped(object sender, TappedEventArgs e)
    {

        // Falls back to the signed-in client's id when UserId is null; the outcome argument is the
        // only difference between the four statistic handlers' pages.
        GamesHistoryPage gamesHistoryPage = new GamesHistoryPage(_vm.UserId ?? _vm.Client.Id, _vm.Name!, Contracts.Enums.MatchOutcome.None);
        await Navigation.PushAsync(gamesHistoryPage);
    }

    private async void Wins_Tapped(object sender, TappedEventArgs e)
    {
        GamesHistoryPage gamesHistoryPage = new GamesHistoryPage(_vm.UserId ?? _vm.Client.Id, _vm.Name!,Contracts.Enums.MatchOutcome.Win);
        await Navigation.PushAsync(gamesHistoryPage);
    }

    private async void Defeats_Tapped(object sender, TappedEventArgs e)
    {
        GamesHistoryPage gamesHistoryPage = new GamesHistoryPage(_vm.UserId ?? _vm.Client.Id, _vm.Name!, Contracts.Enums.MatchOutcome.Defeat);
        await Navigation.PushAsync(gamesHistoryPage);
    }

    private async void Ties_Tapped(object sender, TappedEventArgs e)
    {

        GamesHistoryPage gamesHistoryPage = new GamesHistoryPage(_vm.UserId ?? _vm.Client.Id, _vm.Name!,  Contracts.Enums.MatchOutcome.Draw);
        await Application.Current!.MainPage!.Navigation.PushAsync(gamesHistoryPage);
    }

    private void AddAsFriendButton_Clicked(object sender, EventArgs e)
    {
        _vm.AddAsFriend();
    }

    private void DeclineFriendRequestButton_Clicked(object sender, EventArgs e)
    {
        _vm.RemoveFriend();
    }
    private async void Friends_Tapped(object sender, TappedEventArgs e)
    {
        // Unlike the history handlers, this has no fallback: .Value throws when UserId is null.
        await Application.Current!.MainPage!.Navigation.PushAsync(new FriendsListPage(_vm.UserId!.Value, false));
    }

    private async void FightButton_Clicked(object sender, EventArgs e)
    {

        await App.TryToPushModalPage(new PlayWithFriendViews.InviteFriendPopupPage(_vm.UserId.GetValueOrDefault(), _vm.PhotoUri, _vm.Name));
    }

    private async void LogOutButton_Clicked(object sender, EventArgs e)
    {
        var result = await DisplayAlert(AppResources.LogOut, AppResources.DoYouWantToQuit, AppResources.Yes, AppResources.No);
        // Confirming only invokes LoginStateChanged with false, and only if a handler is attached.
        if (result) _vm.AppMessagingService.LoginStateChanged?.Invoke(false);
    }

    private async void ReportButton_Clicked(object sender, EventArgs e)
    {
        // Input is capped at 250 characters; Cancel yields null and sends nothing, while confirmed
        // empty text is still reported, with ReportedUserId 0 when UserId is null.
        var problem = await DisplayPromptAsync(AppResources.ReportAProblemTitle, AppResources.ReportAProblemDesc, AppResources.Send, AppResources.CancelNoEmoji, AppResources.DescribeAProblem, 250, Keyboard.Text, String.Empty);
        if (problem is null) return;
        var report = new ReportProblemDto { Problem = problem, ReportedUserId = _vm.UserId.GetValueOrDefault() };
        await _vm.HubServer.ReportAProblem(report);
    }

    private async void DeleteAccountButton_Clicked(object sender, EventArgs e)
    {
        Random random = new Random();
        // The code runs from 100 to 9,999, since Next excludes its upper bound, and is shown in
        // the prompt and as its placeholder; for code 4821 the user must enter 4821. Cancel,
        // non-numeric text or another number returns without requesting deletion.
        var randomNumber = random.Next(100, 10_000);
        if (!int.TryParse(await DisplayPromptAsync(AppResources.DeleteAccountTitle, $"{AppResources.DeleteAccountDescr} {randomNumber}:", AppResources.Delete, AppResources.CancelNoEmoji, $"{randomNumber}", 25, Keyboard.Text, string.Empty), out int response)) return;
        if (response != randomNumber) return;
        await _vm.HubServer.RequestAccountDeletion();
    }
}

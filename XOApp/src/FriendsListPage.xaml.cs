/*
 * Shows a user's friends through a view model that reloads on appear and is notified on disappear.
 * A tap opens the friend's account page; in select mode, requests raise an alert and other entries
 * go to the account page or an invite popup. Search text feeds the view model's offline search.
 */
using XOApp.Resources.Strings;
using XOApp.ViewModels;

namespace XOApp;

public partial class FriendsListPage : ContentPage
{
    public FriendsListPageViewModel Vm { get; set; }

    public FriendsListPage(long userId, bool isPlayWithFriendModalSelect = false)
	{
		InitializeComponent();

        // One instance is both binding context and Vm, so code-behind calls act on the bound
        // state.
        BindingContext = Vm = new FriendsListPageViewModel(userId, isPlayWithFriendModalSelect);
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();

        Vm.AppearedLoadReload();
    }

    protected override void OnDisappearing()
    {
        base.OnDisappearing();

        Vm.Dissapeared();

        MainThread.BeginInvokeOnMainThread(() =>
        {
            SearchBar.Text = string.Empty;
        });
    }

    async void FriendsListView_ItemTapped(object sender, ItemTappedEventArgs e)
    {
        if (e.Item is FriendViewModel vm)
        {
            if (!Vm.IsPlayWithFriendModalSelect)
            {
                await Application.Current.MainPage.Navigation.PushAsync(new Account(vm.Id));
            }
            else
            {
                if (vm.IsRequest)
                {
                    await App.ShowAlert(AppResources.PlayWithFriend, AppResources.NeedToBeFriends);
                }
                else
                {
                    // Entries absent from MainVms open the account page and close the modal;
                    // ToList iterates a copy of MainVms.
                    if (!Vm.MainVms.ToList().Any(f => f.Id == vm.Id))
                    {
                        await Application.Current.MainPage.Navigation.PushAsync(new Account(vm.Id));
                        await App.TryToPopModalPage();
                    }

                    else
                    {
                        await App.TryToPopModalPage();

                        // Only a friend found in MainVms reaches this popup, pushed after the
                        // current modal is popped.
                        await Application.Current.MainPage.Navigation.PushModalAsync(new PlayWithFriendViews.InviteFriendPopupPage(vm));
                    }
                }
            }
        }
    }

    void SearchBar_TextChanged(object sender, TextChangedEventArgs e)
    {
        // Any exception from the offline search is caught and dropped.
        try
        {
            Vm.SearchOffline(e.NewTextValue);
        }

        catch
        {

        }
    }
}

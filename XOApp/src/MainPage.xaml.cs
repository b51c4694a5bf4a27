/*
 * Switches the main menu page between three layouts: the view model's search-state event and the
 * settings panel's close request each shrink one layout to scale 0, hide it, then show the other
 * and grow it to scale 1. When searching stops and the router holds a game, a Table for that game
 * is pushed unless one is already on the navigation stack; otherwise the active-games page is
 * shown. The page width sets the view model's scale, and the first appearance hides the search and
 * settings layouts and requests player stones.
 */
using XOApp.ViewModels;

namespace XOApp
{
    public partial class MainPage : ContentPage
    {        
        MainPageViewModel _viewModel;
        /// <summary>
        /// Stays true until the first OnAppearing runs its setup, so later appearances skip the
        /// hiding animations and the stones request.
        /// </summary>
        bool firstRender;
        public MainPage()
        {
            firstRender = true;
            InitializeComponent();
            BindingContext = _viewModel = new MainPageViewModel();
            _viewModel.SearchGameStateUpdated += _viewModel_SearchGameStateUpdated;
            SettingsKeyboard.CloseSettingsRequested += SettingsKeyboard_CloseSettingsRequested;
        }

        private void SettingsKeyboard_CloseSettingsRequested()
        {
            MainThread.InvokeOnMainThreadAsync(async () =>
            {
                await SettingsKeyboard.ScaleTo(0, 200);
                SettingsKeyboard.IsVisible = false;
                StackLayout1.IsVisible = true;
                await StackLayout1.ScaleTo(1, 200);
            });
        }

        private async void _viewModel_SearchGameStateUpdated(bool isSearching)
        {
            await MainThread.InvokeOnMainThreadAsync(async () =>
            {
                if (isSearching)
                {
                    // Each switch finishes shrinking the old layout before hiding it and showing
                    // the new one, so the two layouts are never visible together.
                    await StackLayout1.ScaleTo(0, 200);
                    StackLayout1.IsVisible = false;
                    StackLayout2.IsVisible = true;
                    await StackLayout2.ScaleTo(1, 200);
                }
                else
                {
                    await StackLayout2.ScaleTo(0, 200);
                    StackLayout2.IsVisible = false;
                    StackLayout1.IsVisible = true;
                    await StackLayout1.ScaleTo(1, 200);
                    if (_viewModel.GameRouter.Games.Any())
                    {
                        // Only the first entry of the router's games is used, even when it holds
                        // several.
                        var game = _viewModel.GameRouter.Games.Values.FirstOrDefault();
                        if (game is not null)
                        {
                            // A Table already on the stack means no second one is pushed; control
                            // falls through to the active-games page instead.
                            if (!Application.Current.MainPage.Navigation.NavigationStack.Any(p => p is Table))
                            {
                                await App.TryToPushPage(new Table(game));
                                // Returning here keeps the active-games page from also being shown
                                // after the Table push.
                                return;
                            }
                        }
                        await App.TryToShowActiveGamesPage();
                    }
                }
            });
        }

        protected override async void OnAppearing()
        {            
            base.OnAppearing();
            var storagePath = Preferences.Get("gameboard", "");
            //initial animations, disappearings
            if (firstRender)
            {
                await MainThread.InvokeOnMainThreadAsync(async () =>
                {
                    // A 10 ms scale to 0 hides these layouts almost at once, so their later
                    // ScaleTo(1, 200) calls grow them from nothing.
                    await StackLayout2.ScaleTo(0, 10);
                    StackLayout2.IsVisible = false;
                    SettingsKeyboard.IsVisible = false;
                    await SettingsKeyboard.ScaleTo(0, 10);                                        
                });
                firstRender = false;
                await _viewModel.HubServer.RequestPlayerStones();
            }
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            // The scale is width over 800, held between 1 and 1.5; for example, 1000 gives 1.25,
            // 600 gives 1, and 1400 gives 1.5.
            var scale = width / 800d;
            if (scale < 1) scale = 1;
            else if (scale > 1.5) scale = 1.5;
            _viewModel.Scale = scale;
        }

        private async void SearchGameButton_Clicked(object sender, EventArgs e)
        {
            // While the router holds any game, this button opens the active-games page instead of
            // starting or stopping a search.
            if (_viewModel.GameRouter.Games.Any())
            {
                await App.TryToShowActiveGamesPage();
            }
            else
            {
                await _viewModel.StartOrStopSearchingGame();
            }
        }

        private void PlayWithFriendButton_Clicked(object sender, EventArgs e)
        {
            _viewModel.PlayWithFriend();
        }

        private void SettingsButton_Clicked(object sender, EventArgs e)
        {
            MainThread.InvokeOnMainThreadAsync(async () =>
            {
                await StackLayout1.ScaleTo(0, 200);
                StackLayout1.IsVisible = false;
                SettingsKeyboard.IsVisible = true;
                await SettingsKeyboard.ScaleTo(1, 200);
            });
        }

        private async void TopPlayersButton_Clicked(object sender, EventArgs e)
        {
            await App.TryToPushPage(new PlayersTopPage());
        }

        private async void MyAwardsButton_Clicked(object sender, EventArgs e)
        {
            await App.TryToPushModalPage(new MaintenancePage());
        }

        private async void AboutAppButton_Clicked(object sender, EventArgs e)
        {
            await App.TryToPushModalPage(new AboutAppPage());
        }
    }
}

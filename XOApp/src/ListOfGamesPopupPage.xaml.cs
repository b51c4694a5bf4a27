/*
 * Shows a list of games bound to one view model; tapping a game opens its table by id through the
 * view model's router, and leaving the page calls the view model's close handler.
 */
using XOApp.ViewModels;
using DataTransferObjects.HubResponses;

namespace XOApp
{
    public partial class ListOfGamesPopupPage : ContentPage
    {
        private readonly ListOfGamesViewModel _viewModel;

        public ListOfGamesPopupPage()
        {
            InitializeComponent();
            // One instance serves as both binding source and handler target.
            BindingContext = _viewModel = new ListOfGamesViewModel();
        }

        private async void ListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // Taps on items that are not GameInfo do nothing.
            if (e.Item is GameInfo game)
                await _viewModel.GameRouter.OpenTable(game.GameId);
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            _viewModel.OnClose();
        }
    }
}

/*
 * Lists a user's finished games filtered by outcome, loading more when the last game scrolls into
 * view and opening an achievements popup for a tapped game.
 */
using System.Linq;
using Contracts.Enums;
using XOApp.ViewModels;

namespace XOApp;

public partial class GamesHistoryPage : ContentPage
{
    private GameHistoryViewModel vm;
    
    public GamesHistoryPage(long gamesOfUserId, string userName, MatchOutcome filter )
    {
        InitializeComponent();
        // The view model is also kept in a field so the event handlers can reach Games and
        // LoadGames.
        BindingContext = vm = new GameHistoryViewModel(gamesOfUserId, userName, filter);
    }

    private void HistoryListView_ItemAppearing(object sender, ItemVisibilityEventArgs e)
    {
        if(e.Item is FinishedGameAchievmentViewModel item) 
        {
            // Only the item whose Id matches the last loaded game triggers loading the next batch.
            if(item.Id == vm.Games.Last().Id)
            {
                vm.LoadGames();
            }
        }
    }

    private async void HistoryListView_ItemTapped(object sender, ItemTappedEventArgs e)
    {
        if(e.Item is FinishedGameAchievmentViewModel item)
        {
            await App.TryToPushModalPage(new FinishedGameAchievementsPopup(item, true));
        }
    }
}

/*
 * Relays the hub's search-state updates to the page through SearchGameStateUpdated. It also sends
 * game search requests built from the saved board preference and opens the friends list modally
 * for a game with a friend.
 */
using DataTransferObjects.HubResponses;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Maui.Storage;
using System;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Contracts;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using XOApp.Resources.Strings;


namespace XOApp.ViewModels;

internal class MainPageViewModel : BaseViewModel
{
    private double _scale;

    public double Scale
    {
        get { return _scale; }
        set { SetProperty(ref _scale, value); }
    }

    public event Action<bool> SearchGameStateUpdated;

    public MainPageViewModel()
    {
        HubServer.SearchGameStateUpdate += HubServer_SearchGameStateUpdate;
    }

    private void HubServer_SearchGameStateUpdate(SearchGameHubResponse obj)
    {
        SearchGameStateUpdated?.Invoke(obj.IsSearching);
    }

    /// <summary>
    /// One hub call serves both starting and stopping a search, and the resulting state comes back
    /// through SearchGameStateUpdated. An unset board preference is read as an empty string.
    /// </summary>
    public async Task StartOrStopSearchingGame()
    {
        GameRules rules = GameRules.GetRulesFromUserSettings(Preferences.Get("gameboard", ""));
        await HubServer.SearchGame(rules);
    }

    internal async void PlayWithFriend()
    {
        await Application.Current.MainPage.Navigation.PushModalAsync(new FriendsListPage(Client.Id, true));
    }
}

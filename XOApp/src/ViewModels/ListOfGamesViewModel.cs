/*
 * Mirrors the router's tracked games into an observable list. The list is rebuilt whenever the
 * router reports a change, and each game's opponent photo is set from the current user's side.
 * OnClose detaches this view model from the router's event.
 */
using DataTransferObjects.HubResponses;
using Microsoft.AspNetCore.SignalR;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using Contracts.Enums;
using XOApp.Resources.Strings;

namespace XOApp.ViewModels;

public class ListOfGamesViewModel : BaseViewModel
{
    public ObservableCollection<GameInfo> Games { get; set; }

    public ListOfGamesViewModel()
    {
        Games = new ObservableCollection<GameInfo>();
        FillGameList();

        GameRouter.GameListChanged += GameRouter_GameListChanged;
    }

    private void GameRouter_GameListChanged()
    {
        FillGameList();
    }

    private void FillGameList()
    {
        Games.Clear();
        // The values are copied to a list before the loop runs. The opponent is the second player
        // when this user is the first player, and the first player otherwise.
        foreach (var game in GameRouter.Games.Values.ToList())
        {
            var photoFileName = Client.Id == game.FirstPlayerId 
                ? game.SecondPlayerPhotoFileName 
                : game.FirstPlayerPhotoFileName;
            game.OpponentPhotoUri = App.GetPhotoUriFromFileName(photoFileName);
            Games.Add(game);
        }
    }

    internal void OnClose()
    {
        GameRouter.GameListChanged -= GameRouter_GameListChanged;
    }
}

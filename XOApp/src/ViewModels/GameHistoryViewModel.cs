/*
 * Pages through one user's finished games, optionally filtered by outcome, into an observable list
 * of game view models. Each LoadGames call takes a named user lock and asks the client for up to
 * 30 games past the last id seen. It then appends the games and remembers the new last id. An
 * empty page marks the history as fully loaded, so later calls stop early. The constructor sets
 * the title and starts the first page.
 */
using DataTransferObjects.HubResponses;
using Microsoft.AspNetCore.SignalR;
using Microsoft.Maui.Controls;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Contracts.Enums;
using XOApp.Resources.Strings;
using XOUser.Abstractions;
using XOUser.Extensions;

namespace XOApp.ViewModels;

public sealed class GameHistoryViewModel : BaseViewModel
{
    private readonly MatchOutcome _filter;
    private int _howMany = 30;

    public ObservableCollection<FinishedGameAchievmentViewModel> Games { get; set; }
    public bool LoadedEverything;
    private bool _isLoading;
    private readonly long _gamesOfUserId;
    /// <summary>
    /// Holds the PermanentId of the last game received and is sent as the excluding cursor for the
    /// next page. It starts at 0 for the first request.
    /// </summary>
    private long _lastIdExcluding;

    public bool IsLoading
    {
        get { return _isLoading; }
        set { SetProperty(ref _isLoading, value); }
    }

    public string Title { get; set; }


    public GameHistoryViewModel(long gamesOfUserId, string userName, MatchOutcome filter)
    {
        Games = new ObservableCollection<FinishedGameAchievmentViewModel>();

        _filter = filter;
        _gamesOfUserId = gamesOfUserId;
        SetTitle(userName, filter);
        LoadGames();
    }

    private void SetTitle(string userName, MatchOutcome filter)
    {
        // A filter value outside these four cases leaves Title unset.
        switch (filter)
        {
            case MatchOutcome.None:
                Title = AppResources.Games + " " + userName;
                break;
            case MatchOutcome.Win:
                Title = AppResources.Wins + " " + userName;
                break;
            case MatchOutcome.Defeat:
                Title = AppResources.Defeats + " " + userName;
                break;
            case MatchOutcome.Draw:
                Title = AppResources.Ties + " " + userName;
                break;
        }
    }

    /// <summary>
    /// Because this is async void, callers such as the constructor cannot await it. Overlapping
    /// calls are serialized by polling the lock every 250 ms until it is free.
    /// </summary>
    public async void LoadGames()
    {
        while (!UserLock.Lock(nameof(LoadGames), "Loading games"))
            await Task.Delay(250);

        try
        {
            IsLoading = true;
            // Checked after the lock is held, so a call that waited behind the final page sees the
            // flag that page set.
            if (LoadedEverything)
                return;
            var res = await Client.GetGamesHistory(_gamesOfUserId, _howMany, _lastIdExcluding, _filter);

            // A failed request shows the reason and leaves the cursor and list unchanged, so the
            // next call asks for the same page again.
            if (res is XOUser.Responses.NotSuccessResponse err)
            {
                await App.ShowSnackbar(err.Reason, "Ok");
                return;
            }


            if (res is XOUser.Responses.GamesHistoryResponse r)
            {
                if (r.GamesHistory == null || (r.GamesHistory.Any() == false))
                {
                    LoadedEverything = true;
                    return;
                }

                foreach (var achievment in r.GamesHistory)
                {
                    var gameVm = new FinishedGameAchievmentViewModel(
                        achievment.WinnerOrFirstPlayerLabel,
                        achievment.LoserOrSecondPlayerLabel,
                        achievment.WinnerOrFirstPlayerId,
                        achievment.LoserOrSecondPlayerId,
                        achievment.MatchOutcome,
                        achievment.RatingDifference,
                        achievment.GameResultString,
                        achievment.PermanentId,
                        achievment.DateCreated,
                        achievment.GameType,
                        achievment.OpponentPhotoFileName,
                        achievment.IsAbandoned
                    );
                    Games.Add(gameVm);
                }

                // For example, a page whose last game has PermanentId 812 makes the next request
                // pass 812 as the excluding id.
                _lastIdExcluding = r.GamesHistory.Last().PermanentId;
            }
        }
        finally
        {
            // Runs on every exit path, including the early returns, so the loading state is reset
            // and the lock is released.
            IsLoading = false;
            UserLock.Unlock(nameof(LoadGames));
        }
    }
}

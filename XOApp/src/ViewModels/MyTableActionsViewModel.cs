/*
 * Sends quick reactions and custom text to the opponent in one game. Initialize must run first,
 * because every reaction is addressed with the stored game id and opponent id. After each send,
 * RestrictActions clears the custom text and disables the controls for ten seconds.
 */
using DataTransferObjects.HubResponses;
using Microsoft.AspNetCore.SignalR.Client;
using System;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Contracts.Enums;


namespace XOApp.ViewModels;

public sealed class MyTableActionsViewModel : BaseViewModel
{
    private string _gameId;
    private long _opponentId;

    public void Initialize(string gameId, long opponentId)
    {
        _gameId = gameId;
        _opponentId = opponentId;
    }

    public string PhotoUri => App.GetUserPhotoUri();

    private string _customText = string.Empty;

    public string CustomText
    {
        get { return _customText; }
        set { SetProperty(ref _customText, value); }
    }

    private string _myReaction;
    public string MyReaction
    {
        get { return _myReaction; }
        set { SetProperty(ref _myReaction, value); }
    }

    private bool _isEnabled = true;

    public bool IsEnabled
    {
        get { return _isEnabled; }
        set { SetProperty(ref _isEnabled, value); }
    }

    /// <summary>
    /// The reaction is built before RestrictActions runs, because RestrictActions clears
    /// CustomText. Calling it first would send an empty custom reaction.
    /// </summary>
    internal async void SendBtnClicked()
    {
        await HubServer.SendReaction(new ReactionDto
        {
            Reaction = ReactionType.Custom,
            ToOpponentId = _opponentId,
            GameId = _gameId,
            CustomReaction = CustomText
        });
        RestrictActions();
    }

    internal async void ThxBtnClicked()
    {
        // Disabling first keeps the buttons off while the hub call is still in flight.
        RestrictActions();
        await HubServer.SendReaction(new ReactionDto
        {
            Reaction = ReactionType.Thanks,
            ToOpponentId = _opponentId,
            GameId = _gameId
        });
    }

    internal async void MistakeBtnClicked()
    {
        RestrictActions();
        await HubServer.SendReaction(new ReactionDto
        {
            Reaction = ReactionType.Mistake,
            ToOpponentId = _opponentId,
            GameId = _gameId
        });
    }
    internal async void HmmBtnClicked()
    {
        RestrictActions();
        await HubServer.SendReaction(new ReactionDto
        {
            Reaction = ReactionType.Hmm,
            ToOpponentId = _opponentId,
            GameId = _gameId
        });
    }
    internal async void HelloBtnClicked()
    {
        RestrictActions();
        await HubServer.SendReaction(new ReactionDto
        {
            Reaction = ReactionType.Hello,
            ToOpponentId = _opponentId,
            GameId = _gameId
        });
    }

    /// <summary>
    /// Because this is async void, callers continue at once: the text is cleared and IsEnabled is
    /// set to false before the first await, then set back to true ten seconds later. Repeated calls
    /// within that window each restore it after their own delay.
    /// </summary>
    private async void RestrictActions()
    {
        CustomText = string.Empty;
        IsEnabled = false;
        await Task.Delay(TimeSpan.FromSeconds(10));
        IsEnabled = true;
    }
}

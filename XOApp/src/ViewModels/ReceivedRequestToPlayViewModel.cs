using System;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using DataTransferObjects.HubResponses;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Maui.ApplicationModel;
using Contracts.Enums;
using XOApp.Utilities;

namespace XOApp.ViewModels;

/// <summary>
/// Modal for an incoming invitation to play from a friend. UnsubscribeEvents must be called on
/// close to detach the expiry handler.
/// </summary>
public class ReceivedRequestToPlayViewModel : BaseViewModel
{
    public string PhotoUri { get; set; }
    public string Name { get; set; }
    public string Rules { get; set; }
    public string RequestId { get; set; }

    public ReceivedRequestToPlayViewModel(IncomingCallToPlayRequest request)
    {
        PhotoUri = App.GetPhotoUriFromFileName(request.PhotoFileName);
        Name = request.Name;
        Rules = request.Rules.ToString();
        RequestId = request.RequestId;


        HubServer.FriendRequestToPlayExpired +=  HubServer_FriendRequestToPlayExpired;
    }

    //на тот случай если попросят сыграть уже когда играешь 
    private void HubServer_FriendRequestToPlayExpired(string requestId)
    {
        // Other invitations expiring are ignored.
        if (RequestId == requestId)
            DeclineClose();
    }

    public async void DeclineClose()
    {
        // Expiry also sends Declined for this request before closing.
        await HubServer.ResponseInviteToPlayRequest(new ResponseInviteToPlayRequest
        {
            RequestId = RequestId,
            InviteResponse = CallFriendStatus.Declined
        });

        await App.TryToPopModalPage();
    }

    public async void AcceptClose()
    {
        // Closes the modal before answering, so a slow hub call cannot keep it on screen.
        await App.TryToPopModalPage();
        // The hub can hand back this answer before its push of the started game is handled, so the
        // game is chosen once the game list has changed (or after 5 seconds).
        var listChanged = new TaskCompletionSource();
        Action onListChanged = () => listChanged.TrySetResult();
        GameRouter.GameListChanged += onListChanged;
        await HubServer.ResponseInviteToPlayRequest(new ResponseInviteToPlayRequest
        {
            RequestId = RequestId,
            InviteResponse = CallFriendStatus.Accepted
        });
        await Task.WhenAny(listChanged.Task, Task.Delay(TimeSpan.FromSeconds(5)));
        GameRouter.GameListChanged -= onListChanged;

        // Opens the newest tracked game, the one just accepted. With none yet, it falls back to the
        // active games page.
        var game = GameRouter.Games.Values.MaxBy(g => g.DateCreated);
        if (game != null)
        {
            await App.TryToPushPage(new Table(game));
        }
        else
        {
            await App.TryToShowActiveGamesPage();
        }
    }

    public void UnsubscribeEvents()
    {
        HubServer.FriendRequestToPlayExpired -=  HubServer_FriendRequestToPlayExpired;
    }
}

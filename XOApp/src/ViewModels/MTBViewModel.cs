/*
 * Holds the connection status view model for the tab bar and turns two hub events into UI actions.
 * A snackbar message from the hub is shown with an Ok button. A forced logout raises
 * LoginStateChanged(false).
 */
using Microsoft.AspNetCore.SignalR.Client;
using System;
using System.Net.Http;
using System.Net.Http.Json;
using DataTransferObjects.HubResponses;
using Contracts.Enums;
using XOApp.Utilities;
using XOUser.Responses;
using Microsoft.Maui.Storage;
using System.Text.Json;
using Microsoft.AspNetCore.SignalR;
using XOUser;

namespace XOApp.ViewModels;

internal class MTBViewModel : BaseViewModel
{
    public ConnectionStatusViewModel _connectionStatusViewModel { get; set; }

    /// <summary>
    /// Starts as true, so the active games button is visible until something hides it.
    /// </summary>
    private bool _isActiveGamesButtonVisible = true;

    public MTBViewModel()
    {
        _connectionStatusViewModel = new ConnectionStatusViewModel();
        
        HubServer.SnackBarInfoReceived += HubServer_SnackBarInfoReceived;
        HubServer.ForceLogOut += HubServer_ForceLogOut;
    }

    private void HubServer_ForceLogOut()
    {
        AppMessagingService.LoginStateChanged?.Invoke(false);
    }

    private async void HubServer_SnackBarInfoReceived(SnackBarInfo obj)
    {
        await App.ShowSnackbar(obj.ToSnackBarString(), "Ok");
    }

    public bool IsActiveGamesButtonVisible
    {
        get { return _isActiveGamesButtonVisible; }
        set { SetProperty(ref _isActiveGamesButtonVisible, value); }
    }
}

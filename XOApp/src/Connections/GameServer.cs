/*
 * Keeps one SignalR hub connection to the game server running and exposes it as a C# API. The
 * constructor starts a background sequence that waits for a stored token, builds the connection,
 * registers handlers for server messages and starts it. Server pushes go unchanged to the public
 * events. Each request method invokes a hub method and, if that fails, shows a reconnecting
 * snackbar and runs the maintenance check instead of throwing. The Closed and connectivity
 * handlers both lead back into the same start loop, and the _released flag, shared by the token
 * poll, the start loop and Release, ends that cycle for good once Release runs.
 */
using Contracts;
using Contracts.Enums;
using DataTransferObjects.HubResponses;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Extensions.Logging;

namespace XOApp.Connections;

public class GameServer
{
    /// <summary>
    /// Each instance reads this once, through _hubAddress, so assigning a new value only affects
    /// GameServer objects constructed afterwards.
    /// </summary>
    public static string HubAddress = "https://game.example/gamehub";
    private string _hubAddress = HubAddress;

    /// <summary>
    /// Null until Initialize has found a token; a request method called before then fails inside
    /// its try block and lands in its catch.
    /// </summary>
    HubConnection _hubConnection;
    /// <summary>
    /// Only Release sets this and nothing clears it, so a released instance never connects again
    /// and a new GameServer has to be constructed.
    /// </summary>
    bool _released;

    public GameServer()
    {
        // Not awaited: construction returns at once and the connection appears later, so callers
        // watch HubConnectionState or OnHubConnected rather than assume a connection exists.
        Initialize();
    }

    /// <summary>
    /// async void because it is started from the constructor, which returns before the connection
    /// exists. Until the builder below runs, _hubConnection is null and HubConnectionState reports
    /// Disconnected; a Release in that time ends the wait, and no connection is built.
    /// </summary>
    async void Initialize()
    {
        string jwt = string.Empty;

        do
        {
            // Polls the stored token once a second until one is saved or the server is released.
            if (_released) return;
            jwt = Preferences.Get("jwt", string.Empty);
            if (string.IsNullOrWhiteSpace(jwt))
            {
                await Task.Delay(TimeSpan.FromSeconds(1));
            }
        } while (string.IsNullOrWhiteSpace(jwt));

        // With automatic reconnect the client recovers dropped connections on its own and raises
        // Reconnecting and Reconnected; StartConnection handles the first start and the restarts
        // that follow Closed.
        _hubConnection = new HubConnectionBuilder()
                .WithUrl(_hubAddress, options =>
                {
                    // The lambda reads the stored token, so every connect and reconnect sends the
                    // one saved last.
                    options.AccessTokenProvider = () => Task.FromResult(Preferences.Get("jwt", string.Empty));
                })
                .WithAutomaticReconnect()
                .ConfigureLogging(logging =>
                {
                    // Client log output goes to the debug provider, at Debug level and above.
                    logging.AddDebug();
                    logging.SetMinimumLevel(LogLevel.Debug);
                })
                .Build();

        // Handlers are attached before the first start, so messages the server sends right after
        // connecting already have somewhere to go.
        ConfigureListener();

        // Connectivity.ConnectivityChanged is a static platform event, which is why Release has to
        // unsubscribe from it explicitly.
        Connectivity.ConnectivityChanged += Connectivity_ConnectivityChanged;
        _hubConnection.Closed += ClosedConnection;
        _hubConnection.Reconnected += RecconectedConnection;
        _hubConnection.Reconnecting += ReconnectingConnection;

        // Not awaited; the retry loop keeps running in the background after Initialize has
        // finished.
        StartConnection();
    }

    async void StartConnection()
    {
        // Retries once a second for as long as the state is Disconnected. The loop ends as soon as
        // the state is anything else, so a second caller arriving while a start is in progress
        // falls straight through. A released server is never started again.
        while (!_released && _hubConnection.State == HubConnectionState.Disconnected)
        {
            try
            {
                // Raised before every attempt, so while the server is unreachable it fires about
                // once a second, whereas OnHubConnected fires only after StartAsync has completed.
                OnHubStarting?.Invoke();

                await _hubConnection.StartAsync();
                OnHubConnected?.Invoke();
            }
            catch (Exception ex)
            {
                // The exception is dropped and the loop condition checked again; if the state is
                // still Disconnected, another attempt follows this one-second pause.
                await Task.Delay(TimeSpan.FromSeconds(1));
            }
        }
    }

    /// <summary>
    /// Shared by the connection's Closed event and by the loss of network access; it raises
    /// OnHubClosed and then goes through the stop-and-start path in RestartConnection.
    /// </summary>
    async Task ClosedConnection(Exception? arg)
    {
        OnHubClosed?.Invoke();

        await RestartConnection();
    }

    Task RecconectedConnection(string? arg)
    {
        OnHubReconnected?.Invoke();

        return Task.CompletedTask;
    }

    Task ReconnectingConnection(Exception? arg)
    {
        OnHubReconnecting?.Invoke();

        return Task.CompletedTask;
    }

    async void Connectivity_ConnectivityChanged(object? sender, ConnectivityChangedEventArgs e)
    {
        // Only None and Internet are acted on; Local, ConstrainedInternet and Unknown leave the
        // connection as it is. With no network the start loop keeps retrying once a second until a
        // start succeeds.
        if (e.NetworkAccess is NetworkAccess.None)
        {
            await ClosedConnection(null);
        }
        if (e.NetworkAccess is NetworkAccess.Internet)
        {
            StartConnection();
        }
    }

    public event Action OnHubStarting;
    public event Action OnHubConnected;
    public event Action OnHubReconnecting;
    public event Action OnHubReconnected;
    public event Action OnHubClosed;

    public HubConnectionState HubConnectionState
    {
        get
        {
            // The null check covers the time before Initialize builds the connection, which is
            // reported as Disconnected.
            if(_hubConnection != null)
            {
                return _hubConnection.State;
            }

            return HubConnectionState.Disconnected;
        }
    }

    async Task RestartConnection()
    {
        // Stopping first puts the state at Disconnected, the condition the StartConnection loop
        // needs in order to run; StartConnection is not awaited, so this method returns as soon as
        // the stop finishes.
        await _hubConnection.StopAsync();

        StartConnection();
    }

    /// <summary>
    /// Stops and then disposes the connection, and keeps it down: Closed and ConnectivityChanged are
    /// detached first, so stopping starts nothing again.
    /// </summary>
    public async Task Release()
    {
        _released = true;
        if (_hubConnection == null) return;

        Connectivity.ConnectivityChanged -= Connectivity_ConnectivityChanged;
        _hubConnection.Closed -= ClosedConnection;
        await _hubConnection.StopAsync();
        await _hubConnection.DisposeAsync();
    }

    #region Events
    /// <summary>
    /// Each event mirrors one server message registered in ConfigureListener and passes its payload
    /// on as received; when an event has no subscribers, the message is dropped.
    /// </summary>
    public event Action<SearchGameHubResponse> SearchGameStateUpdate;
    public event Action<OnlineStatsHubResponse> OnlineStatsUpdate;
    public event Action<List<GameInfo>> ActiveGamesUpdated;
    public event Action<string, MoveInfo> MoveMade;
    public event Action<string, MoveNotMadeReason> MoveNotMade;
    public event Action<GameResult> GameFinished;
    public event Action<AccountInfo> AccountInfoReceived;
    public event Action<FinishedGameAchievements> OnFinishedGameAchievementsReceived;
    public event Action<FriendInfo> FriendUpdateReceived;
    public event Action<CallFriendStatus> OutcomingCallToPlayStatusChanged;
    public event Action<IncomingCallToPlayRequest> IncomingCallToPlayRequestReceived;
    public event Action<string> FriendRequestToPlayExpired;
    public event Action<SnackBarInfo> SnackBarInfoReceived;
    public event Action<ReactionDto> ReactionReceived;
    public event Action<PlayersTopDto> PlayersTopReceived;
    public event Action<PlayerStoneDto> PlayerStoneChanged;
    public event Action ForceLogOut;
    #endregion

    /// <summary>
    /// The string arguments are the hub's wire names and must match the server exactly, while the
    /// C# event names can differ from them, as with FinishedGameResults raising
    /// OnFinishedGameAchievementsReceived.
    /// </summary>
    private void ConfigureListener()
    {
        //Register for events
        _hubConnection.On<SearchGameHubResponse>("SearchAGame", (sghr) =>
        {
            SearchGameStateUpdate?.Invoke(sghr);
        });
        _hubConnection.On<OnlineStatsHubResponse>("OnlineStats", (oshr) =>
        {
            OnlineStatsUpdate?.Invoke(oshr);
        });
        _hubConnection.On<List<GameInfo>>("ActiveGames", (aghr) =>
        {
            ActiveGamesUpdated?.Invoke(aghr);
        });
        _hubConnection.On<string, MoveInfo>("MoveMade", (gameId, moveInfo) =>
        {
            MoveMade?.Invoke(gameId, moveInfo);
        });
        _hubConnection.On<string, MoveNotMadeReason>("MoveNotMade", (gameId, reason) =>
        {
            MoveNotMade?.Invoke(gameId, reason);
        });
        _hubConnection.On<GameResult>("GameFinished", (gameFinishedResponse) =>
        {
            GameFinished?.Invoke(gameFinishedResponse);
        });
        _hubConnection.On<AccountInfo>("AccountInfo", (accountInfo) =>
        {
            AccountInfoReceived?.Invoke(accountInfo);
        });
        _hubConnection.On<FinishedGameAchievements>("FinishedGameResults", (ach) =>
        {
            OnFinishedGameAchievementsReceived?.Invoke(ach);
        });
        _hubConnection.On<FriendInfo>("FriendUpdate", (friendUpdate) =>
        {
            FriendUpdateReceived?.Invoke(friendUpdate);
        });
        _hubConnection.On<CallFriendStatus>("OutcomingCallToPlayStatusChanged", (status) =>
        {
            OutcomingCallToPlayStatusChanged?.Invoke(status);
        });
        _hubConnection.On<IncomingCallToPlayRequest>("IncomingCallToPlay", (request) =>
        {
            IncomingCallToPlayRequestReceived?.Invoke(request);
        });
        // The server sends a whole ResponseInviteToPlayRequest, but subscribers receive only its
        // RequestId.
        _hubConnection.On<ResponseInviteToPlayRequest>("FriendRequestToPlayExpired", (response) =>
        {
            FriendRequestToPlayExpired?.Invoke(response.RequestId);
        });
        _hubConnection.On<SnackBarInfo>("SendSnackBar", (snackbar) =>
        {
            SnackBarInfoReceived?.Invoke(snackbar);
        });
        _hubConnection.On<ReactionDto>("SendReaction", (reaction) =>
        {
            ReactionReceived?.Invoke(reaction);
        });
        _hubConnection.On<PlayersTopDto>("GetTopPlayers", (top) => { PlayersTopReceived?.Invoke(top); });
        _hubConnection.On<PlayerStoneDto>("PlayerStoneChanged", (dto) =>
        {
            PlayerStoneChanged?.Invoke(dto);
        });
        // LogOut carries no arguments, and this handler only raises ForceLogOut; it touches
        // neither the stored token nor the connection.
        _hubConnection.On("LogOut", () => { ForceLogOut?.Invoke(); });
    }

    #region Requests
    /// <summary>
    /// Every request method below follows this pattern: invoke the named hub method and wait for it
    /// to finish. Any exception, including a call made before the connection exists or while it is
    /// not connected, leads to the reconnecting snackbar and App.CheckMaintenanceState, and the
    /// original exception is not rethrown to the caller.
    /// </summary>
    public async Task SearchGame(GameRules gameRules)
    {
        try
        {
            await _hubConnection.InvokeAsync("SearchAGame", gameRules);
        }
        catch
        {
            await App.ShowSnackbar(XOApp.Resources.Strings.AppResources.Reconnecting, "Ok");
            await App.CheckMaintenanceState();
        }
    }

    /// <summary>
    /// Returns no data; any results come back through the events registered in ConfigureListener.
    /// </summary>
    public async Task GetOnlineStats()
    {
        try
        {
            await _hubConnection.InvokeAsync("OnlineStats");
        }
        catch
        {
            await App.ShowSnackbar(XOApp.Resources.Strings.AppResources.Reconnecting, "Ok");
            await App.CheckMaintenanceState();
        }
    }

    public async Task Test()
    {
        try
        {
            await _hubConnection.InvokeAsync("test", "test");
        }
        catch
        {
            await App.ShowSnackbar(XOApp.Resources.Strings.AppResources.Reconnecting, "Ok");
            await App.CheckMaintenanceState();
        }
    }

    public async Task ActiveGames()
    {
        try
        {
            await _hubConnection.InvokeAsync("ActiveGames");
        }
        catch
        {
            await App.ShowSnackbar(XOApp.Resources.Strings.AppResources.Reconnecting, "Ok");
            await App.CheckMaintenanceState();
        }
    }

    /// <summary>
    /// An error thrown by the hub method also ends up in the catch block, and this call returns no
    /// outcome for the move.
    /// </summary>
    public async Task MakeMove(string gameId, Coordinate coordinate)
    {
        try
        {
            await _hubConnection.InvokeAsync("MakeMove", gameId, coordinate);
        }
        catch
        {
            await App.ShowSnackbar(XOApp.Resources.Strings.AppResources.Reconnecting, "Ok");
            await App.CheckMaintenanceState();
        }
    }

    public async Task UpdateNameAndBio(string name, string bio)
    {
        try
        {
            await _hubConnection.InvokeAsync("UpdateNameAndBio", name, bio);
        }
        catch
        {
            await App.ShowSnackbar(XOApp.Resources.Strings.AppResources.Reconnecting, "Ok");
            await App.CheckMaintenanceState();
        }
    }

    public async Task GetAccountInfo(long id)
    {
        try
        {
            await _hubConnection.InvokeAsync("AccountInfo", id);
        }
        catch
        {
            await App.ShowSnackbar(XOApp.Resources.Strings.AppResources.Reconnecting, "Ok");
            await App.CheckMaintenanceState();
        }
    }

    public async Task AddAsFriend(long addAsFriendUserId)
    {
        try
        {
            await _hubConnection.InvokeAsync("AddAsFriend", addAsFriendUserId);
        }
        catch
        {
            await App.ShowSnackbar(XOApp.Resources.Strings.AppResources.Reconnecting, "Ok");
            await App.CheckMaintenanceState();
        }
    }

    public async Task RemoveFriend(long declineAsFriendUserId)
    {
        try
        {
            await _hubConnection.InvokeAsync("RemoveFriend", declineAsFriendUserId);
        }
        catch
        {
            await App.ShowSnackbar(XOApp.Resources.Strings.AppResources.Reconnecting, "Ok");
            await App.CheckMaintenanceState();
        }
    }

    public async Task InviteFriendToPlay(GameRules rules, long friendId)
    {
        try
        {
            await _hubConnection.InvokeAsync("InviteFriendToPlay", rules, friendId);
        }
        catch
        {
            await App.ShowSnackbar(XOApp.Resources.Strings.AppResources.Reconnecting, "Ok");
            await App.CheckMaintenanceState();
        }
    }

    public async Task ResponseInviteToPlayRequest(ResponseInviteToPlayRequest response)
    {
        try
        {
            await _hubConnection.InvokeAsync("ResponseInviteToPlayRequest", response);
        }
        catch
        {
            await App.ShowSnackbar(XOApp.Resources.Strings.AppResources.Reconnecting, "Ok");
            await App.CheckMaintenanceState();
        }
    }

    public async Task DeclineOutcomingPlayRequests()
    {
        try
        {
            await _hubConnection.InvokeAsync("DeclineOutcomingPlayRequests");
        }
        catch
        {
            await App.ShowSnackbar(XOApp.Resources.Strings.AppResources.Reconnecting, "Ok");
            await App.CheckMaintenanceState();
        }
    }

    public async Task SendReaction(ReactionDto reactionDto)
    {
        try
        {
            await _hubConnection.InvokeAsync("SendReaction", reactionDto);
        }
        catch
        {
            await App.ShowSnackbar(XOApp.Resources.Strings.AppResources.Reconnecting, "Ok");
            await App.CheckMaintenanceState();
        }
    }

    public async Task GetPlayersTop()
    {
        try
        {
            await _hubConnection.InvokeAsync("GetTopPlayers");
        }
        catch
        {
            await App.ShowSnackbar(XOApp.Resources.Strings.AppResources.Reconnecting, "Ok");
            await App.CheckMaintenanceState();
        }
    }

    public async Task RequestStoneChange(PlayerStoneDto dto)
    {
        try
        {
            // Uses the hub method name PlayerStoneChanged, the same name as the server message
            // that raises the PlayerStoneChanged event.
            await _hubConnection.InvokeAsync("PlayerStoneChanged", dto);
        }
        catch
        {
            await App.ShowSnackbar(XOApp.Resources.Strings.AppResources.Reconnecting, "Ok");
            await App.CheckMaintenanceState();
        }
    }

    public async Task RequestPlayerStones()
    {
        try
        {
            await _hubConnection.InvokeAsync("RequestPlayerStones");
        }
        catch
        {
            await App.ShowSnackbar(XOApp.Resources.Strings.AppResources.Reconnecting, "Ok");
            await App.CheckMaintenanceState();
        }
    }

    public async Task ReportAProblem(ReportProblemDto dto)
    {
        try
        {
            await _hubConnection.InvokeAsync("ReportAProblem", dto);
        }
        catch
        {
            await App.ShowSnackbar(XOApp.Resources.Strings.AppResources.Reconnecting, "Ok");
            await App.CheckMaintenanceState();
        }
    }

    public async Task RequestAccountDeletion()
    {
        try
        {
            // As in the other request methods, a failure only shows the snackbar, so the completed
            // Task does not tell the caller whether the request reached the server.
            await _hubConnection.InvokeAsync("RequestAccountDeletion");
        }
        catch
        {
            await App.ShowSnackbar(XOApp.Resources.Strings.AppResources.Reconnecting, "Ok");
            await App.CheckMaintenanceState();
        }
    }
    #endregion
}

/*
 * Keeps a local map of the player's active games in step with events from the hub server and
 * raises change notifications for the UI. The constructor subscribes handlers to server events,
 * and Release detaches the same set. Single moves and full game-list updates both pass through one
 * semaphore, so they never change Moves at the same time. Moves are appended only in sequence;
 * when local history is missing, the router asks the server for the active game list instead of
 * guessing.
 */
using Contracts;
using Contracts.Enums;
using DataTransferObjects.HubResponses;
using System.Collections.Concurrent;
using XOApp.Connections;
using XOApp.PlayWithFriendViews;
using XOApp.Utilities;

namespace XOApp
{
    public class GameRouter
    {
        /// <summary>
        /// Keyed by GameId; an entry leaves when its game finishes or is absent from a server list
        /// update.
        /// </summary>
        public ConcurrentDictionary<string, GameInfo> Games;
        public GameServer HubServer => App.GameServer;
        /// <summary>
        /// Raised once per single add or removal, so one list update can raise it several times.
        /// </summary>
        public event Action GameListChanged;

        /// <summary>
        /// Initial and maximum count of one makes this a mutual-exclusion lock usable with await.
        /// </summary>
        private SemaphoreSlim _syncSemaphore = new(1, 1);
        /// <summary>
        /// The server's events keep a reference to this instance until Release removes the
        /// handlers.
        /// </summary>
        public GameRouter()
        {
            Games = new ConcurrentDictionary<string, GameInfo>();

            HubServer.ActiveGamesUpdated += HubServer_ActiveGamesUpdated;
            HubServer.MoveMade += HubServer_MoveMade;
            HubServer.MoveNotMade += HubServer_MoveNotMade;
            HubServer.OnHubConnected += HubServer_OnHubConnected;
            HubServer.OnHubReconnected += HubServer_OnHubConnected;
            HubServer.GameFinished += HubServer_GameFinished;
            HubServer.IncomingCallToPlayRequestReceived += HubServer_IncomingCallToPlayRequestReceived;
        }

        /// <summary>
        /// While a Table page is anywhere on the navigation stack, the invite is answered as
        /// Ignored without asking the player; otherwise a popup lets them respond.
        /// </summary>
        private async void HubServer_IncomingCallToPlayRequestReceived(IncomingCallToPlayRequest request)
        {
            if (Application.Current.MainPage.Navigation.NavigationStack.Any(p => p is Table))
            {
                await HubServer.ResponseInviteToPlayRequest(new ResponseInviteToPlayRequest
                {
                    RequestId = request.RequestId,
                    InviteResponse = CallFriendStatus.Ignored
                });
                return;
            }
            await App.TryToPushModalPage(new ReceivedRequestToPlayPopupPage(request));
        }

        /// <summary>
        /// A finish for a game no longer in Games returns early, so callbacks run once per game
        /// even if the event repeats.
        /// </summary>
        private async void HubServer_GameFinished(GameResult result)
        {
            if (!Games.TryRemove(result.GameId, out var game))
                return;

            GameListChanged?.Invoke();
            game.GameFinished?.Invoke(result);
            await HubServer.ActiveGames();
        }

        private async void HubServer_MoveNotMade(string gameId, MoveNotMadeReason reason)
        {
            await App.ShowSnackbar(reason.MoveNotMadeReasonToStringAndTranslate(), "Ok");
        }

        /// <summary>
        /// Handles both first connection and reconnection, reloading games and stones after each.
        /// </summary>
        private async void HubServer_OnHubConnected()
        {
            await HubServer.ActiveGames();
            await HubServer.RequestPlayerStones();
        }

        /// <summary>
        /// Example: with local moves 1 to 4, move 5 is appended, while a repeated 4 or a jump to 7
        /// is dropped without a refresh.
        /// </summary>
        private async void HubServer_MoveMade(string gameId, MoveInfo move)
        {
            await _syncSemaphore.WaitAsync();
            try
            {
                if (!Games.TryGetValue(gameId, out var game))
                {
                    await HubServer.ActiveGames();
                    return;
                }

                // Local history is empty but the server is past move one, so the full list is
                // requested instead.
                if (!game.Moves.Any() && move.MoveNumber > 1)
                {
                    await HubServer.ActiveGames();
                    return;
                }

                // Appends only move 1 to an empty list or the number directly after the last
                // stored move.
                if ((!game.Moves.Any() && move.MoveNumber == 1) || game.Moves.Last().MoveNumber == move.MoveNumber - 1)
                {
                    game.Moves.Add(move);
                    game.MovesChanged?.Invoke();
                }
            }
            catch { }
            finally
            {
                _syncSemaphore.Release();
            }


        }
        /// <summary>
        /// Stale games are removed before new ones are merged, all while holding the lock.
        /// </summary>
        private async void HubServer_ActiveGamesUpdated(List<GameInfo> activeGames)
        {
            await _syncSemaphore.WaitAsync();

            try
            {
                ExcludeNoLongerExistingGames(activeGames);
                AddOrUpdateGames(activeGames);
            }
            catch
            {
            }
            finally
            {
                _syncSemaphore.Release();
            }
        }

        /// <summary>
        /// A failed TryAdd means the id is known, so the existing GameInfo is merged rather than
        /// replaced; the instance passed to Table in OpenTable stays current.
        /// </summary>
        private void AddOrUpdateGames(List<GameInfo> activeGames)
        {
            foreach (var game in activeGames)
            {
                if (!Games.TryAdd(game.GameId, game))
                {
                    UpdateGame(game.GameId, game);
                }
                else
                {
                    Games.TryAdd(game.GameId, game);
                    GameListChanged?.Invoke();
                }
            }

            if (Games.Any() && Application.Current.MainPage.Navigation.NavigationStack.Count() == 1)
                Application.Current.MainPage.Navigation.ModalStack.Any();
        }

        /// <summary>
        /// Equal move counts are treated as no change; otherwise each move number missing locally
        /// is appended in server order, raising MovesChanged once per added move.
        /// </summary>
        private void UpdateGame(string gameId, GameInfo game)
        {
            if (Games.TryGetValue(gameId, out var existingGame))
            {
                if (existingGame.Moves.Count == game.Moves.Count)
                    return;

                foreach (var move in game.Moves)
                {
                    if (!existingGame.Moves.Any(m => m.MoveNumber == move.MoveNumber))
                    {
                        existingGame.Moves.Add(move);
                        existingGame.MovesChanged?.Invoke();
                    }
                }
            }
        }

        /// <summary>
        /// Iterates over a copied list of values because entries are removed during the loop.
        /// </summary>
        private void ExcludeNoLongerExistingGames(List<GameInfo> activeGames)
        {
            foreach (var game in Games.Values.ToList())
            {
                if (!activeGames.Any(g => g.GameId == game.GameId))
                {
                    Games.TryRemove(game.GameId, out _);
                    GameListChanged?.Invoke();
                }
            }
        }

        /// <summary>
        /// Closes any open modal, shows a waiting page, then pushes the table for the game.
        /// </summary>
        public async Task OpenTable(string gameId)
        {
            if (Games.TryGetValue(gameId, out var gameInfo))
            {
                await App.TryToPopModalPage();
                await App.TryToPushModalPage(new WaitingPage());
                await App.TryToPushPage(new Table(gameInfo));
            }
            else
            {
                await App.ShowSnackbar("Game not found", "Error");
            }
        }

        /// <summary>
        /// Removes every handler the constructor attached, including the shared connect handler on
        /// reconnect.
        /// </summary>
        public void Release()
        {
            HubServer.ActiveGamesUpdated -= HubServer_ActiveGamesUpdated;
            HubServer.MoveMade -= HubServer_MoveMade;
            HubServer.MoveNotMade -= HubServer_MoveNotMade;
            HubServer.OnHubConnected -= HubServer_OnHubConnected;
            HubServer.OnHubReconnected -= HubServer_OnHubConnected;
            HubServer.GameFinished -= HubServer_GameFinished;
            HubServer.IncomingCallToPlayRequestReceived -= HubServer_IncomingCallToPlayRequestReceived;
        }
    }
}

/*
 * Shows one game as a grid of buttons sized from the game's row and column counts. Taps are sent
 * to the hub as moves, and the board is redrawn from the game's move list whenever it changes. Hub
 * events add reaction flyouts and a finished-game popup. Subscriptions are added in OnAppearing
 * and removed in OnDisappearing, unless the page only hid to show the opponent's account. Two
 * semaphores keep the move-drawing and game-finish work from overlapping with itself.
 */
using Contracts;
using Contracts.Enums;
using DataTransferObjects.HubResponses;
using System.Collections.Concurrent;
using XOApp.Containers;
using XOApp.Resources.Strings;
using XOApp.Utilities;
using XOApp.ViewModels;

namespace XOApp;

public partial class Table : ContentPage
{
    /// <summary>
    /// Stays null until GameInfo_GameFinished runs; OnAppearing reads it to skip restoring moves
    /// and restarting the stopwatch for a finished game.
    /// </summary>
    private GameResult GameResult { get; set; }

    private readonly TableViewModel _vm;

    private Grid _gameGrid;
    private readonly Button[,] _board;
    /// <summary>
    /// Keyed by MoveNumber, so TryAdd in RestoreMoves draws each move once, even though
    /// MovesChanged hands over the whole list every time.
    /// </summary>
    private readonly ConcurrentDictionary<int, MoveInfo> _moves;
    /// <summary>
    /// _accountOpened is set when the opponent's account view opens, so OnDisappearing keeps every
    /// subscription; OnAppearing clears it again.
    /// </summary>
    private bool _eventSubscribed, _accountOpened;

    /// <summary>
    /// Shared by GameInfo_GameFinished and the achievements handler, so those two finish handlers
    /// run one at a time.
    /// </summary>
    private SemaphoreSlim _gameFinishedSemaphoreSlim = new(1, 1);
    /// <summary>
    /// Shared by RestoreMoves and ShowLastMoveBtn_Clicked, so the last-move flip never overlaps a
    /// redraw of the moves.
    /// </summary>
    private SemaphoreSlim _ss = new(1, 1);

    public Table(GameInfo gameInfo)
    {
        InitializeComponent();
        BindingContext = _vm = new(gameInfo);
        _board = new Button[gameInfo.Rows, gameInfo.Cols];
        _moves = new();
        // Turns panning on as soon as the page exists, so the board starts unlocked and shows the
        // unlocked icon before the first tap on the lock button.
        SwitchLockState();
        Init();
    }

    private long ResolveOpponentId()
    {
        // Picks whichever player id is not the client's; with FirstPlayerId 5 and client id 5 it
        // returns SecondPlayerId, and if the client matches neither it returns FirstPlayerId.
        return _vm.GameInfo.FirstPlayerId == _vm.Client.Id ? _vm.GameInfo.SecondPlayerId : _vm.GameInfo.FirstPlayerId;
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();

        // Guards against adding the handlers twice when the page reappears after the opponent's
        // account view closes.
        if (!_eventSubscribed)
        {
            _vm.GameInfo.GameOpened = true;
            OpponentView.SetUserId(ResolveOpponentId());
            ActionsView._vm.Initialize(_vm.GameInfo.GameId, ResolveOpponentId());

            _vm.GameInfo.MovesChanged += RefreshMoves;
            _vm.GameInfo.GameFinished += GameInfo_GameFinished;
            _vm.HubServer.ReactionReceived += HubServer_ReactionReceived;
            _vm.HubServer.OnFinishedGameAchievementsReceived += HubServer_OnFinishedGameAchievementsReceived;

            if (GameResult == null)
                RefreshMovesSilently();

            // Button handlers are attached here rather than in Init, so OnDisappearing can detach
            // them and a later appearance can attach them again.
            foreach (var button in _board)
            {
                button.Clicked += Button_Clicked;
                button.Pressed += Button_Pressed;
            }

            if (GameResult == null)
                _vm.RunStopwatch();

            _eventSubscribed = true;
        }

        _accountOpened = false;
    }

    private async void HubServer_ReactionReceived(ReactionDto reaction)
    {
        // The hub raises reactions for every game, so those for other games are ignored.
        if (reaction.GameId != _vm.GameInfo.GameId)
            return;

        string reactionText = string.Empty;
        switch (reaction.Reaction)
        {
            case ReactionType.Hello:
                reactionText = AppResources.HelloAction;
                break;

            case ReactionType.Hmm:
                reactionText = AppResources.HmmAction;
                break;

            case ReactionType.Mistake:
                reactionText = AppResources.MistakeAction;
                break;

            case ReactionType.Thanks:
                reactionText = AppResources.ThanksAction;
                break;

            case ReactionType.Custom:
                reactionText = reaction.CustomReaction;
                break;
        }

        // An unmatched reaction type or a blank custom text shows no flyout.
        if (string.IsNullOrWhiteSpace(reactionText))
            return;

        _vm.IncomingReactionText = reactionText;
        _vm.OpponentPhotoUri = OpponentView.vm.PhotoUri;

        // The flyout grows, slides and fades in over 300 ms and stays for at least 5 s, or until
        // speech ends if TTS is on. It then fades out over 2 s and is reset to scale 0 and offset
        // -30, so the next reaction starts from the same pose.
        await MainThread.InvokeOnMainThreadAsync(async () =>
        {
            FlyoutFrame.IsVisible = true;

            List<Task> animationAndSound = new();
            var scaleAnimation = FlyoutFrame.ScaleTo(1.0, 300);
            var moveUp = FlyoutFrame.TranslateTo(0, 10, 300);
            var opacityShow = FlyoutFrame.FadeTo(1, 300);
            var delay = Task.Delay(5000);

            animationAndSound.AddRange(new[] { scaleAnimation, moveUp, opacityShow, delay });
            if (_vm.IsTtsOn)
            {
                animationAndSound.Add(_vm.IncomingReactionText.TrySpeakText());
            }

            await Task.WhenAll(animationAndSound);

            await FlyoutFrame.FadeTo(0, 2000);
            FlyoutFrame.IsVisible = false;

            FlyoutFrame.Scale = 0;
            FlyoutFrame.TranslationY = -30;
        });
    }

    private async void HubServer_OnFinishedGameAchievementsReceived(FinishedGameAchievements ach)
    {
        await _gameFinishedSemaphoreSlim.WaitAsync();
        try
        {
            // Achievements for a different game only raise a snackbar, and no popup is pushed.
            if (ach.TemporaryGameId != _vm.GameInfo.GameId)
            {
                await App.ShowSnackbar("One of your games has been finished", "Ok");
                return;
            }

            var vm = new FinishedGameAchievmentViewModel(winnerOrFirstPlayerName: ach.WinnerOrFirstPlayerLabel,
                    loserOrSecondPlayerName: ach.LoserOrSecondPlayerLabel, winnerOrFirstPlayerId: ach.WinnerOrFirstPlayerId,
                    loserOrSecondPlayerId: ach.LoserOrSecondPlayerId, outcome: ach.MatchOutcome, ach.RatingDifference,
                    stringResult: ach.GameResultString, permatentId: ach.PermanentId, ach.DateCreated, ach.GameType, 
                    opponentPhotoFileName: ach.OpponentPhotoFileName, isAbandoned: ach.IsAbandoned);

            var page = new FinishedGameAchievementsPopup(vm, false);

            if (DeviceInfo.Platform == DevicePlatform.WinUI) // sometimes the page doesn't push on Windows without a short delay
                await Task.Delay(350);
            await App.TryToPushModalPage(page);
        }
        catch { }
        finally
        {
            _gameFinishedSemaphoreSlim.Release();
        }

    }

    private async void Init()
    {
        await MainThread.InvokeOnMainThreadAsync(async () =>
        {
            // Cell size and font size both come from the row count alone.
            _vm.InitCellSize = TableSettings.GetCellSize(_vm.GameInfo.Rows);
            var fontSize = TableSettings.GetFontSize(_vm.GameInfo.Rows);
            var fontFamily = DeviceInfo.Platform == DevicePlatform.iOS ? "OpenSansRegular" : "AppleEmoji";

            var grid = new Grid
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                ColumnSpacing = 1,
                RowSpacing = 1,
                Padding = 0
            };

            for (int i = 0; i < _vm.GameInfo.Rows; i++)
            {
                grid.RowDefinitions.Add(new RowDefinition(GridLength.Star));
            }

            for (int i = 0; i < _vm.GameInfo.Cols; i++)
            {
                grid.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Star));
            }

            // First throws if no merged dictionary has a source containing "Styles.xaml".
            var buttonStyle = Application.Current.Resources.MergedDictionaries.First(d => d.Source.OriginalString.Contains("Styles.xaml"))["TableFieldButton"] as Style;

            for (int row = 0; row < _vm.GameInfo.Rows; row++)
            {
                for (int col = 0; col < _vm.GameInfo.Cols; col++)
                {
                    // Each button carries its own row and column as a Coordinate in
                    // CommandParameter, which is how Button_Clicked knows which cell was tapped.
                    var button = new Button
                    {
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        Style = buttonStyle,

                        Text = "⬜\uFE0F",
                        FontSize = fontSize,
                        FontFamily = fontFamily,
                        FontAutoScalingEnabled = false,

                        CommandParameter = new Coordinate((byte)row, (byte)col)
                    };

                    _board[row, col] = button;
                    grid.Add(button, col, row);
                }
            }

            _gameGrid = grid;

            RootLayout.Add(_gameGrid);

            // Setting Scale here gives the first ScaleSlider_ValueChanged its starting value.
            _vm.Scale = 0.9;

            await App.TryToPopModalPage();
        });
    }

    private void Button_Pressed(object sender, EventArgs e)
    {
        HapticFeedback.Perform(HapticFeedbackType.LongPress);
    }

    private async void GameInfo_GameFinished(GameResult result)
    {
        await _gameFinishedSemaphoreSlim.WaitAsync();
        try
        {
            GameResult = result;

            // The board is repainted only when there is a win line to highlight; otherwise the
            // stones stay as drawn.
            if (GameResult.WinLine != null && GameResult.WinLine.Any())
                RedrawBoard();

            _vm.UpdatePrefix(result.WinnerId, result.LoserId);
            _vm.StopStopwatch(); 

            await MainThread.InvokeOnMainThreadAsync(async () =>
            {
                // Both prefix labels grow to 2.5 over 550 ms, then shrink back to 1. Each WhenAny
                // step finishes when the first of the two animations does.
                await Task.WhenAny(
                    FirstPlPref.ScaleTo(2.5, 550),
                    SecondPlPref.ScaleTo(2.5, 550)
                );
                await Task.WhenAny(
                    FirstPlPref.ScaleTo(1, 550),
                    SecondPlPref.ScaleTo(1, 550)
                );
            });
        }
        catch { }
        finally
        {
            _gameFinishedSemaphoreSlim.Release();
        }

    }

    private void RedrawBoard()
    {
        var stone = "";
        // Win-line cells get ❎ when the first player won and 🟢 otherwise.
        if (GameResult.WinnerId == _vm.GameInfo.FirstPlayerId)
        {
            stone = "❎";
        }
        else
        {
            stone = "🟢";
        }
        foreach (var move in _vm.GameInfo.Moves)
        {
            // Every other move is redrawn by parity rather than with the game's XStone or OStone:
            // move 4 becomes ⭕ and move 3 becomes ❌.
            var s = move.MoveNumber % 2 == 0 ? "⭕\uFE0F" : "❌";
            if (GameResult.WinLine.Any(c => c.Row == move.Coordinate.Row && c.Col == move.Coordinate.Col))
                DrawMove(move, stone);
            else
                DrawMove(move, s);
        }
    }

    /// <summary>
    /// RefreshMoves and RefreshMovesSilently are async void wrappers that differ only in whether
    /// newly drawn moves play a click.
    /// </summary>
    private async void RefreshMoves()
    {
        await RestoreMoves(true);
    }

    private async void RefreshMovesSilently()
    {
        await RestoreMoves(false);
    }

    private async Task RestoreMoves(bool withSound = false)
    {
        await _ss.WaitAsync();
        try
        {
            // A copy is enumerated, so moves added while the loop awaits the click sound cannot
            // break the iteration.
            List<MoveInfo> movesCopy = _vm.GameInfo.Moves.ToList();
            foreach (var move in movesCopy)
            {
                // Only moves not yet in _moves are drawn. If the list holds moves 1–4 and _moves
                // already has 1–3, only move 4 is drawn and clicked.
                if (_moves.TryAdd(move.MoveNumber, move))
                {
                    DrawMove(move);
                    if (withSound)
                        await HelperMethods.PlayClick();
                }
            }

            _vm.UpdateLabels();
        }
        catch (Exception e)
        {
            HelperMethods.SendLog(e.Message, e.StackTrace);
        }
        finally
        {
            _ss.Release();
        }
    }

    private async void Button_Clicked(object sender, EventArgs e)
    {
        HapticFeedback.Perform(HapticFeedbackType.Click);

        if (sender is Button btn && btn.CommandParameter is Coordinate coordinate)
        {
            // The cell is not changed here; the stone appears once the hub's update raises
            // MovesChanged and RestoreMoves draws it.
            await _vm.HubServer.MakeMove(_vm.GameInfo.GameId, coordinate);
        }
    }

    private void ScaleSlider_ValueChanged(object sender, ValueChangedEventArgs e)
    {
        // Size follows the stored base size times Scale. With a base of 400 and Scale 0.9, Width
        // is 360 and Height is 430, since 70 is added for the area above the board.
        var curVal = _vm.InitHeightAndWidth * _vm.Scale;

        _vm.Width = curVal;
        _vm.Height = curVal + 70;

        _vm.CellSize = _vm.InitCellSize * _vm.Scale;
    }

    private async void DrawMove(MoveInfo move, string forcedStone = null)
    {
        await MainThread.InvokeOnMainThreadAsync(() =>
        {
            // A forcedStone from RedrawBoard wins; otherwise TableSettings picks the stone from
            // the move and the game's configured X and O stones.
            var stone = forcedStone ?? TableSettings.GetStone(move, _vm.GameInfo.XStone, _vm.GameInfo.OStone);
            _board[move.Coordinate.Row, move.Coordinate.Col].Text = stone;
        });
    }

    protected override void OnDisappearing()
    {
        base.OnDisappearing();

        // When the page hid only to show the opponent's account, the stopwatch and every
        // subscription are kept so the game resumes unchanged.
        if (!_accountOpened)
        {
            _vm.StopStopwatch();
            _vm.GameInfo.MovesChanged -= RefreshMoves;
            _vm.GameInfo.GameFinished -= GameInfo_GameFinished;
            foreach (var button in _board)
            {
                button.Clicked -= Button_Clicked;
                button.Pressed -= Button_Pressed;
            }

            _vm.HubServer.OnFinishedGameAchievementsReceived -= HubServer_OnFinishedGameAchievementsReceived;
            _vm.HubServer.ReactionReceived -= HubServer_ReactionReceived;

            _vm.GameInfo.GameOpened = false;
            // Clearing _eventSubscribed lets the next OnAppearing attach all handlers again.
            _eventSubscribed = false;
            OpponentView.vm.Release();
        }
    }

    private void OpponentView_Tapped(object sender, TappedEventArgs e)
    {
        // Set before the account view opens, so the OnDisappearing that follows keeps the page's
        // subscriptions.
        _accountOpened = true;
        OpponentView.OpenOpponentAccountView();
    }

    private void LockButton_Clicked(object sender, EventArgs e)
    {
        SwitchLockState();
    }

    private void SwitchLockState()
    {
        // Passes the negation of PanContainer.OnOf's result to the view model, which sets the lock
        // icon to match.
        _vm.SwitchLockIcon(!PanContainer.OnOf());
    }

    private void SoundSwitchButton_Clicked(object sender, EventArgs e)
    {
        _vm.IsTtsOn = !_vm.IsTtsOn;
    }

    private async void ShowLastMoveBtn_Clicked(object sender, EventArgs e)
    {
        await _ss.WaitAsync();
        try
        {
            // With no moves yet, nothing animates.
            var lastMove = _vm.GameInfo.Moves.LastOrDefault();
            if (lastMove != null)
            {
                await MainThread.InvokeOnMainThreadAsync(async () =>
                {
                    var child = _board[lastMove.Coordinate.Row, lastMove.Coordinate.Col];
                    // The last move's button spins a full turn about its Y axis in 350 ms, then
                    // turns back to 0 in another 350 ms.
                    await child.RotateYTo(360, 350);
                    await child.RotateYTo(0, 350);
                });
            }
        }
        catch { }
        finally
        {
            _ss.Release();
        }
    }
}

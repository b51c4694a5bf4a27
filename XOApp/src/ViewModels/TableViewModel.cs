/*
 * Holds the bindable state of one game board screen: player labels with their turn or result
 * prefixes, board and cell sizing, a lock icon, a text-to-speech switch and a countdown. Settable
 * properties other than GameInfo raise change notification through SetProperty from BaseViewModel.
 * GameInfo is the shared source: UpdateLabels, RunStopwatch and UpdatePrefix read its moves, dates
 * and player ids, so callers update GameInfo first and then call these to refresh the view.
 * RunStopwatch and StopStopwatch coordinate through one private flag.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.Maui.Graphics;
using Contracts;
using Contracts.Enums;
using DataTransferObjects;
using DataTransferObjects.HubResponses;
using Microsoft.Maui.Storage;
using XOApp.Resources.Strings;

namespace XOApp.ViewModels;

public sealed class TableViewModel : BaseViewModel
{
    private double _scale = 1;
    private string _firstPlayerLabel;
    private string _secondPlayerLabel;
    /// <summary>
    /// Both players start with the same prefix until UpdateLabels or UpdatePrefix runs.
    /// </summary>
    private string _firstPlayerPrefix = "⏳ ";
    private string _secondPlayerPrefix = "⏳ ";
    public bool _isTtsOn;
    private string _opponentPhotoUri;
    private string _lockButtonIcon = "\U0000f023";
    private string _incomingReactionText;
    private string _stopwatch;
    public GameInfo GameInfo {get;set;}

    public double Scale
    {
        get => _scale;
        set => SetProperty(ref _scale, value);
    }

    public string FirstPlayerLabel
    {
        get => _firstPlayerLabel;
        set => SetProperty(ref _firstPlayerLabel, value);
    }

    public bool IsTtsOn
    {
        get => _isTtsOn;
        set
        {
            // Every assignment also persists the value, including the one in the constructor, so
            // the stored setting matches the last value set.
            SetProperty(ref _isTtsOn, value);
            Preferences.Set("ttson", value);
        }
    }
    public string SecondPlayerLabel
    {
        get => _secondPlayerLabel;
        set => SetProperty(ref _secondPlayerLabel, value);
    }
    public string FirstPlayerPrefix
    {
        get => _firstPlayerPrefix;
        set => SetProperty(ref _firstPlayerPrefix, value);
    }
    public string SecondPlayerPrefix
    {
        get => _secondPlayerPrefix;
        set => SetProperty(ref _secondPlayerPrefix, value);
    }
    public string OpponentPhotoUri
    {
        get => _opponentPhotoUri;
        set => SetProperty(ref _opponentPhotoUri, value);
    }
    public string LockButtonIcon
    {
        get => _lockButtonIcon;
        set => SetProperty(ref _lockButtonIcon, value);
    }
    public string IncomingReactionText
    {
        get => _incomingReactionText;
        set => SetProperty(ref _incomingReactionText, value);
    }

    public string Stopwatch
    {
        get => _stopwatch;
        set => SetProperty(ref _stopwatch, value);
    }


    public void SwitchLockIcon(bool isLocked)
    {
        if (isLocked)
        {
            // This string equals the field's initial value, so a new model starts out showing the
            // locked icon.
            LockButtonIcon = "\U0000f023";
            return;
        }

        LockButtonIcon = "\U0000f3c1";
    }

    public double InitHeightAndWidth
    {
        get
        {
            // Boards of 3 and 5 rows get 250, 10 rows get 350, and 15 or any other count gets 400.
            switch (GameInfo.Rows)
            {
                case 3:
                    return 250;
                case 5:
                    return 250;
                case 10:
                    return 350;
                case 15:
                    return 400;
                default:
                    return 400;
            }
        }
    }

    public double Height
    {
        get => _height;
        set => SetProperty(ref _height, value);
    }

    public double Width
    {
        get => _width;
        set => SetProperty(ref _width, value);
    }

    public double InitCellSize;

    public double CellSize
    {
        get
        {
            // Zero means no size has been set, so InitCellSize is used; setting CellSize back to 0
            // restores that fallback.
            if (_cellSize != 0)
            {
                return _cellSize;
            }

            return InitCellSize;
        }
        set => SetProperty(ref _cellSize, value);
    }

    public TableViewModel(GameInfo gameInfo)
    {
        // gameInfo must not be null: the labels are read here, and InitHeightAndWidth and the
        // other methods read it later.
        GameInfo = gameInfo;
        FirstPlayerLabel = GameInfo.FirstPlayerLabel;
        SecondPlayerLabel = GameInfo.SecondPlayerLabel;
        IsTtsOn = Preferences.Get("ttson", true);
    }

    public void UpdateLabels()
    {
        // An even move count, including zero, means the first player is to move; after 3 moves the
        // marker goes to the second player.
        if (GameInfo.Moves.Count == 0 || GameInfo.Moves.Count % 2 == 0)
        {
            FirstPlayerPrefix = "👉 ";
            SecondPlayerPrefix = "  ";
        }
        else
        {
            FirstPlayerPrefix = "  ";
            SecondPlayerPrefix = "👉 ";
        }
    }

    public async void RunStopwatch()
    {
        // This guards against a second loop while one is running; only StopStopwatch clears the
        // flag.
        if (_stopWatchRunning)
        {
            return;
        }

        _stopWatchRunning = true;
        while (_stopWatchRunning)
        {
            await Task.Delay(TimeSpan.FromSeconds(1));
            var lastMove = GameInfo.Moves.LastOrDefault();
            int left;
            if (lastMove != null)
            {
                // Seconds left in a 60-second turn, counted from the last move, or from game
                // creation before any move. Truncation counts down in whole seconds: 45.7 seconds
                // elapsed gives 15.
                left = 60 - (int)(DateTimeOffset.UtcNow - lastMove.DateCreated).TotalSeconds;
            }
            else
            {
                left = 60 - (int)(DateTimeOffset.UtcNow - GameInfo.DateCreated).TotalSeconds;
            }

            if (left <= 0)
            {
                Stopwatch = "0";
            }
            else
            {
                Stopwatch = left.ToString();
            }
        }

        // Reached only after StopStopwatch, on the next one-second tick, so up to a second can
        // pass before the display changes.
        Stopwatch = "-";
    }
    public void StopStopwatch()
    {
        _stopWatchRunning = false;
    }

    public void UpdatePrefix(long winnerId, long looserId)
    {
        // A winner id of 0 marks a draw, giving both players the same prefix.
        if (winnerId == 0)
        {
            FirstPlayerPrefix = "⚖️ ";
            SecondPlayerPrefix = "⚖️ ";
            return;
        }

        // Any non-zero winner that is not the first player counts as a win for the second player.
        if (GameInfo.FirstPlayerId == winnerId)
        {
            FirstPlayerPrefix = "🏆 ";
            SecondPlayerPrefix = "🤕 ";
        }
        else
        {
            FirstPlayerPrefix = "🤕 ";
            SecondPlayerPrefix = "🏆 ";
        }
    }

    private double _width;
    private bool _stopWatchRunning;
    private double _height;
    private double _cellSize;
}

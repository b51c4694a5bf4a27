/*
 * Prepares one finished game for display and sharing. The constructor turns raw values into ready
 * text: player labels with a marker chosen by outcome, the creation time in local time, the game
 * type string, the opponent photo URI, and a result string that gains a timeout notice for
 * abandoned games. Outcome text and the signed rating change are computed on each read from the
 * stored outcome and rating number. ShareGame builds a multi-line message with both labels, the
 * rating change and a game link built from Id, and hands it to the platform share sheet.
 */
using Contracts.Enums;
using DataTransferObjects.HubResponses;
using System.Text;
using StringResources = XOApp.Resources.Strings;
using Contracts.Extensions;
using Microsoft.Maui.ApplicationModel.DataTransfer;

namespace XOApp.ViewModels
{
    public class FinishedGameAchievmentViewModel : BaseViewModel
    {
        public long Id { get; set; }
        public string WinnerOrFirstPlayerLabel { get; set; }
        public string LoserOrSecondPlayerLabel { get; set; }
        public long WinnerOrFirstPlayerId { get; set; }
        public long LoserOrSecondPlayerId { get; set; }
        public string DateCreated { get; set; }
        public string GameTypeString { get; set; }

        public string OpponentPhotoUri { get; set; }

        public bool IsAbandoned { get; set; }

        private bool _isNotQuick;
        public bool IsNotQuick
        {
            get => _isNotQuick;
            set => SetProperty(ref _isNotQuick, value);
        }

        public MatchOutcome MatchOutcome;
        public int RatingDifferenceInt { get; set; }
        /// <summary>
        /// Backs RatingDifference, which is separate from RatingDifferenceInt; the constructor does
        /// not set it, so it reads 0 until something assigns it.
        /// </summary>
        private string _ratingDifferenceString = "0";

        public FinishedGameAchievmentViewModel(string winnerOrFirstPlayerName, string loserOrSecondPlayerName, long winnerOrFirstPlayerId, long loserOrSecondPlayerId, MatchOutcome outcome, int ratingDifference, string stringResult, long permatentId, DateTimeOffset dateCreated, GameType gameType, string opponentPhotoFileName, bool isAbandoned)
        {
            if (outcome == MatchOutcome.Draw)
            {
                WinnerOrFirstPlayerLabel = "⚖️ " + winnerOrFirstPlayerName;
                LoserOrSecondPlayerLabel = "⚖️ " + loserOrSecondPlayerName;
            }
            else
            {
                WinnerOrFirstPlayerLabel = "🏆 " + winnerOrFirstPlayerName;
                LoserOrSecondPlayerLabel = "🤕 " + loserOrSecondPlayerName;
            }
            WinnerOrFirstPlayerId = winnerOrFirstPlayerId;
            LoserOrSecondPlayerId = loserOrSecondPlayerId;
            MatchOutcome = outcome;
            RatingDifferenceInt = ratingDifference;
            // Must be set before the abandoned check below, which appends to it; for an abandoned
            // game the result text is followed by the loser's name and the didn't-move notice
            // between timer marks.
            StringResult = stringResult;
            Id = permatentId;
            // Converts to the device's local time, then formats it as two-digit day, abbreviated
            // month name, four-digit year, and 24-hour hours and minutes.
            DateCreated = dateCreated.ToLocalTime().ToString("dd MMM yyyy, HH:mm");
            GameTypeString = gameType.ConvertToString();
            OpponentPhotoUri = App.GetPhotoUriFromFileName(opponentPhotoFileName);
            IsAbandoned = isAbandoned;
            if (isAbandoned) 
            {
                StringResult += $"⏱ {loserOrSecondPlayerName} {StringResources.AppResources.DidntMoveAtTime} ⏱";
            }
        }

        public string MatchOutcomeString
        {
            get => ResolveMatchOutcome(MatchOutcome);
        }

        public string RatingDifference
        {
            get => _ratingDifferenceString;
            set => SetProperty(ref _ratingDifferenceString, value);
        }

        public string RatingDifferenceTotalString
        {
            get
            {
                // The stored number is treated as a magnitude and the sign comes from the outcome:
                // 12 with Win gives +12, 12 with Defeat or Draw gives -12, and 0 gives 0 for any
                // outcome.
                if (RatingDifferenceInt == 0)
                {
                    return "0";
                }
                else if (MatchOutcome == MatchOutcome.Win)
                {
                    return $"+{RatingDifferenceInt}";
                }
                else
                {
                    return $"-{RatingDifferenceInt}";
                }
            }
        }

        private string _stringResult;
        public string StringResult
        {
            get => _stringResult;
            set => SetProperty(ref _stringResult, value);
        }

        string ResolveMatchOutcome(MatchOutcome matchOutcome)
        {
            switch (matchOutcome)
            {
                case MatchOutcome.Win:
                    return StringResources.AppResources.Win;
                case MatchOutcome.Defeat:
                    return StringResources.AppResources.Defeated;
                case MatchOutcome.Draw:
                    return StringResources.AppResources.Tie;
                default:
                    return "🤷‍♂️";
            }
        }

        public async Task ShareGame()
        {
            // Any failure while building or showing the share sheet is swallowed, so the caller
            // gets no error.
            try
            {
                StringBuilder sb = new();
                string shareUri = $"https://app.gameshare.example/game/{Id}";
                sb.AppendLine(StringResources.AppResources.LookAtTheGame);
                sb.AppendLine();
                // The first label always gets + and the second gets - with the same number, so 12
                // becomes +12 and -12.
                sb.AppendLine($"{WinnerOrFirstPlayerLabel} +{RatingDifferenceInt.ToString()} 🎖");
                sb.AppendLine($"{LoserOrSecondPlayerLabel} -{RatingDifferenceInt.ToString()} 🎖");
                sb.AppendLine();
                sb.AppendLine(shareUri);

                ShareTextRequest request = new ShareTextRequest(sb.ToString(), StringResources.AppResources.LookAtTheGame);
                await Share.Default.RequestAsync(request);
            }
            catch
            {
            }
        }
    }
}

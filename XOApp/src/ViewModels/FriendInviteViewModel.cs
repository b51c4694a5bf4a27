/*
 * Runs the invite-a-friend modal: rule choice, sending the invite, a visible countdown, and the
 * friend's replies pushed from the hub. SendInviteRequest sends the invite, locks the buttons and
 * starts StartTimer, which updates the button text once a second until the countdown passes zero
 * or _canceled is set. Hub status changes update the status text, record _status and call
 * CancelRequest. CancelRequest acts only once: it detaches the hub handler, withdraws outgoing
 * requests, closes the modal and, after an acceptance, opens a game. _status starts as NoAnswer,
 * so the no-answer alert appears only when nothing changed it.
 */
using Contracts;
using Contracts.Enums;
using DataTransferObjects.HubResponses;
using StringResources = XOApp.Resources.Strings;
using XOApp.Resources.Strings;

namespace XOApp.ViewModels
{
    public class FriendInviteViewModel : BaseViewModel
    {
        string threeInit = "3x3";
        string fiveInit = "5x5";
        string tenInit = "10x10";
        string fifteenInit = "15x15";
        /// <summary>
        /// The loop shows 15 down to 0 before the value drops below zero, so 16 one-second ticks,
        /// about 16 seconds, pass without a reply.
        /// </summary>
        private int _countdownSeconds = 15;

        /// <summary>
        /// Rules sent with the invite; they start as the 3x3 settings and RewriteRules replaces
        /// them.
        /// </summary>
        public GameRules RulesSelected;
        private string _sendRequestButtonText = AppResources.SendRequest;


        private string _threeXThreeBtnText;
        private string _fiveXFiveBtnText;
        private string _tenXTenBtnText;
        private string _fifteenXFifteenBtnText;

        public long FriendId { get; set; }
        public string PhotoUri { get; set; }
        public string Name { get; set; }
        private string _outcomingRequestStatus;
        public string OutcomingRequestStatus
        {
            get => _outcomingRequestStatus;
            set => SetProperty(ref _outcomingRequestStatus, value);
        }

        bool _buttonsEnabled = true;
        public bool ButtonsEnabled
        {
            get => _buttonsEnabled;
            set => SetProperty(ref _buttonsEnabled, value);
        }

        bool _isIndicatorRunning = false;
        public bool IsIndicatorRunning
        {
            get => _isIndicatorRunning;
            set => SetProperty(ref _isIndicatorRunning, value);
        }

        public string ThreeXThreeBtnText
        {
            get => _threeXThreeBtnText;
            set => SetProperty(ref _threeXThreeBtnText, value);
        }

        public string FiveXFiveBtnText
        {
            get => _fiveXFiveBtnText;
            set => SetProperty(ref _fiveXFiveBtnText, value);
        }

        public string TenXTenBtnText
        {
            get => _tenXTenBtnText;
            set => SetProperty(ref _tenXTenBtnText, value);
        }

        public string FifteenXFifteenBtnText
        {
            get => _fifteenXFifteenBtnText;
            set => SetProperty(ref _fifteenXFifteenBtnText, value);
        }

        public string SendRequestButtonText
        {
            get => _sendRequestButtonText;
            set => SetProperty(ref _sendRequestButtonText, value);
        }

        public FriendInviteViewModel(long friendId, string photoUri, string name)
        {
            FriendId = friendId;
            PhotoUri = photoUri;
            Name = name;
            CleanButtons();
            RulesSelected = GameRules.GetRulesFromUserSettings("3x3");
            // After CleanButtons resets all four labels, the 3x3 label is marked to match the
            // default rules.
            ThreeXThreeBtnText = "✅ 3x3 ✅";
            HubServer.OutcomingCallToPlayStatusChanged += HubServer_OutcomingCallToPlayStatusChanged;
        }

        public void RewriteRules(string rules)
        {
            RulesSelected = GameRules.GetRulesFromUserSettings(rules);
        }

        internal void CleanButtons()
        {
            ThreeXThreeBtnText = threeInit;
            FiveXFiveBtnText = fiveInit;
            TenXTenBtnText = tenInit;
            FifteenXFifteenBtnText = fifteenInit;
        }

        async void HubServer_OutcomingCallToPlayStatusChanged(CallFriendStatus status)
        {
            switch (status)
            {
                case CallFriendStatus.OutcomingCallRecieved:
                    OutcomingRequestStatus = Name + " " + StringResources.AppResources.ReceivedYourInvitation;
                    break;
                case CallFriendStatus.Declined:
                    OutcomingRequestStatus = Name + " " + StringResources.AppResources.DeclinedYourInvitation;
                    // Declined and Busy both record Declined, so the timer skips the no-answer
                    // alert; Accepted makes CancelRequest open a game.
                    _status = CallFriendStatus.Declined;
                    CancelRequest(false);
                    break;
                case CallFriendStatus.Accepted:
                    OutcomingRequestStatus = Name + " " + StringResources.AppResources.AcceptedYourInvitation;
                    _status = CallFriendStatus.Accepted;
                    CancelRequest(false);
                    break;
                case CallFriendStatus.Busy:
                    // Busy also shows a snackbar with the name before updating the status text.
                    await App.ShowSnackbar(Name + " " + AppResources.BusyNow, "Ok");
                    OutcomingRequestStatus = Name + " " + StringResources.AppResources.BusyNow;
                    _status = CallFriendStatus.Declined;
                    CancelRequest(false);
                    break;
                default:
                    break;
            }
        }

        public async void SendInviteRequest()
        {
            // The invite is awaited before the buttons lock and the countdown starts.
            await HubServer.InviteFriendToPlay(RulesSelected, FriendId);
            ButtonsEnabled = false;
            IsIndicatorRunning = true;
            SendRequestButtonText = StringResources.AppResources.Waiting;
            StartTimer();
        }

        async void StartTimer()
        {
            while (_countdownSeconds >= 0)
            {
                // Checked before each tick, so a reply or a cancel stops the countdown within
                // about a second.
                if (_canceled)
                {
                    break;
                }
                SendRequestButtonText = $"{StringResources.AppResources.Waiting} {_countdownSeconds}";
                _countdownSeconds = _countdownSeconds - 1;
                await Task.Delay(TimeSpan.FromSeconds(1));
            }
            // The alert also shows after a cancel that did not pass byMyselfDeclined as true,
            // because that cancel leaves _status at NoAnswer.
            if (_status == CallFriendStatus.NoAnswer)
            {
                await App.ShowAlert(AppResources.NoAnswer, AppResources.FriendDidntRespond);
            }
            // If a reply or an earlier cancel already ran CancelRequest, this call returns at its
            // guard.
            CancelRequest();
        }

        bool _canceled = false;
        CallFriendStatus _status = CallFriendStatus.NoAnswer;

        /// <summary>
        /// Guarded by _canceled, so the hub handler, the timer and the page can all call it and
        /// only the first call acts; passing byMyselfDeclined as true records Declined, which
        /// suppresses the no-answer alert.
        /// </summary>
        public async void CancelRequest(bool byMyselfDeclined = false)
        {
            if (!_canceled)
            {
                _canceled = true;
                if (byMyselfDeclined)
                {
                    _status = CallFriendStatus.Declined;
                }
                // Detached before the awaits, so later hub statuses cannot re-enter while the
                // modal closes.
                HubServer.OutcomingCallToPlayStatusChanged -= HubServer_OutcomingCallToPlayStatusChanged;
                await HubServer.DeclineOutcomingPlayRequests();
                await App.TryToPopModalPage();

                if (_status == CallFriendStatus.Accepted)
                {
                    // After acceptance it opens the newest tracked game, or falls back to the
                    // active games list when none is tracked yet.
                    var lastGame = GameRouter.Games.Values.MaxBy(g => g.DateCreated);
                    if (lastGame is not null)
                    {
                        await App.TryToPushPage(new Table(lastGame));
                    }
                    else
                    {
                        await App.TryToShowActiveGamesPage();
                    }
                }
            }
        }
    }
}

/*
 * Shows three ranked top-ten lists (month rating, total rating and total wins) and lets the user
 * step between them. The constructor builds ten empty rows per list once. Each time the page
 * appears it subscribes to the hub's players-top event and then requests the data, and the handler
 * writes the response into the existing rows. The Previous and Next buttons fade from the visible
 * list to its neighbour. The subscription is dropped when the page disappears.
 */
using DataTransferObjects.HubResponses;
using XOApp.Connections;
using XOApp.CompositViews;
using XOApp.Resources.Strings;

namespace XOApp
{
    public partial class PlayersTopPage : ContentPage
    {
        public GameServer HubServer => App.GameServer;

        List<TopPlayerView> monthPlayers = new();
        List<TopPlayerView> ratingPlayers = new();
        List<TopPlayerView> winsPlayers = new();
        /// <summary>
        /// The order Month, Rating, Wins sets the cycling order used by the Previous and Next
        /// handlers.
        /// </summary>
        List<StackLayout> stacks;

        public PlayersTopPage()
        {
            InitializeComponent();
            // Must follow InitializeComponent, because the stack fields are only set once the
            // markup is loaded.
            stacks = new List<StackLayout> { MonthStack, RatingStack, WinsStack };
            Init();
            BindingContext = this;
        }

        /// <summary>
        /// Fills rank i of all three lists from index i of the matching DTO list, so the rows are
        /// reused rather than rebuilt. For a missing or null entry, only Name is set to the
        /// empty-place title, and UserId, Achievement and PhotoUri keep whatever they held before.
        /// </summary>
        private void HubServer_PlayersTopReceived(PlayersTopDto playersTopDto)
        {
            try
            {
                playersTopDto.PlayersTopByMonthRating.Capacity = 10;
                playersTopDto.PlayersTopByTotalRating.Capacity = 10;
                playersTopDto.PlayersTopByTotalWins.Capacity = 10;
                // The bound of 10 matches the ten rows each list gets in Init. For example, i = 0
                // labels the first row with GetNumber(1), the gold medal.
                for (int i = 0; i < 10; i++)
                {
                    monthPlayers[i].Vm.Number = GetNumber(i + 1);
                    ratingPlayers[i].Vm.Number = GetNumber(i + 1);
                    winsPlayers[i].Vm.Number = GetNumber(i + 1);

                    if (playersTopDto.PlayersTopByMonthRating.Count <= i || playersTopDto.PlayersTopByMonthRating[i] == null)
                    {
                        monthPlayers[i].Vm.Name = AppResources.EmptyPlaceTitle;
                    }
                    else
                    {
                        monthPlayers[i].Vm.Name = playersTopDto.PlayersTopByMonthRating[i].Name;
                        monthPlayers[i].Vm.UserId = playersTopDto.PlayersTopByMonthRating[i].UserId;
                        // Month rows show OlympRating, total-rating rows show TotalRating and wins
                        // rows show TotalWins, each turned into a string.
                        monthPlayers[i].Vm.Achievement = $"{playersTopDto.PlayersTopByMonthRating[i].OlympRating}";
                        monthPlayers[i].Vm.AchievementEmoji = "🎖";
                        monthPlayers[i].Vm.PhotoUri = App.GetPhotoUriFromFileName(playersTopDto.PlayersTopByMonthRating[i].PhotoFileName);
                    }

                    if (playersTopDto.PlayersTopByTotalRating.Count <= i || playersTopDto.PlayersTopByTotalRating[i] == null)
                    {
                        ratingPlayers[i].Vm.Name = AppResources.EmptyPlaceTitle;
                    }
                    else
                    {
                        ratingPlayers[i].Vm.Name = playersTopDto.PlayersTopByTotalRating[i].Name;
                        ratingPlayers[i].Vm.UserId = playersTopDto.PlayersTopByTotalRating[i].UserId;
                        ratingPlayers[i].Vm.Achievement = $"{playersTopDto.PlayersTopByTotalRating[i].TotalRating}";
                        ratingPlayers[i].Vm.AchievementEmoji = "🎖";
                        ratingPlayers[i].Vm.PhotoUri = App.GetPhotoUriFromFileName(playersTopDto.PlayersTopByTotalRating[i].PhotoFileName);
                    }

                    if (playersTopDto.PlayersTopByTotalWins.Count <= i || playersTopDto.PlayersTopByTotalWins[i] == null)
                    {
                        winsPlayers[i].Vm.Name = AppResources.EmptyPlaceTitle;
                    }
                    else
                    {
                        winsPlayers[i].Vm.Name = playersTopDto.PlayersTopByTotalWins[i].Name;
                        winsPlayers[i].Vm.UserId = playersTopDto.PlayersTopByTotalWins[i].UserId;
                        winsPlayers[i].Vm.Achievement = $"{playersTopDto.PlayersTopByTotalWins[i].TotalWins}";
                        winsPlayers[i].Vm.AchievementEmoji = "🏆";
                        winsPlayers[i].Vm.PhotoUri = App.GetPhotoUriFromFileName(playersTopDto.PlayersTopByTotalWins[i].PhotoFileName);
                    }
                }
            }
            catch (Exception ex)
            {
                ex.ToString();
            }
        }

        /// <summary>
        /// Inserting at Children.Count - 1 puts each new row just before the last child declared in
        /// markup, so that child stays at the bottom below the ten rows. This needs each stack to
        /// have at least one child from markup.
        /// </summary>
        private void Init()
        {
            for (int i = 0; i < 10; i++)
            {
                var monthPlayer = new TopPlayerView();
                MonthStack.Insert(MonthStack.Children.Count - 1, monthPlayer);
                monthPlayers.Add(monthPlayer);

                var ratingPlayer = new TopPlayerView();
                RatingStack.Insert(RatingStack.Children.Count - 1, ratingPlayer);
                ratingPlayers.Add(ratingPlayer);

                var winsPlayer = new TopPlayerView();
                WinsStack.Insert(WinsStack.Children.Count - 1, winsPlayer);
                winsPlayers.Add(winsPlayer);
            }
        }

        /// <summary>
        /// Works with a single visible stack: it fades that stack to 0.5, hides it, shows the
        /// previous one and fades that to 1.
        /// </summary>
        private async void PreviousBtn_Clicked(object sender, EventArgs e)
        {
            await MainThread.InvokeOnMainThreadAsync(async () =>
            {
                StackLayout? visibleStack = stacks.FirstOrDefault(s => s.IsVisible);
                int visibleIndex = stacks.IndexOf(visibleStack);

                // Wraps backwards, so Month (index 0) goes to Wins (index 2).
                int indexToSwitch = visibleIndex == 0 ? stacks.Count - 1 : visibleIndex - 1;
                StackLayout? stackToSwitchTo = stacks[indexToSwitch];

                await visibleStack.FadeTo(0.5, 150);
                visibleStack.IsVisible = false;

                // A stack hidden earlier still has opacity 0.5, so it fades from 0.5 up to 1 here.
                stackToSwitchTo.IsVisible = true;
                await stackToSwitchTo.FadeTo(1, 150);
            });
        }

        private async void NextBtn_Clicked(object sender, EventArgs e)
        {
            await MainThread.InvokeOnMainThreadAsync(async () =>
            {
                StackLayout? visibleStack = stacks.FirstOrDefault(s => s.IsVisible);
                int visibleIndex = stacks.IndexOf(visibleStack);

                // Wraps forwards, so Wins (index 2) goes back to Month (index 0).
                int indexToSwitch = visibleIndex == stacks.Count - 1 ? 0 : visibleIndex + 1;
                StackLayout? stackToSwitchTo = stacks[indexToSwitch];

                await visibleStack.FadeTo(0.5, 150);
                visibleStack.IsVisible = false;

                stackToSwitchTo.IsVisible = true;
                await stackToSwitchTo.FadeTo(1, 150);
            });
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // Subscribes before the request is sent, so the response event has a handler when it
            // arrives.
            HubServer.PlayersTopReceived += HubServer_PlayersTopReceived;

            await HubServer.GetPlayersTop();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // Unsubscribing keeps a hidden page from being updated. It also keeps the next
            // OnAppearing from adding a second handler.
            HubServer.PlayersTopReceived -= HubServer_PlayersTopReceived;
        }

        /// <summary>
        /// Ranks 1 to 3 get medals, 4 to 9 keycap-style digits, 10 a single symbol and 11 to 20
        /// plain numbers. Any other value gives "0". The handler only ever passes 1 to 10.
        /// </summary>
        private static string GetNumber(int num)
        {
            switch (num)
            {
                case 1: return "🥇";
                case 2: return "🥈";
                case 3: return "🥉";
                case 4: return "4\uFE0F⃣";
                case 5: return "5\uFE0F⃣";
                case 6: return "6\uFE0F⃣";
                case 7: return "7\uFE0F⃣";
                case 8: return "8\uFE0F⃣";
                case 9: return "9\uFE0F⃣";
                case 10: return "🔟";
                case 11: return "11";
                case 12: return "12";
                case 13: return "13";
                case 14: return "14";
                case 15: return "15";
                case 16: return "16";
                case 17: return "17";
                case 18: return "18";
                case 19: return "19";
                case 20: return "20";
            }

            return "0";
        }
    }
}

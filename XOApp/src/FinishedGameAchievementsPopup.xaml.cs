/*
 * Shows a finished game's result, its players and the rating change as a modal page, revealed
 * either all at once or as a timed sequence. The constructor chooses quick mode, which is always
 * on for WinUI. In quick mode it shows the labels at full size straight away. OnAppearing starts
 * the reveal, and in quick mode that only fills in the rating text. Every navigation handler
 * except Share pops this modal before acting.
 */
using Contracts.Enums;
using XOApp.Utilities;
using XOApp.ViewModels;
namespace XOApp;

public partial class FinishedGameAchievementsPopup : ContentPage
{
    FinishedGameAchievmentViewModel vm;
    bool _isQuick;
    public FinishedGameAchievementsPopup(FinishedGameAchievmentViewModel viewModel, bool isQuick = false)
    {
        InitializeComponent();
        if (DeviceInfo.Platform == DevicePlatform.WinUI)
        {
            isQuick = true; 
        }
        _isQuick = isQuick;
        // Quick mode sets each label to full size and visible here, so nothing depends on the
        // ScaleTo steps that the animated path in AnimatePage would otherwise run.
        if (isQuick)
        {
            WinnerLabel.Scale = 1;
            WinnerLabel.IsVisible = true;
            LoserLabel.Scale = 1;
            LoserLabel.IsVisible = true;
            RatingDifferenceLabel.Scale = 1;
            RatingDifferenceLabel.IsVisible = true;
            MatchResultLabel.Scale = 1;
            MatchResultLabel.IsVisible = true;
            GameResultStringLabel.Scale = 1;
            GameResultStringLabel.IsVisible = true;
        }
        BindingContext = vm = viewModel;
        if (DeviceInfo.Platform == DevicePlatform.WinUI) vm.IsNotQuick = true;
        else vm.IsNotQuick = !isQuick;
    }
    private async void CancelButton_Clicked(object sender, EventArgs e)
    {
        await App.TryToPopModalPage();
    }
    protected override void OnAppearing()
    {
        base.OnAppearing();
        // AnimatePage is async void and is not awaited, so OnAppearing returns while the reveal is
        // still running.
        AnimatePage();
    }
    private async void AnimatePage()
    {
        // Every step touches UI elements, so the whole sequence runs on the main thread.
        await MainThread.InvokeOnMainThreadAsync(async () =>
        {
            if (_isQuick) await CountRatingDifference();
            else
            {
                // Each stage grows its label to full size, then starts that label's animation and
                // gives a haptic click before the next stage begins.
                await Task.Delay(250);
                MatchResultLabel.IsVisible = true;
                await MatchResultLabel.ScaleTo(1, 300, Easing.SinIn);
                MatchResultAnimation.IsVisible = true;
                MatchResultAnimation.IsAnimationEnabled = true;
                HapticFeedback.Perform(HapticFeedbackType.Click);

                WinnerLabel.IsVisible = true;
                LoserLabel.IsVisible = true;
                RatingDifferenceLabel.IsVisible = true;
                await RatingDifferenceLabel.ScaleTo(1, 300, Easing.SinIn);
                RatingDifferenceAnimation.IsVisible = true;
                RatingDifferenceAnimation.IsAnimationEnabled = true;
                HapticFeedback.Perform(HapticFeedbackType.Click);
                // The count finishes before the result string appears.
                await CountRatingDifference();


                GameResultStringLabel.IsVisible = true;
                await GameResultStringLabel.ScaleTo(1, 300, Easing.SinIn);
                StringResultAnimation.IsVisible = true;
                StringResultAnimation.IsAnimationEnabled = true;
                HapticFeedback.Perform(HapticFeedbackType.Click);

                // Only a Win gets confetti and the store review prompt, so a draw shows
                // neither confetti nor rain.
                if (vm.MatchOutcome == MatchOutcome.Win)
                {
                    WinConfettiAnimation.IsVisible = true;
                    WinConfettiAnimation.IsAnimationEnabled = true;
                    HelperMethods.PromptToRate();
                }
                else if (vm.MatchOutcome == MatchOutcome.Defeat)
                {
                    DefeatedRainAnimation.IsVisible = true;
                    DefeatedRainAnimation.IsAnimationEnabled = true;
                }

            }
            return;
        });

    }

    private async Task CountRatingDifference()
    {
        // A positive difference gets "+" on a Win and "-" for any other outcome. For example, 12
        // points on a Defeat shows "-12".
        if (vm.RatingDifferenceInt > 0)
        {
            string sign = vm.MatchOutcome == MatchOutcome.Win ? "+" : "-";
            if (_isQuick) vm.RatingDifference = $"{sign}{vm.RatingDifferenceInt}";
            else
            {
                // The count steps up from 1, so 12 points shows "+1" through "+12" over about 540
                // ms at 45 ms a step.
                for (int i = 1; i <= vm.RatingDifferenceInt; i++)
                {
                    vm.RatingDifference = $"{sign}{i}";
                    await Task.Delay(45);
                }
            }
            return;
        }
        // Zero or a negative value is shown as it is, with no added sign, so 0 shows "0".
        vm.RatingDifference = $"{vm.RatingDifferenceInt}";
    }

    private void Winner_Tapped(object sender, TappedEventArgs e)
    {
        PerformNavigationToAccount(vm.WinnerOrFirstPlayerId);
    }
    private void Loser_Tapped(object sender, TappedEventArgs e)
    {
        PerformNavigationToAccount(vm.LoserOrSecondPlayerId);
    }
    private async void PerformNavigationToAccount(long id)
    {
        // The modal is closed first, so the Account page is pushed onto the main page's navigation
        // stack.
        await App.TryToPopModalPage();
        await Application.Current.MainPage.Navigation.PushAsync(new Account(id));
    }

    private async void HomeButton_Clicked(object sender, EventArgs e)
    {
        // This closes the modal and then returns to the root page.
        await App.TryToPopModalPage();
        await App.PopToRootPage();
    }

    private async void ShareButton_Clicked(object sender, EventArgs e)
    {
        await vm.ShareGame();
    }
}

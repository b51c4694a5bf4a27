/*
 * Code-behind for a reaction panel. A tap toggles the preset reaction buttons, a custom text entry
 * and a send button between expanded and collapsed states using scale and slide animations. Each
 * reaction handler first collapses the panel, then tells the view model which reaction was chosen.
 * It also shows a floating frame with the reaction text, which grows, rises, waits and fades out.
 * The view creates its own view model and uses it as the binding context. On iOS the parent
 * element moves up while the entry has focus.
 */
using DataTransferObjects;
using XOApp.Resources.Strings;
using XOApp.ViewModels;

namespace XOApp.CompositViews;
public partial class MyTableActionsView : ContentView
{
	public MyTableActionsViewModel _vm { get; set; }
	private bool _isExpanded { get; set; }
	

	public MyTableActionsView()
	{
		InitializeComponent();
		// The view model is created and bound in one step, so the click handlers and the bindings
		// use the same instance through _vm.
		BindingContext = _vm = new MyTableActionsViewModel();
	}

	private void TapGestureRecognizer_Tapped(object sender, TappedEventArgs e)
	{
		ExpandCollapse();
	}

	/// <summary>
	/// Each call flips the state once, so every handler that calls it toggles the panel. Because it
	/// is async void, the callers continue without waiting for the animations.
	/// </summary>
	private async void ExpandCollapse()
	{
        // Flipped before the animations, so a second tap during an animation turns it back.
        _isExpanded = !_isExpanded;
        if (_isExpanded)
        {
            // All animations start here and run side by side for 200 ms, growing to full size and
            // sliding back to the layout position.
            var expandHello = HelloBtn.ScaleTo(1.0, 200);
            var expandHm = HmmBtn.ScaleTo(1, 200);
            var expandThx = ThxBtn.ScaleTo(1.0, 200);
            var expandMistake = MistakeBtn.ScaleTo(1.0, 200);
            var expandEntry = CustomReactionEntry.ScaleTo(1, 200);
            var expandSend = SendButton.ScaleTo(1, 200);

            var translateHello = HelloBtn.TranslateTo(0, 0, 200);
            var translateHm = HmmBtn.TranslateTo(0, 0, 200);
            var translateThx = ThxBtn.TranslateTo(0, 0, 200);
            var translateMistake = MistakeBtn.TranslateTo(0, 0, 200);
            var translateEntry = CustomReactionEntry.TranslateTo(0, 0, 200);
            var translateSend = SendButton.TranslateTo(0, 0, 200);

            await MainThread.InvokeOnMainThreadAsync(async () =>
            {
                // The controls are made visible before the animations are awaited, so the growth
                // can be seen.
                CustomReactionEntry.IsVisible =
                SendButton.IsVisible =
                MistakeBtn.IsVisible =
                ThxBtn.IsVisible =
                HmmBtn.IsVisible =
                HelloBtn.IsVisible = true;

                await Task.WhenAll(
                expandEntry,
                expandHello,
                expandHm,
                expandThx,
                expandMistake,
                translateEntry,
                translateHello,
                translateHm,
                translateThx,
                translateMistake
                );
            });

        }
        else
        {
            var collapseHello = HelloBtn.ScaleTo(0, 200);
            var collapseHm = HmmBtn.ScaleTo(0, 200);
            var collapseThx = ThxBtn.ScaleTo(0, 200);
            var collapseMistake = MistakeBtn.ScaleTo(0, 200);
            var collapseEntry = CustomReactionEntry.ScaleTo(0, 200);
            var collapseSend = SendButton.ScaleTo(0, 200);

            // Collapsing slides Hello and Hmm 100 units right, Thanks and Mistake 100 units left,
            // and the entry and send button 75 units down, while all of them shrink to zero.
            var translateHello = HelloBtn.TranslateTo(100, 0, 200);
            var translateHm = HmmBtn.TranslateTo(100, 0, 200);
            var translateThx = ThxBtn.TranslateTo(-100, 0, 200);
            var translateMistake = MistakeBtn.TranslateTo(-100, 0, 200);

            var translateEntryDefalut = CustomReactionEntry.TranslateTo(0, 75, 200);
            var translateSnedDefault = SendButton.TranslateTo(0, 75, 200);
            await MainThread.InvokeOnMainThreadAsync(async () =>
            {
                await Task.WhenAll(
                collapseEntry,
                collapseHello,
                collapseHm,
                collapseThx,
                collapseMistake,
                translateHello,
                translateHm,
                translateThx,
                translateMistake,
                translateMistake);

                // Hidden only after the shrink and slide-out finish, so the collapse plays out
                // before the controls disappear, and not if a tap has expanded the panel meanwhile.
                if (!_isExpanded)
                CustomReactionEntry.IsVisible =
                SendButton.IsVisible =
                MistakeBtn.IsVisible =
                ThxBtn.IsVisible =
                HmmBtn.IsVisible =
                HelloBtn.IsVisible = false;
            });

        }
    }
	private async void CustomReactionEntry_Focused(object sender, FocusEventArgs e)
	{
		// On iOS only, the whole parent moves up 200 units over 200 ms while the entry has focus.
		// The unfocus handler moves it back to 0.
		if(DeviceInfo.Current.Platform == DevicePlatform.iOS)
		await ((VisualElement)Parent).TranslateTo(0, -200,200);
      }

    private async void CustomReactionEntry_Unfocused(object sender, FocusEventArgs e)
    {
        if (DeviceInfo.Current.Platform == DevicePlatform.iOS )
            await ((VisualElement)Parent).TranslateTo(0, 0, 200);
    }
    
	private void SendButton_Clicked(object sender, EventArgs e)
	{
		ExpandCollapse();
        // The panel collapses even for empty or whitespace text, but then nothing is sent and the
        // view model is not called. Here the flyout is shown before the view model is told, the
        // reverse of the preset buttons.
        if (string.IsNullOrWhiteSpace(_vm.CustomText))
			return;
        SendFlyoutFrame(_vm.CustomText);
        _vm.SendBtnClicked();
    }

    private void HelloBtn_Clicked(object sender, EventArgs e)
    {
        ExpandCollapse();
        _vm.HelloBtnClicked();
        // Each preset button shows its localized resource string as the flyout text.
        SendFlyoutFrame(AppResources.HelloAction);
    }

    private void HmmBtn_Clicked(object sender, EventArgs e)
    {
        ExpandCollapse();
        _vm.HmmBtnClicked();
        SendFlyoutFrame(AppResources.HmmAction);
    }

    private void MistakeBtn_Clicked(object sender, EventArgs e)
    {
        ExpandCollapse();
        _vm.MistakeBtnClicked();
        SendFlyoutFrame(AppResources.MistakeAction);
    }

    private void ThxBtn_Clicked(object sender, EventArgs e)
    {
        ExpandCollapse();
        _vm.ThxBtnClicked();
        SendFlyoutFrame (AppResources.ThanksAction);
    }


    private async void SendFlyoutFrame(string text)
    {
        _vm.MyReaction = text;
        await MainThread.InvokeOnMainThreadAsync(async () =>
        {
            FlyoutFrame.IsVisible = true;
            var expand = FlyoutFrame.ScaleTo(1, 300);
            var translate = FlyoutFrame.TranslateTo(0, -90, 300);
            var fade = FlyoutFrame.FadeTo(1, 300);
            // The 300 ms grow and rise run alongside a 5000 ms delay, and a 2000 ms fade follows,
            // so one flyout lasts about 7 s in total.
            var delay = Task.Delay(5000);
            await Task.WhenAll(expand, translate, delay);
            await FlyoutFrame.FadeTo(0, 2000);
            FlyoutFrame.IsVisible = false;
            // Scale and vertical offset are reset after hiding, so the next flyout starts from the
            // same shrunk, unshifted state.
            FlyoutFrame.Scale = 0;
            FlyoutFrame.TranslationY = 0;
        });
    }
}

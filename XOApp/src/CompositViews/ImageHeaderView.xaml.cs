/*
 * Header view bound to its own OnlineViewModel, whose skin button opens PremiumSkinsPage modally.
 */
using XOApp.ViewModels;

namespace XOApp.CompositViews;

public partial class ImageHeaderView : ContentView
{
    private readonly OnlineViewModel _viewModel;
    public ImageHeaderView()
	{
		InitializeComponent();

        // Each instance builds a separate view model and keeps it in the field.
        BindingContext = _viewModel = new OnlineViewModel();
    }

    private async void SkinButton_Clicked(object sender, EventArgs e)
    {
        await App.TryToPushModalPage(new PremiumSkinsPage());
    }
}

/*
 * Reusable header view; clicking its back button awaits App.TryToPopModalPage.
 */
namespace XOApp.CompositViews;

public partial class PopupHead: ContentView
{
	public PopupHead()
	{
		InitializeComponent();
	}

    private async void BackButton_Clicked(object sender, EventArgs e)
    {
        await App.TryToPopModalPage();
    }
}

/*
 * Maintenance screen whose back button closes it through App's modal-page pop.
 */
namespace XOApp;

public partial class MaintenancePage : ContentPage
{
    public MaintenancePage()
    {
        InitializeComponent();
    }

    private async void BackButton_Clicked(object sender, EventArgs e)
    {
        await App.TryToPopModalPage();
    }
}

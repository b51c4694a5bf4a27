/*
 * Shows an incoming play request through a view model built from it; both buttons hand the
 * decision to that model, and leaving the page drops its event subscriptions.
 */
using DataTransferObjects.HubResponses;
using XOApp.ViewModels;

namespace XOApp.PlayWithFriendViews;

public partial class ReceivedRequestToPlayPopupPage : ContentPage
{
    public ReceivedRequestToPlayViewModel Vm { get; set; }
    public ReceivedRequestToPlayPopupPage(IncomingCallToPlayRequest request)
    {
        InitializeComponent();
        // One instance serves as both binding source and handler target, so the buttons act on the
        // displayed request.
        BindingContext = Vm = new ReceivedRequestToPlayViewModel(request);
    }

    private void BackButton_Clicked(object sender, EventArgs e)
    {
        Vm.DeclineClose();
    }

    private void AcceptButton_Clicked(object sender, EventArgs e)
    {
        Vm.AcceptClose();
    }

    protected override void OnDisappearing()
    {
        // Runs on every disappearance, including back navigation.
        Vm.UnsubscribeEvents();
        base.OnDisappearing();
    }
}

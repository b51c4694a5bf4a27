/*
 * Shows one top player through its own TopPlayerViewModel and opens that player's Account page
 * when tapped.
 */
using XOApp.ViewModels;

namespace XOApp.CompositViews
{
    public partial class TopPlayerView : ContentView
    {
        public TopPlayerViewModel Vm { get; set; }

        public TopPlayerView()
        {
            InitializeComponent();
            BindingContext = Vm = new TopPlayerViewModel();
            
        }

        private async void TapGestureRecognizer_Tapped(object sender, TappedEventArgs e)
        {
            // A UserId of 0 marks an empty slot, so the view shows an alert and pushes no page.
            if (Vm.UserId == 0)
                await App.ShowAlert(XOApp.Resources.Strings.AppResources.EmptyPlaceTitle, XOApp.Resources.Strings.AppResources.EmptyPlaceDescription);
            else
                await App.TryToPushPage(new Account(Vm.UserId));
        }
    }
}

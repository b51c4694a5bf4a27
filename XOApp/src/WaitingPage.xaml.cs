/*
 * Waiting page that blocks back navigation and starts its animation 250 ms after appearing.
 */
namespace XOApp;
public partial class WaitingPage : ContentPage
{
    public bool IsAnimationEnabled { get; set; }

    public WaitingPage()
    {
        InitializeComponent();

        BindingContext = this;
    }

    protected override bool OnBackButtonPressed() => true;

    protected override async void OnAppearing()
    {
        base.OnAppearing();

        await Task.Delay(250);

        IsAnimationEnabled = true;

        // The plain property raises no change event, so bindings update only through this call.
        OnPropertyChanged(nameof(IsAnimationEnabled));
    }
}

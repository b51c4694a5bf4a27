/*
 * Builds a view model from the given address and its web view, and binds to it.
 */
using XOApp.Resources.Strings;
using XOApp.ViewModels;

namespace XOApp;

public partial class AuthWebViewPage : ContentPage
{
    public AuthWebViewModel _vm { get; set; }

    public AuthWebViewPage(string uri )
	{
		InitializeComponent();
        // Runs after InitializeComponent, which creates AuthWebView.
        _vm = new AuthWebViewModel(uri, AuthWebView);
        BindingContext = _vm;
    }

	protected override void OnDisappearing()
	{
		base.OnDisappearing();
		_vm.OnClose();
	}
}

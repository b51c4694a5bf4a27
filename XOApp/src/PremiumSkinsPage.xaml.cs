/*
 * Lets the player pick one X and one O emoji stone from two button grids built when the page is
 * constructed. Clicking a button sends a stone change request to the hub with the other stone left
 * empty. While the page is shown, the hub's PlayerStoneChanged event marks the chosen stones by
 * disabling their buttons. On appearing, the page asks the hub for the current stones. The back
 * button detaches the click handlers before popping the modal page.
 */
using System;
using System.Collections.Generic;
using System.Linq;


using DataTransferObjects.HubResponses;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using XOApp.ViewModels;

namespace XOApp;

public partial class PremiumSkinsPage : ContentPage
{
	private PremiumSkinsViewModel _vm;
	private List<Button> _xButtons;
	private List<Button> _oButtons;
	private Style? buttonStyle;

	public PremiumSkinsPage()
	{
		_xButtons = new List<Button>();
		_oButtons = new List<Button>();

		// First throws if no merged dictionary's source contains "Styles.xaml". This must run
		// before InitializeButtons, which applies the style to every button.
		buttonStyle = Application.Current.Resources.MergedDictionaries
			.First(d => d.Source.OriginalString.Contains("Styles.xaml"))["TableFieldButton"] as Style;

        InitializeComponent();

		// The view model must exist before InitializeButtons, which reads its EmojiFontFamily.
		BindingContext = _vm = new PremiumSkinsViewModel();

		InitializeButtons();
	}

	private void InitializeButtons()
	{
        foreach (string XStone in Contracts.EmojiStones.XStones)
        {
            Button btn = new Button()
            {
                Style = buttonStyle,
                Text = XStone,
                FontSize = 18,
                HeightRequest = 43,
                WidthRequest = 43,
                Margin = 1,
				FontFamily = _vm.EmojiFontFamily
            };
            // XLayout and OLayout come from the XAML, so InitializeComponent has to run before
            // this.
            XLayout.Add(btn);
            _xButtons.Add(btn);
            btn.Clicked += Btn_Clicked;
        }
        foreach (string OStone in Contracts.EmojiStones.OStones)
        {
            Button btn = new Button()
            {
                Style = buttonStyle,
                Text = OStone,
                FontSize = 18,
                HeightRequest = 43,
                WidthRequest = 43,
                Margin = 1,
                FontFamily= _vm.EmojiFontFamily
            };
            OLayout.Add(btn);
            _oButtons.Add(btn);
            btn.Clicked += Btn_Clicked;
        }
    }

    private async void Btn_Clicked(object? sender, EventArgs e)
    {
        Button btn = sender as Button;
        if (btn != null)
        {
			string text = btn.Text;

			// A text in neither stone list sends no request.
			if (Contracts.EmojiStones.XStones.Contains(text))
            {
				await _vm.HubServer.RequestStoneChange(new PlayerStoneDto{XStoneEmojiString=text, OStoneEmojiString=String.Empty});
            }
			else if (Contracts.EmojiStones.OStones.Contains(text))
            {
				await _vm.HubServer.RequestStoneChange(new PlayerStoneDto{XStoneEmojiString=String.Empty, OStoneEmojiString=text});
			}
        }
    }

    protected override async void OnAppearing()
    {
        base.OnAppearing();
		// Subscribing before the request is awaited means no stone change raised meanwhile is
		// missed.
		_vm.HubServer.PlayerStoneChanged += HubServer_PlayerStoneChanged;
		await _vm.HubServer.RequestPlayerStones();
		
    }

	protected override bool OnBackButtonPressed()
	{
        // Returning true keeps the platform from handling back itself, so the handlers are
        // detached before the page is popped.
        BackButton_Clicked(null, null);

        return true;
	}

    private async void HubServer_PlayerStoneChanged(PlayerStoneDto playerStones)
    {
		// An empty or unknown string matches no button, so that side re-enables its old choice and
		// disables nothing.
		Button? XButton = _xButtons.FirstOrDefault(b => b.Text == playerStones.XStoneEmojiString);
		Button? OButton = _oButtons.FirstOrDefault(b => b.Text == playerStones.OStoneEmojiString);

        // The hub event may arrive off the UI thread, so button state is only read and changed on
        // the main thread.
        await MainThread.InvokeOnMainThreadAsync(async () =>
        {
			// A disabled button marks the current selection; FirstOrDefault takes the first one if
			// several are disabled.
			Button? previouslySelectedXButton = _xButtons.FirstOrDefault(b => b.IsEnabled == false);
			Button? previouslySelectedOButton = _oButtons.FirstOrDefault(b => b.IsEnabled == false);

            if (previouslySelectedXButton != null)
            {
                previouslySelectedXButton.IsEnabled = true;
            }
            if (XButton != null)
            {
                XButton.IsEnabled = false;
            }
			if (previouslySelectedOButton != null)
			{
				previouslySelectedOButton.IsEnabled = true;
			}
			if (OButton != null)
			{
				OButton.IsEnabled = false;
			}
		});
    }
    protected override void OnDisappearing()
    {
        base.OnDisappearing();
		// Matches the subscription in OnAppearing, so a hidden page stops reacting to hub events.
		_vm.HubServer.PlayerStoneChanged -= HubServer_PlayerStoneChanged;
    }
    private async void BackButton_Clicked(object? sender, EventArgs e)
    {

		List<Button> allButtons = _xButtons.ToList();
		allButtons.AddRange(_oButtons.ToList());

		foreach (Button btn in allButtons)
		{
			btn.Clicked -= Btn_Clicked;
		}

        await App.TryToPopModalPage();
    }
}

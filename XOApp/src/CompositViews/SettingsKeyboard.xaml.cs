/*
 * Stores a board-size choice as text under the "gameboard" preference and then has the view model
 * rewrite its texts. The back button only raises CloseSettingsRequested for subscribers.
 */
using System;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Storage;
using XOApp.ViewModels;

namespace XOApp.CompositViews
{
    public partial class SettingsKeyboard : ContentView
    {
        private readonly SettingsKeyboardViewModel _viewModel;
        /// <summary>
        /// Raised only by the back button, and skipped when nothing is subscribed.
        /// </summary>
        public event Action CloseSettingsRequested;

        public SettingsKeyboard()
        {
            InitializeComponent();
            // The same instance is kept in _viewModel so SetSettings can reach it.
            BindingContext = _viewModel = new SettingsKeyboardViewModel();
        }

        private void ThreeButton_Clicked(object sender, EventArgs e)
        {
            SetSettings("3x3");
        }
        private void FiveButton_Clicked(object sender, EventArgs e)
        {
            SetSettings("5x5");
        }

        private void TenButton_Clicked(object sender, EventArgs e)
        {
            SetSettings("10x10");
        }

        private void FifteenButton_Clicked(object sender, EventArgs e)
        {
            SetSettings("15x15");
        }

        private void BackButton_Clicked(object sender, EventArgs e)
        {
            CloseSettingsRequested?.Invoke();
        }

        private void AnyButton_Clicked(object sender, EventArgs e)
        {
            // Saves an empty string instead of a size.
            SetSettings("");
        }

        private void SetSettings(string board)
        {
            // Each call overwrites the previous choice under the same key.
            Preferences.Set("gameboard", board);
            _viewModel.ReWriteTexts();
        }
    }
}

/*
 * MAUI content view whose appearance is defined entirely by its XAML markup.
 */
using Microsoft.Maui.Controls;

namespace XOApp.CompositViews
{
    public partial class MenuButton : ContentView
    {
        public MenuButton()
        {
            // Loads that markup, so its controls exist only after this call.
            InitializeComponent();
        }
    }
}

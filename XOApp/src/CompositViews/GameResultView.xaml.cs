/*
 * Displays a fixed three-row grid of marks in the result label.
 */
using DataTransferObjects.HubResponses;

namespace XOApp.CompositViews;

public partial class GameResultView : ContentView
{
    public GameResultView(GameResult gameResult)
    {
        InitializeComponent();

        // This runs after InitializeComponent, which creates ResultLabel.
        ResultLabel.Text = "❌⭕\uFE0F❌\n⭕\uFE0F⭕\uFE0F❌\n❌❌⭕\uFE0F";
    }
}

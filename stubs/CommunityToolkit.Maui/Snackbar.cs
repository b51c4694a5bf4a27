// Plain stand-in for the CommunityToolkit.Maui package: Snackbar and StatusBar print to Console.Out.
namespace CommunityToolkit.Maui.Alerts
{
    using CommunityToolkit.Maui.Core;

    public class Snackbar : ISnackbar
    {
        public string Text { get; init; }

        /// <summary>
        /// Only the message is kept: unlike the toolkit, this Make ignores the button text,
        /// duration and visual options it is given.
        /// </summary>
        public static ISnackbar Make(string message, string actionButtonText = "OK", TimeSpan? duration = null, SnackbarOptions visualOptions = null) => new Snackbar { Text = message };

        public Task Show()
        {
            Console.WriteLine("[snackbar] " + Text);
            return Task.CompletedTask;
        }
    }
}

namespace CommunityToolkit.Maui.Core
{
    public interface ISnackbar
    {
        Task Show();
    }

    public class SnackbarOptions
    {
        public Color BackgroundColor { get; set; }
        public Color TextColor { get; set; }
        public Color ActionButtonTextColor { get; set; }
        public CornerRadius CornerRadius { get; set; }
        public Microsoft.Maui.Font Font { get; set; }
        public Microsoft.Maui.Font ActionButtonFont { get; set; }
    }
}

namespace CommunityToolkit.Maui.Core.Platform
{
    public static class StatusBar
    {
        public static void SetColor(Color color) => Console.WriteLine("[status bar] " + color.ToArgbHex());
    }
}

namespace XOApp;

public static class MauiProgram
{
    /// <summary>Every head starts the app here; a head without a MAUI platform adds its own services with <paramref name="platform"/>.</summary>
    public static MauiApp CreateMauiApp(Action<MauiAppBuilder> platform = null)
    {
        var builder = MauiApp.CreateBuilder();
        builder.UseMauiApp<App>()
            .ConfigureFonts(fonts =>
            {
                fonts.AddFont("OpenSans-Regular.ttf", "OpenSansRegular");
                fonts.AddFont("OpenSans-Semibold.ttf", "OpenSansSemibold");
                fonts.AddFont("fa-brands-400.ttf", "Fab");
                fonts.AddFont("fa-solid-900.ttf", "Fas");
                fonts.AddFont("AppleColorEmoji.ttf", "AppleEmoji");
            });
        platform?.Invoke(builder);
        return builder.Build();
    }
}

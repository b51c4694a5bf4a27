// Stands in for the MAUI platform's handlers: no native views, only what the app's pages need to appear, navigate and show dialogs.
using Microsoft.Maui.Handlers;

namespace XOHost;

class AppHandler : ApplicationHandler
{
    protected override object CreatePlatformElement() => new();
}

class WinHandler : WindowHandler
{
    protected override object CreatePlatformElement() => new();
}

class PageHandler() : ViewHandler<IView, object>(ViewMapper, new CommandMapper<IView, PageHandler>(ViewCommandMapper)
{
    ["RequestNavigation"] = (h, v, arg) => ((IStackNavigation)v).NavigationFinished(((NavigationRequest)arg).NavigationStack)
})
{
    protected override object CreatePlatformView() => new();
}

// Animations end at once.
class InstantTicker : Microsoft.Maui.Animations.Ticker
{
    public InstantTicker() => SystemEnabled = false;
}

// Android's sizes for FontSize="Title" and the other named sizes.
class NamedSizes : Microsoft.Maui.Controls.Internals.IFontNamedSizeService
{
    public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
    {
        NamedSize.Micro => 10, NamedSize.Caption => 12, NamedSize.Medium => 17, NamedSize.Body or NamedSize.Subtitle => 16,
        NamedSize.Large => 22, NamedSize.Title => 24, _ => 14,
    };
}

// Stands in for the phone: starts the app as the MAUI platform would, shows its screen as text and takes a user's input.
using System.Reflection;
using System.Text;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Animations;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.ApplicationModel.DataTransfer;
using Microsoft.Maui.Authentication;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Dispatching;
using Microsoft.Maui.Hosting;
using Microsoft.Maui.Media;
using Microsoft.Maui.Networking;
using Microsoft.Maui.Platform;
using Microsoft.Maui.Storage;
using LiveChartsCore.SkiaSharpView.Maui;
using LiveChartsCore.SkiaSharpView.VisualElements;

namespace XOHost;

public class HostOptions
{
    public string Server { get; set; }
    public string Prefs { get; set; } = "prefs.json";
    public string User { get; set; } = "player";

    public static HostOptions Parse(string[] args)
    {
        var o = new HostOptions();
        for (int i = 0; i + 1 < args.Length; i += 2)
            _ = args[i] switch { "--server" => o.Server = args[i + 1].TrimEnd('/'), "--prefs" => o.Prefs = args[i + 1], "--user" => o.User = args[i + 1], _ => null };
        return o;
    }
}

public class Host
{
    record Row(ListView List, int Index, Cell Cell) { public string Text; }
    record Dialog(string Text, string[] Buttons, Func<string, bool> Answer);

    UiQueue ui;
    MauiApp mauiApp;
    IMauiContext windowContext;
    Tee tee;
    SynchronizationContext previousContext;
    readonly List<object> shown = [];
    readonly List<Dialog> dialogs = [];
    readonly Dictionary<Element, string> names = [];
    readonly HashSet<Cell> appeared = [];
    TaskCompletionSource<FileResult> picker;
    string picked;

    public HostOptions Options { get; private set; }
    public Application App { get; private set; }
    public Window Window { get; private set; }
    /// <summary>Out-of-page lines printed so far ([snackbar], [open], [speak], ...).</summary>
    public List<string> Lines { get { lock (tee.Lines) return [.. tee.Lines]; } }

    public void Start(HostOptions options)
    {
        Options = options;
        Console.SetOut(tee = new Tee(Console.Out));
        ui = new UiQueue();
        previousContext = SynchronizationContext.Current;
        SynchronizationContext.SetSynchronizationContext(ui);
        DispatcherProvider.SetCurrent(ui);
        if (options.Server != null) AppAddresses.Set(options.Server);
        DependencyService.RegisterSingleton<IFontNamedSizeService>(new NamedSizes());

        var phone = new Phone();
        var outside = new Outside(this);
        mauiApp = XOApp.MauiProgram.CreateMauiApp(builder =>
        {
            var s = builder.Services;
            s.AddSingleton<IDispatcherProvider>(ui);
            s.AddSingleton<ITicker>(new InstantTicker());
            s.AddSingleton<IPreferences>(new FilePreferences(options.Prefs));
            s.AddSingleton<IDeviceInfo>(phone);
            s.AddSingleton<IConnectivity>(phone);
            s.AddSingleton<IAppInfo>(phone);
            s.AddSingleton<IBrowser>(outside);
            s.AddSingleton<ILauncher>(outside);
            s.AddSingleton<IWebAuthenticator>(outside);
            s.AddSingleton<IMediaPicker>(outside);
            s.AddSingleton<IHapticFeedback>(outside);
            s.AddSingleton<ITextToSpeech>(outside);
            s.AddSingleton<IShare>(outside);
            s.AddSingleton<IFileSystem>(outside);
            // No dialog window opens: each call queues an entry and returns a task that stays
            // pending until an answer command settles it; for an alert, text naming neither button
            // is refused and the alert stays open.
            s.AddKeyedSingleton<Func<Page, AlertArguments, Task<bool>>>("Microsoft.Maui.Controls.DisplayAlert", (_, _) => (_, a) =>
                Ask<bool>($"alert \"{a.Title}\" \"{a.Message}\"", [a.Accept, a.Cancel], t => t == a.Accept ? true : t == a.Cancel ? false : null));
            s.AddKeyedSingleton<Func<Page, PromptArguments, Task<string>>>("Microsoft.Maui.Controls.DisplayPrompt", (_, _) => (_, a) =>
                Ask<string>($"prompt \"{a.Title}\" \"{a.Message}\" ({a.Placeholder})", [a.Accept, a.Cancel], t => t == a.Cancel ? null : t));
            s.AddKeyedSingleton<Func<Page, ActionSheetArguments, Task<string>>>("Microsoft.Maui.Controls.DisplayActionSheet", (_, _) => (_, a) =>
                Ask<string>($"sheet \"{a.Title}\"", [.. a.Buttons, a.Destruction, a.Cancel], t => t));
            builder.ConfigureMauiHandlers(h =>
            {
                h.AddHandler<Application, AppHandler>();
                h.AddHandler<Window, WinHandler>();
                h.AddHandler<Page, PageHandler>();
                h.AddHandler<NavigationPage, PageHandler>();
                h.AddHandler<TabbedPage, PageHandler>();
            });
        });

        App = (Application)mauiApp.Services.GetRequiredService<IApplication>();
        new object().SetApplicationHandler(App, new MauiContext(mauiApp.Services));
        windowContext = new MauiContext(mauiApp.Services.CreateScope().ServiceProvider);
        Window = (Window)((IApplication)App).CreateWindow(new ActivationState(windowContext));
        new object().SetWindowHandler(Window, windowContext);
        Attach(Window.Page);
        Window.PropertyChanged += (_, e) => { if (e.PropertyName == nameof(Window.Page)) Attach(Window.Page); };
        App.PageAppearing += (_, p) => Attach(p);
        ((IWindow)Window).Created();
        ((IWindow)Window).Activated();
        // Queued app work runs only while Pump or Loop drain the queue, unlike a phone's main
        // thread, which runs it all the time; start-up here runs until 300 ms pass with nothing
        // queued, or 5 s in all.
        ui.Pump(300, 5000);
    }

    // The console's part: commands are read on another thread and run on this one, which runs the app's queued work meanwhile.
    internal void Loop(TextReader input)
    {
        var commands = new System.Collections.Concurrent.BlockingCollection<string>();
        new Thread(() =>
        {
            for (string line; (line = input.ReadLine()) != null;) commands.Add(line.Trim());
            commands.Add("quit");
        }) { IsBackground = true }.Start();
        tee.Out.Write(Screen());
        while (Window != null)
            if (commands.TryTake(out var command) && command != "") tee.Out.Write(Run(command));
            else ui.RunOne(50);
    }

    public void Stop()
    {
        if (Window == null) return;
        ((IWindow)Window).Destroying();
        ui.Pump(100, 1000);
        Window = null;
        XOApp.App.NeedExtraHandleLoginState = null; // a process end clears it; a login page left here must not sign in the next host
        Console.SetOut(tee.Out);
        SynchronizationContext.SetSynchronizationContext(previousContext);
    }

    // Gives a page, and the pages it shows, the platform part they need to appear and show dialogs, and a phone's screen size.
    void Attach(Page page)
    {
        if (page == null) return;
        if (page.Handler == null)
        {
            // Each page gets one fixed 400 by 800 measure and arrange when it first gets a
            // handler, in place of the phone's screen size.
            page.ToHandler(windowContext);
            ((IView)page).Measure(400, 800);
            ((IView)page).Arrange(new Rect(0, 0, 400, 800));
        }
        if (page is NavigationPage n) Attach(n.CurrentPage);
        if (page is TabbedPage t) foreach (var c in t.Children) Attach(c);
    }

    // The callback activity stores the sign-in address, then the main activity resumes (what the Android head does).
    internal void SignedIn(string address) => ui.Dispatch(() =>
    {
        Preferences.Set("signinstring", address);
        AppAddresses.Resumed();
    });

    internal Task<FileResult> Pick()
    {
        if (picked != null) { var f = picked; picked = null; return Task.FromResult(PickedFile.Create(f)); }
        return (picker = new()).Task;
    }

    Task<T> Ask<T>(string text, string[] buttons, Func<string, object> answer)
    {
        var done = new TaskCompletionSource<T>();
        // For a prompt or a sheet any text is taken, named button or not: answering Hi to a prompt
        // whose buttons are OK and Cancel gives Hi, unlike a phone, where only a button ends the
        // dialog.
        dialogs.Add(new(text, buttons.Where(b => b != null).ToArray(), t => answer(t) is var r && (r != null || typeof(T) == typeof(string)) && done.TrySetResult((T)r)));
        return done.Task;
    }

    /// <summary>Runs one command, lets the work it queued run, and returns the screen as printed.</summary>
    public string Run(string command)
    {
        var parts = command.Trim().Split(' ', 2);
        var arg = parts.Length > 1 ? parts[1] : "";
        if (parts[0] == "quit") { Stop(); return ""; }
        string error;
        try { error = Do(parts[0], arg); }
        catch (Exception e) { error = $"{e.GetType().Name}: {e.Message}"; }
        if (parts[0] != "wait") ui.Pump(300, 5000);
        return (error == null ? "" : $"! {error}\n") + Screen();
    }

    string Do(string verb, string arg)
    {
        switch (verb)
        {
            case "screen": return null;
            case "wait": ui.Pump(int.MaxValue, (int)(double.Parse(arg) * 1000)); return null;
            case "back":
                var modal = Window.Navigation.ModalStack.LastOrDefault();
                // With no modal open, back goes to the window's page as the hardware back button
                // would; an open modal that does not handle it is popped.
                if (modal == null) Window.Page.SendBackButtonPressed();
                else if (!modal.SendBackButtonPressed()) _ = Window.Navigation.PopModalAsync();
                return null;
            case "answer":
                if (dialogs.Count == 0) return "no dialog";
                if (!dialogs[0].Answer(arg)) return $"no button {arg}";
                dialogs.RemoveAt(0);
                return null;
            case "pick":
                if (picker == null) picked = arg;
                else { picker.TrySetResult(PickedFile.Create(arg)); picker = null; }
                return null;
            case "tab":
                var tabs = (Window.Navigation.ModalStack.LastOrDefault() ?? Window.Page) is NavigationPage n ? n.CurrentPage as TabbedPage : null;
                if (tabs == null) return "no tabs";
                tabs.CurrentPage = tabs.Children[int.Parse(arg)];
                return null;
        }
        var words = arg.Split(' ', 2);
        var target = verb == "tap" ? Find(arg) : int.TryParse(words[0], out var i) && i >= 0 && i < shown.Count ? shown[i] : null;
        if (target == null) return $"no element {arg}";
        if (target is VisualElement { IsEnabled: false }) return $"{arg} is disabled";
        switch (verb, target)
        {
            case ("tap", _): return Tap(target);
            case ("type", InputView input): input.Text = words.Length > 1 ? words[1] : ""; return null;
            case ("search", SearchBar bar): ((ISearchBarController)bar).OnSearchButtonPressed(); return null;
            case ("slide", Slider slider): slider.Value = double.Parse(words[1]); return null;
        }
        return verb is "type" or "search" or "slide" ? $"cannot {verb} {words[0]}" : $"unknown command {verb}";
    }

    object Find(string what)
    {
        if (int.TryParse(what, out var i)) return i >= 0 && i < shown.Count ? shown[i] : null;
        Screen();
        var texts = shown.Select(Text).ToList();
        var at = texts.FindIndex(t => t == what);
        if (at < 0) at = texts.FindIndex(t => t?.Contains(what) == true);
        return at < 0 ? null : shown[at];
    }

    static readonly MethodInfo sendTapped = typeof(TapGestureRecognizer).GetMethod("SendTapped", BindingFlags.NonPublic | BindingFlags.Instance);

    string Tap(object target)
    {
        if (target is Row row) { row.List.NotifyRowTapped(row.Index, row.Cell); return null; }
        if (target is IButtonController button) { button.SendClicked(); return null; }
        for (var e = target as Element; e != null; e = e.Parent)
        {
            if (e is View v && v.GestureRecognizers.OfType<TapGestureRecognizer>().ToList() is { Count: > 0 } taps)
            {
                // Taps reach the app through the recognizer's non-public SendTapped method, called
                // by reflection with null in place of touch data.
                foreach (var tap in taps) sendTapped.Invoke(tap, [v, null]);
                return null;
            }
            if (e is Cell cell && shown.OfType<Row>().FirstOrDefault(r => r.Cell == cell) is { } r) return Tap(r);
        }
        return "nothing to tap there";
    }

    /// <summary>The screen: the top page, each visible element with its index, x:Name and text, and an open dialog.</summary>
    public string Screen()
    {
        var sb = new StringBuilder();
        shown.Clear();
        names.Clear();
        Page page = Window.Navigation.ModalStack.LastOrDefault() ?? Window.Page;
        bool inNavigation = false;
        while (page != null)
        {
            if (page is NavigationPage n)
            {
                page = n.CurrentPage;
                inNavigation = NavigationPage.GetHasNavigationBar(page);
                continue;
            }
            sb.Append($"== {page.GetType().Name} \"{Clean(page.Title)}\"");
            if (page is TabbedPage t)
                sb.Append(" tabs: " + string.Join(", ", t.Children.Select((c, i) => $"{i} {Clean(c.Title)}{(c == t.CurrentPage ? "*" : "")}")));
            sb.AppendLine();
            Names(page);
            int from = shown.Count;
            if (inNavigation && NavigationPage.GetTitleView(page) is { } bar) Walk(bar, null);
            inNavigation = false;
            if (page is ContentPage c && c.Content != null) Walk(c.Content, null);
            for (int i = from; i < shown.Count; i++) sb.AppendLine(Line(i));
            page = (page as TabbedPage)?.CurrentPage;
        }
        if (dialogs.Count > 0) sb.AppendLine($"! {dialogs[0].Text} " + string.Join(" ", dialogs[0].Buttons.Select(b => $"[{b}]")));
        if (picker != null) sb.AppendLine("! picker: pick FILE");
        return sb.ToString();
    }

    void Names(Element e)
    {
        for (var type = e.GetType(); type.Assembly != typeof(View).Assembly; type = type.BaseType)
            foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                if (typeof(Element).IsAssignableFrom(f.FieldType) && f.GetValue(e) is Element value) names.TryAdd(value, f.Name);
    }

    // Lists a visible element and its children, leaving out icons (text of private-use glyphs only) that can't be tapped;
    // inside a list row only what can be tapped or typed in gets a line of its own; a row listed the first time has appeared.
    void Walk(Element e, List<string> row)
    {
        if (e is VisualElement { IsVisible: false } or VisualElement { Opacity: 0 } or VisualElement { Scale: 0 }) return;
        Names(e);
        if (e is ListView list)
        {
            for (int i = 0; i < list.TemplatedItems.Count; i++)
            {
                var cell = list.TemplatedItems[i];
                // A cell is told it appears the first time it is listed, for every row whatever
                // its place, unlike a phone, which tells only rows scrolled into view.
                if (appeared.Add(cell)) list.SendCellAppearing(cell);
                var texts = new List<string>();
                var r = new Row(list, i, cell);
                shown.Add(r);
                if (cell is TextCell tc) texts.AddRange([tc.Text, tc.Detail]);
                if (cell is ViewCell vc && vc.View != null) Walk(vc.View, texts);
                r.Text = string.Join(" | ", texts.Where(x => !string.IsNullOrEmpty(x)));
            }
            return;
        }
        var text = Text(e);
        bool readable = text?.Any(c => c is < '\ue000' or > '\uf8ff') == true;
        bool active = e is IButtonController or InputView or Slider || (e is View v && v.GestureRecognizers.OfType<TapGestureRecognizer>().Any());
        if (row != null && !active) { if (readable) row.Add(text); }
        else if (active || readable) shown.Add(e);
        foreach (var child in ((IVisualTreeElement)e).GetVisualChildren().OfType<Element>()) Walk(child, row);
    }

    string Line(int i)
    {
        var e = shown[i];
        var name = e is Element el && names.TryGetValue(el, out var n) ? " " + n : "";
        var text = Text(e);
        return $"{i} {(e is Row ? "Row" : e.GetType().Name)}{name}{(text == null ? "" : $" \"{Clean(text)}\"")}{(e is VisualElement { IsEnabled: false } ? " off" : "")}";
    }

    static string Text(object e) => e switch
    {
        Label l => l.FormattedText != null ? string.Concat(l.FormattedText.Spans.Select(s => s.Text)) : l.Text,
        Button b => b.Text,
        InputView i => string.IsNullOrEmpty(i.Text) ? $"({i.Placeholder})" : i.Text,
        Slider s => s.Value.ToString(System.Globalization.CultureInfo.InvariantCulture),
        Image { Source: UriImageSource u } => u.Uri?.ToString(),
        Row r => r.Text,
        PieChart p => string.Join(" | ", p.Series?.Select(x => $"{x.Name} {string.Join(" ", x.Values?.Cast<object>() ?? [])}")
            .Prepend((p.Title as LabelVisual)?.Text).Where(x => x != null) ?? []),
        _ => null,
    };

    static string Clean(string s) => s == null ? "" : string.Concat(s.Select(c => c is >= '\ue000' and <= '\uf8ff' ? $"<{(int)c:x}>" : c == '\n' ? "\\n" : c.ToString()));
}

// Keeps what the app and its stand-ins print outside the pages, and passes it on.
class Tee(TextWriter output) : TextWriter
{
    readonly StringBuilder line = new();
    public readonly TextWriter Out = output;
    public readonly List<string> Lines = [];
    public override Encoding Encoding => Out.Encoding;

    public override void Write(char c) => Write(c.ToString());
    public override void Write(string s)
    {
        lock (Lines)
        {
            Out.Write(s);
            foreach (var c in s ?? "")
                if (c == '\n') { Lines.Add(line.ToString().TrimEnd('\r')); line.Clear(); }
                else line.Append(c);
        }
    }
    public override void WriteLine(string s) => Write(s + "\n");
}

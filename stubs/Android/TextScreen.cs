// Stand-in for the phone's screen and touch (what Xamarin.Forms' Android renderers and Android's view system
// do on a device): the current page is drawn as text, every element a user can act on gets a number, and
// tap / type / pick / back act on those numbers. Used by the console start and by the tests.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Threading;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android;

public static class TextScreen
{
    /// <summary>How long the main thread must have had no new work before the screen counts as idle.</summary>
    public static int QuietMs = 150;

    /// <summary>Receives exceptions thrown by main-thread work items; tests replace it.</summary>
    public static Action<Exception> OnCrash = e => { Console.Error.WriteLine("crash: " + e); Environment.Exit(1); };

    const string Usage = "commands: tap N | type N text | pick N index | back | quit";

    /// <summary>One numbered element of the last Render: its line (without "[N] ") and what it does.</summary>
    sealed record Act(string Text, int LineIndex, Action Tap, Action<string> Type, Action<int> Pick);

    /// <summary>A mistake in a command (no such element, wrong kind of element).</summary>
    sealed class UsageException(string message) : InvalidOperationException(message);

    static volatile List<Act> acts = new List<Act>();
    // Used on the main thread only:
    static readonly List<object> alerts = new List<object>();   // pending AlertArguments / ActionSheetArguments
    static readonly ConditionalWeakTable<Label, LabelRenderer> renderers = new();
    static readonly ConditionalWeakTable<ListView, Dictionary<object, Cell>> cells = new();
    static readonly object subscriber = new object();
    static bool subscribed;
    static Page shownPage;
    static readonly PropertyInfo PlatformEnabled = typeof(VisualElement).GetProperty("IsPlatformEnabled",
        BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);

    /// <summary>Creates the app on the main thread (replacing any earlier one), shows it and waits until idle.</summary>
    public static void Start(Func<Application> createApp)
    {
        Forms.Init();
        OnMain(() =>
        {
            if (!subscribed)
            {
                MessagingCenter.Subscribe<Page, AlertArguments>(subscriber, Page.AlertSignalName, (_, a) => alerts.Add(a));
                MessagingCenter.Subscribe<Page, ActionSheetArguments>(subscriber, Page.ActionSheetSignalName, (_, a) => alerts.Add(a));
                subscribed = true;
            }
            alerts.Clear();
            acts = new List<Act>();
            shownPage = null;
            var app = createApp();
            if (Application.Current != app) Application.Current = app;
            ShowPages();
        });
        WaitIdle();
    }

    /// <summary>Start, print the screen, then run each command read from input and print the screen again.</summary>
    public static void Run(Func<Application> createApp, TextReader input, TextWriter output)
    {
        Start(createApp);
        output.WriteLine(Render());
        for (string line; (line = input.ReadLine()?.Trim()) != null;)
        {
            if (line.Length == 0) continue;
            var words = Regex.Match(line, @"^(\S+)\s*(\S*)\s?(.*)$").Groups;   // command, number, rest of line
            int Number(int i) => int.TryParse(words[i].Value, out var n) ? n : throw new UsageException(Usage);
            try
            {
                switch (words[1].Value.ToLowerInvariant())
                {
                    case "quit": return;
                    case "tap": Tap(Number(2)); break;
                    case "type": Type(Number(2), words[3].Value); break;
                    case "pick": Pick(Number(2), Number(3)); break;
                    case "back": Back(); break;
                    default: throw new UsageException(Usage);
                }
            }
            catch (UsageException e) { output.WriteLine(e.Message); continue; }
            catch (Exception e) { OnCrash(e); }   // the app's own handler threw: a phone would crash
            output.WriteLine(Render());
        }
    }

    public static void OnMain(Action a) => OnMain<object>(() => { a(); return null; });

    public static T OnMain<T>(Func<T> f)
    {
        MainThread.Start();
        return MainThread.Invoke(f);
    }

    /// <summary>Returns when the main queue is empty, no activity indicator runs on the current page and QuietMs
    /// passed with no new work; gives up after 30 s. On the main thread it returns at once.</summary>
    public static void WaitIdle()
    {
        if (MainThread.IsCurrent) return;
        MainThread.Start();
        NetworkWatch.Start();
        for (var clock = Stopwatch.StartNew(); clock.ElapsedMilliseconds < 30000; Thread.Sleep(10))
        {
            if (!MainThread.IsIdle(out var quiet, out var stamp) || quiet < QuietMs || NetworkWatch.Pending > 0) continue;
            var (changed, busy) = MainThread.Invoke(() => (ShowPages(), IsBusy(FindCurrentPage())), quiet: true);
            if (changed) MainThread.Post(() => { });   // a page was shown: wait a quiet time again
            MainThread.IsIdle(out _, out var after);
            if (!changed && !busy && after == stamp) return;
        }
    }

    /// <summary>
    /// Counts the app's HTTP requests still under way (from HttpClient's diagnostic events), so a
    /// request that shows no activity indicator still keeps the screen busy.
    /// </summary>
    sealed class NetworkWatch : IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object>>
    {
        static int started;
        static int pending;
        public static int Pending => Volatile.Read(ref pending);

        public static void Start()
        {
            if (Interlocked.Exchange(ref started, 1) == 0) DiagnosticListener.AllListeners.Subscribe(new NetworkWatch());
        }

        public void OnNext(DiagnosticListener listener)
        {
            if (listener.Name == "HttpHandlerDiagnosticListener") listener.Subscribe(this);
        }

        public void OnNext(KeyValuePair<string, object> e)
        {
            if (e.Key == "System.Net.Http.HttpRequestOut.Start") Interlocked.Increment(ref pending);
            else if (e.Key == "System.Net.Http.HttpRequestOut.Stop") Interlocked.Decrement(ref pending);
        }

        public void OnCompleted() { }
        public void OnError(Exception error) { }
    }

    /// <summary>The top modal page if any, else the current page of Application.Current.MainPage.</summary>
    public static Page CurrentPage => OnMain(FindCurrentPage);

    static Page FindCurrentPage()
    {
        var main = Application.Current?.MainPage;
        var modals = main?.Navigation.ModalStack;
        return main == null ? null : Top(modals.Count > 0 ? modals[modals.Count - 1] : main);
    }

    static Page Top(Page page) => page is IPageContainer<Page> { CurrentPage: not null } c ? Top(c.CurrentPage) : page;

    static IEnumerable<Page> AllPages(Page page) =>
        new[] { page }.Concat(page is NavigationPage nav ? nav.Navigation.NavigationStack.SelectMany(AllPages) : new Page[0]);

    /// <summary>As a renderer would: marks every page platform-enabled (so Forms' queued page actions and alerts
    /// run) and sends Disappearing/Appearing when the page on screen changes. True when anything changed.</summary>
    static bool ShowPages()
    {
        var main = Application.Current?.MainPage;
        if (main == null) return false;
        bool changed = false;
        foreach (var page in AllPages(main).Concat(main.Navigation.ModalStack.SelectMany(AllPages)).ToList())
            if (!(bool)PlatformEnabled.GetValue(page)) { PlatformEnabled.SetValue(page, true); changed = true; }
        var current = FindCurrentPage();
        if (current == shownPage) return changed;
        shownPage?.SendDisappearing();
        shownPage = current;
        current?.SendAppearing();
        return true;
    }

    static bool IsBusy(Element element) => element != null && !(element is VisualElement { IsVisible: false }) &&
        (element is ActivityIndicator a ? a.IsRunning : Children(element).Any(IsBusy));

    /// <summary>The current screen as text; rebuilds the numbered elements that commands refer to.</summary>
    public static string Render() => OnMain(() =>
    {
        ShowPages();
        var screen = new Screen();
        var page = FindCurrentPage();
        screen.Line(0, "== " + (string.IsNullOrEmpty(page?.Title) ? page?.GetType().Name ?? "(no page)" : page.Title) + " ==");
        if (page != null) screen.Visit(page, 0);
        foreach (var alert in alerts.ToList()) screen.Alert(alert);
        acts = screen.Acts;
        return string.Join(Environment.NewLine, screen.Lines);
    });

    sealed class Screen
    {
        public readonly List<string> Lines = new List<string>();
        public readonly List<Act> Acts = new List<Act>();

        public void Line(int depth, string text) => Lines.Add(new string(' ', 2 * depth) + OneLine(text));

        void Number(int depth, string text, Action tap = null, Action<string> type = null, Action<int> pick = null)
        {
            Acts.Add(new Act(OneLine(text), Lines.Count, tap, type, pick));
            Line(depth, "[" + Acts.Count + "] " + text);
        }

        public void Visit(Element element, int depth)
        {
            if (element is VisualElement { IsVisible: false }) return;
            var view = element as View;
            var tap = view?.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault();
            switch (element)
            {
                case Label label:
                    var text = LabelText(label);
                    if (tap != null) Number(depth, "tap: " + Name(label, text), () => tap.SendTapped(label));
                    else if (text.Length > 0) Line(depth, text);
                    foreach (var span in label.FormattedText?.Spans ?? Enumerable.Empty<Span>())
                        if (span.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault() is { } link)
                            Number(depth, "link: " + span.Text, () => link.SendTapped(label));
                    return;
                case InputView input when input is Entry || input is Editor:
                    var shown = input.Text ?? "";
                    bool password = input is Entry { IsPassword: true };
                    var line = "entry: \"" + (password ? new string('*', shown.Length) : shown) + "\"";
                    if (shown.Length == 0 && !string.IsNullOrEmpty(input.Placeholder)) line += " (" + input.Placeholder + ")";
                    Number(depth, password ? line + " *" : line, type: value => input.Text = value);
                    return;
                case Button button:
                    Number(depth, "button: " + button.Text, () => button.SendClicked());
                    return;
                case Picker picker:
                    var items = picker.Items;
                    var selected = picker.SelectedIndex >= 0 && picker.SelectedIndex < items.Count ? items[picker.SelectedIndex] : picker.Title;
                    Number(depth, "picker: " + selected + " | choices: " + string.Join(", ", items.Select((s, i) => i + ") " + s)),
                        pick: i => picker.SelectedIndex = i >= -1 && i < items.Count ? i : throw new UsageException("no choice " + i));
                    return;
                case ListView list:
                    Rows(list, depth);
                    return;
                case Image image when tap == null:
                    if (image.Source != null) Line(depth, "image: " + SourceText(image.Source));
                    return;
                case WebView web:
                    Line(depth, "web: " + (web.Source is UrlWebViewSource url ? url.Url : web.Source is HtmlWebViewSource ? "(html)" : ""));
                    return;
                case ActivityIndicator busy:
                    if (busy.IsRunning) Line(depth, "(busy)");
                    return;
            }
            if (CheckState(element) is bool isChecked)
            {
                Number(depth, (isChecked ? "[x] " : "[ ] ") + AutomationProperties.GetName(element), () => Toggle(view));
                return;
            }
            if (tap != null) Number(depth++, "tap: " + Name(view, string.Join(" ", LabelTexts(view))), () => tap.SendTapped(view));
            foreach (var child in Children(element).ToList()) Visit(child, depth);
        }

        /// <summary>One row per item, its cell made once from the template and kept for later taps.</summary>
        void Rows(ListView list, int depth)
        {
            var items = list.ItemsSource?.Cast<object>().Where(i => i != null).ToList() ?? new List<object>();
            var cache = cells.GetValue(list, _ => new Dictionary<object, Cell>());
            foreach (var gone in cache.Keys.Except(items).ToList()) cache.Remove(gone);
            for (int i = 0; i < items.Count; i++)
            {
                int index = i;
                if (!cache.TryGetValue(items[i], out var cell)) cache[items[i]] = cell = CreateCell(list, items[i]);
                var text = cell is TextCell t ? Join(" ", t.Text, t.Detail) : string.Join(" ", LabelTexts(cell));
                Number(depth, "row: " + text, () => list.NotifyRowTapped(index, cell));
                if (cell is ViewCell { View: not null } viewCell) Visit(viewCell.View, depth + 1);
            }
        }

        public void Alert(object alert)
        {
            if (alert is AlertArguments a)
            {
                Line(0, "-- alert: " + Join(": ", a.Title, a.Message));
                if (a.Accept != null) Number(0, "alert button: " + a.Accept, () => Close(a, () => a.SetResult(true)));
                if (a.Cancel != null) Number(0, "alert button: " + a.Cancel, () => Close(a, () => a.SetResult(false)));
            }
            else if (alert is ActionSheetArguments sheet)
            {
                Line(0, "-- alert: " + sheet.Title);
                foreach (var text in new[] { sheet.Destruction }.Concat(sheet.Buttons ?? new string[0]).Append(sheet.Cancel).Where(b => b != null))
                    Number(0, "alert button: " + text, () => Close(sheet, () => sheet.SetResult(text)));
            }
        }
    }

    static void Close(object alert, Action setResult)
    {
        alerts.Remove(alert);
        setResult();
    }

    static string Join(string separator, params string[] parts) => string.Join(separator, parts.Where(p => !string.IsNullOrEmpty(p)));

    static string OneLine(string text) => (text ?? "").Replace("\r\n", " ").Replace('\n', ' ').Replace('\r', ' ');

    static string Name(Element element, string fallback) =>
        AutomationProperties.GetName(element) is { Length: > 0 } name ? name :
        !string.IsNullOrEmpty(fallback) ? fallback :
        element is Image { Source: not null } image ? "image: " + SourceText(image.Source) : element.GetType().Name;

    static string SourceText(ImageSource source) => source switch
    {
        FileImageSource file => file.File,
        UriImageSource uri => uri.Uri?.ToString(),
        StreamImageSource => "(stream)",
        FontImageSource font => "glyph " + font.Glyph,
        _ => source.GetType().Name,
    };

    /// <summary>What the screen walks into: layouts' and pages' logical children (content of ContentView,
    /// ScrollView, Frame, ContentPage, templates and presenters included) and a ViewCell's view.</summary>
    static IEnumerable<Element> Children(Element element) =>
        element is ViewCell cell ? new Element[] { cell.View }.Where(v => v != null) :
        element is Layout || element is Page ? element.LogicalChildren : Enumerable.Empty<Element>();

    static IEnumerable<string> LabelTexts(Element element) =>
        element is VisualElement { IsVisible: false } ? Enumerable.Empty<string>() :
        (element is Label label ? new[] { LabelText(label) } : new string[0]).Where(t => t.Length > 0)
            .Concat(Children(element).SelectMany(LabelTexts));

    /// <summary>A label's text as the renderer registered for it (the app's own, if it exports one) draws it.</summary>
    static string LabelText(Label label)
    {
        if (!renderers.TryGetValue(label, out var renderer))
        {
            var type = GetRendererType(label.GetType());
            if (type == null || !typeof(LabelRenderer).IsAssignableFrom(type)) type = typeof(LabelRenderer);
            renderer = (LabelRenderer)Activator.CreateInstance(type, new global::Android.Content.Context());
            renderer.SetElement(label);
            renderers.AddOrUpdate(label, renderer);
        }
        return OneLine(renderer.GetDisplayText());
    }

    static Cell CreateCell(ListView list, object item)
    {
        var template = list.ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, list) : list.ItemTemplate;
        var content = template?.CreateContent();
        var cell = template == null ? list.CreateDefaultCell(item) : content as Cell ?? new ViewCell { View = (View)content };
        cell.Parent = list;
        cell.BindingContext = item;
        return cell;
    }

    /// <summary>The state of a check box: the app's own (a public bool Checked), Forms' CheckBox or a Switch.</summary>
    static bool? CheckState(Element element) =>
        element.GetType().GetProperty("Checked", BindingFlags.Public | BindingFlags.Instance) is { PropertyType: var t } p && t == typeof(bool)
            ? (bool)p.GetValue(element)
            : element is CheckBox box ? box.IsChecked : element is Switch toggle ? toggle.IsToggled : null;

    static void Toggle(View view)
    {
        foreach (var owner in SelfAndDescendants(view))
            if (owner.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault() is { } tap) { tap.SendTapped(owner); return; }
        if (view is CheckBox box) box.IsChecked = !box.IsChecked;
        else if (view is Switch toggle) toggle.IsToggled = !toggle.IsToggled;
    }

    static IEnumerable<View> SelfAndDescendants(View view) =>
        new[] { view }.Concat(Children(view).OfType<View>().SelectMany(SelfAndDescendants));

    static Act Get(int n, Func<Act, bool> can, string cannot)
    {
        var list = acts;
        if (n < 1 || n > list.Count) throw new UsageException("no element [" + n + "] on the screen");
        return can(list[n - 1]) ? list[n - 1] : throw new UsageException("[" + n + "] " + cannot);
    }

    public static void Tap(int n)
    {
        var act = Get(n, a => a.Tap != null, "cannot be tapped; use type N text or pick N index");
        OnMain(act.Tap);
        WaitIdle();
    }

    public static void Type(int n, string text)
    {
        var act = Get(n, a => a.Type != null, "is not a text field");
        OnMain(() => act.Type(text ?? ""));
        WaitIdle();
    }

    public static void Pick(int n, int index)
    {
        var act = Get(n, a => a.Pick != null, "is not a picker");
        OnMain(() => act.Pick(index));
        WaitIdle();
    }

    /// <summary>The phone's back button: cancels a pending alert, else asks the page, else pops its navigation.</summary>
    public static void Back()
    {
        OnMain(() =>
        {
            if (alerts.LastOrDefault() is AlertArguments a) Close(a, () => a.SetResult(false));
            else if (alerts.LastOrDefault() is ActionSheetArguments s) Close(s, () => s.SetResult(s.Cancel));
            else if (FindCurrentPage() is { } page && !page.SendBackButtonPressed() && page.Navigation.NavigationStack.Count > 1)
                page.Navigation.PopAsync();
        });
        WaitIdle();
    }

    /// <summary>Renders; the number of the first element whose line contains text (any case), else -1.</summary>
    public static int Find(string text)
    {
        Render();
        int i = acts.FindIndex(a => a.Text.Contains(text, StringComparison.OrdinalIgnoreCase));
        return i < 0 ? -1 : i + 1;
    }

    /// <summary>Finds and taps; throws with the whole screen when nothing matches.</summary>
    public static void Tap(string text)
    {
        int n = Find(text);
        if (n < 0) throw new InvalidOperationException("nothing to tap with \"" + text + "\" on the screen:" + Environment.NewLine + Render());
        Tap(n);
    }

    /// <summary>Types value into the first entry/editor on or after the first line that contains after.</summary>
    public static void Type(string after, string value)
    {
        var screen = Render();
        var list = acts;
        int from = Array.FindIndex(screen.Split(Environment.NewLine), l => l.Contains(after, StringComparison.OrdinalIgnoreCase));
        int field = from < 0 ? -1 : list.FindIndex(a => a.Type != null && a.LineIndex >= from);
        if (field < 0) throw new InvalidOperationException("no text field after \"" + after + "\" on the screen:" + Environment.NewLine + screen);
        Type(field + 1, value);
    }

    public static bool Shows(string text) => Render().Contains(text, StringComparison.OrdinalIgnoreCase);

    static readonly object scanGate = new object();
    static int scannedAssemblies = -1;
    static List<ExportRendererAttribute> exported = new List<ExportRendererAttribute>();

    /// <summary>The renderer exported with [assembly: ExportRenderer] for the element type or its nearest base type
    /// (loaded assemblies, the entry assembly's registration first); null if none.</summary>
    public static Type GetRendererType(Type elementType)
    {
        lock (scanGate)
        {
            var assemblies = AppDomain.CurrentDomain.GetAssemblies();
            if (assemblies.Length != scannedAssemblies)
            {
                var entry = Assembly.GetEntryAssembly();
                exported = new[] { entry }.Concat(assemblies).Where(a => a != null).Distinct().SelectMany(a =>
                {
                    try { return a.GetCustomAttributes<ExportRendererAttribute>(); }
                    catch (Exception) { return Enumerable.Empty<ExportRendererAttribute>(); }
                }).ToList();
                scannedAssemblies = assemblies.Length;
            }
            for (var type = elementType; type != null; type = type.BaseType)
                if (exported.FirstOrDefault(a => a.ElementType == type) is { } found) return found.RendererType;
            return null;
        }
    }
}

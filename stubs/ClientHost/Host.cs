// Stands in for MAUI's platform (Android, iOS, Windows): shows the app's pages as text and acts on
// them as a user would (tap, type, pick, date, answer an alert, back).
using System.Collections;
using System.Globalization;
using System.Text;
using CommunityToolkit.Maui.Views;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Animations;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Dispatching;

namespace ClientHost;

public sealed class Host
{
    readonly List<string> _alerts = new();
    /// <summary>What every alert is answered with until changed (the `answer` command).</summary>
    public bool Answer = true;
    public Shell Shell = null!;
    IMauiContext _context = null!;

    static Host() => DispatcherProvider.SetCurrent(new LoopDispatcher());

    public static Host Start()
    {
        var host = new Host();
        UiLoop.Instance.Run(host.Boot, () => 0);
        return host;
    }

    void Boot()
    {
        var mauiApp = Cars.MauiProgram.CreateMauiApp(builder =>
        {
            builder.Services.AddSingleton<ITicker>(new NoTicker());
            builder.Services.AddKeyedSingleton<Func<Page, AlertArguments, Task<bool>>>(
                "Microsoft.Maui.Controls.DisplayAlert", (_, _) => OnAlert);
        });
        _context = new MauiContext(mauiApp.Services);
        var app = (Application)mauiApp.Services.GetRequiredService<IApplication>();
        app.PageAppearing += (_, page) => page.Handler ??= new NullHandler(_context);
        var window = (Window)((IApplication)app).CreateWindow(new ActivationState(_context));
        window.Handler = new NullHandler(_context);
        Shell = (Shell)window.Page!;
        Shell.Handler = new NullHandler(_context);
        var content = Shell.CurrentItem.CurrentItem.CurrentItem;
        var root = (Page)((IShellContentController)content).GetOrCreateContent();
        root.Handler ??= new NullHandler(_context);
        ((IPageController)root).SendAppearing();
    }

    Task<bool> OnAlert(Page page, AlertArguments args)
    {
        var answer = args.Accept != null && Answer;
        _alerts.Add($"{args.Title} | {args.Message} -> {(answer ? args.Accept : args.Cancel)}");
        return Task.FromResult(answer);
    }

    /// <summary>The top modal page (a popup) or else the top page of the shell's stack.</summary>
    public Page Page => Shell.Navigation.ModalStack.LastOrDefault() ?? Shell.CurrentPage;

    public T Find<T>(string name) where T : Element => (T)Named(Page, name)!;

    /// <summary>Runs one command line and returns what the screen shows after it.</summary>
    public string Do(string line)
    {
        _alerts.Clear();
        UiLoop.Instance.Errors.Clear();
        UiLoop.Instance.Run(() => Act(line.Split(' ', 3)), () => Shell.Navigation.ModalStack.Count(p => p is ContentPage { Content: Popup }));
        return Show();
    }

    void Act(string[] w)
    {
        switch (w[0])
        {
            case "tap" when w.Length == 3:
                Click(Tap(Item(Named(Page, w[1]) as ItemsView ?? throw Missing(w[1]), int.Parse(w[2])))
                      ?? throw Missing(w[1] + " " + w[2] + " button"));
                break;
            case "tap":
                var target = Named(Page, w[1]) ?? throw Missing(w[1]);
                if (target is CheckBox box) box.IsChecked = !box.IsChecked;
                else Click(Tap(target) ?? throw Missing(w[1] + " button"));
                break;
            case "type":
                ((InputView)(Named(Page, w[1]) ?? throw Missing(w[1]))).Text = w.Length > 2 ? w[2] : "";
                break;
            case "pick":
                ((Picker)(Named(Page, w[1]) ?? throw Missing(w[1]))).SelectedIndex = int.Parse(w[2]);
                break;
            case "date":
                ((DatePicker)(Named(Page, w[1]) ?? throw Missing(w[1]))).Date = DateTime.ParseExact(w[2], "yyyy-MM-dd", CultureInfo.InvariantCulture);
                break;
            case "answer":
                Answer = w[1] == "yes";
                break;
            case "back":
                if (Page is ContentPage { Content: Popup popup }) popup.Close();
                else if (Shell.Navigation.ModalStack.Count > 0) _ = Shell.Navigation.PopModalAsync();
                else _ = Shell.Navigation.PopAsync();
                break;
            default:
                throw new ArgumentException("commands: tap NAME | tap LIST INDEX | type NAME TEXT | pick NAME INDEX | date NAME yyyy-mm-dd | answer yes|no | back | quit");
        }
    }

    static Exception Missing(string what) => new KeyNotFoundException("no " + what);

    static void Click(Button b) { b.SendPressed(); b.SendReleased(); b.SendClicked(); }

    static Button? Tap(Element e) => Walk(e).Prepend(e).OfType<Button>().FirstOrDefault();

    /// <summary>The view a list makes for one item from its template, bound to the item.</summary>
    static View Item(ItemsView list, int index)
    {
        var item = ((IEnumerable)list.ItemsSource).Cast<object>().ElementAt(index);
        return Item(list, item);
    }

    static View Item(ItemsView list, object item)
    {
        var view = (View)list.ItemTemplate.CreateContent();
        view.BindingContext = item;
        view.Parent = list;
        return view;
    }

    static Element? Named(Element root, string name) => Walk(root).FirstOrDefault(e => e.StyleId == name);

    /// <summary>The visible elements under root, lists' items not included.</summary>
    static IEnumerable<Element> Walk(Element root)
    {
        foreach (var child in ((IVisualTreeElement)root).GetVisualChildren().OfType<Element>())
        {
            if (child is VisualElement { IsVisible: false }) continue;
            yield return child;
            if (child is ItemsView) continue;
            foreach (var e in Walk(child)) yield return e;
        }
    }

    public string Show()
    {
        var page = Page;
        var shown = page is ContentPage { Content: Popup popup } ? popup.GetType().FullName + " (popup)" : page.GetType().FullName;
        var sb = new StringBuilder($"== {shown}\n");
        foreach (var a in _alerts) sb.Append("alert: ").Append(a).Append('\n');
        foreach (var e in UiLoop.Instance.Errors) sb.Append("error: ").Append(e).Append('\n');
        var buttons = new List<string>();
        foreach (var e in Walk(page))
        {
            if (e is ItemsView list)
            {
                var i = 0;
                foreach (var item in (IEnumerable?)list.ItemsSource ?? Array.Empty<object>())
                    sb.Append($"{list.StyleId}[{i++}]: {string.Join(" | ", Texts(Item(list, item)))}\n");
                if (i == 0) sb.Append($"{list.StyleId}: (empty)\n");
            }
            else if (e.StyleId != null && Text(e) is string text)
                sb.Append($"{e.StyleId}: {text}{(e is Picker p ? "  [" + string.Join(", ", p.Items) + "]" : "")}\n");
            if (e is Button b)
                buttons.Add(e.StyleId ?? e.Parent?.Parent?.StyleId ?? b.Text ?? "?");
        }
        if (buttons.Count > 0) sb.Append("tap: ").Append(string.Join(", ", buttons)).Append('\n');
        return sb.ToString();
    }

    static IEnumerable<string> Texts(View view)
    {
        foreach (var e in Walk(view).Prepend(view))
        {
            if (e is ItemsView list)
                foreach (var item in (IEnumerable?)list.ItemsSource ?? Array.Empty<object>())
                    yield return "[" + string.Join(" | ", Texts(Item(list, item))) + "]";
            else if (Text(e) is string text && (e.StyleId != null || e is Label)) yield return text;
        }
    }

    static string? Text(Element e) => e switch
    {
        Label l => l.Text ?? "",
        InputView i => i.Text ?? "",
        Picker p => p.SelectedIndex >= 0 && p.SelectedIndex < p.Items.Count ? p.Items[p.SelectedIndex] : "(none)",
        DatePicker d => d.Date?.ToString("yyyy-MM-dd") ?? "",
        CheckBox c => c.IsChecked ? "[x]" : "[ ]",
        _ => null
    };
}

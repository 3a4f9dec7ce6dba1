// The phone stand-in: a console Xamarin.Forms platform that starts App as a device does. It runs
// the main thread, shows pages and alerts, and prints the screen whenever the app is idle.
using BradeNo;
using BradeNo.Interfaces;
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

public class Phone : SynchronizationContext, IPlatformServices, ISystemResourcesProvider, IAppVersionProvider, IDisposable
{
    readonly BlockingCollection<Action> mainQueue = new BlockingCollection<Action>();
    readonly Thread mainThread = Thread.CurrentThread;
    readonly string dbPath;
    int operations;
    App app;

    public AlertArguments Alert { get; private set; }

    public Phone(string serverApiUrl, string dbPath)
    {
        AppConfig.ServerApiUrl = serverApiUrl;
        this.dbPath = dbPath;
        SetSynchronizationContext(this);
        Device.PlatformServices = this;
        DependencyService.RegisterSingleton<ISystemResourcesProvider>(this);
        DependencyService.RegisterSingleton<IAppVersionProvider>(this);
        MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, alert) => Alert = alert);
    }

    public string AppVersion => typeof(App).Assembly.GetName().Version.ToString();

    /// <summary>Creates App on the database file and starts it, as a device does.</summary>
    public string Start()
    {
        return Run(() =>
        {
            app = new App(dbPath);
            app.PropertyChanging += (sender, e) => { if (e.PropertyName == nameof(Application.MainPage)) app.MainPage?.SendDisappearing(); };
            app.PropertyChanged += (sender, e) => { if (e.PropertyName == nameof(Application.MainPage)) Show(app.MainPage); };
            Show(app.MainPage);
            app.SendStart();
        });
    }

    /// <summary>Runs one typed line: tap, tab, gps or resume.</summary>
    public string Do(string line)
    {
        string[] words = line.Trim().Split(new[] { ' ' }, 2);
        string rest = words.Length > 1 ? words[1].Trim() : "";
        switch (words[0])
        {
            case "tap": return Run(() => Tap(rest));
            case "tab": return Run(() => Tab(rest));
            case "gps": return Run(() => Gps(rest.Split(' ')));
            case "resume": return Run(() => { app.SendSleep(); app.SendResume(); });
            default: return "Commands: tap <text>, tab <title>, gps <lat> <long> [accuracy], resume";
        }
    }

    void Tap(string text)
    {
        if (Alert != null)
        {
            var alert = Alert;
            if (text != alert.Accept && text != alert.Cancel)
                throw new ArgumentException("The alert has no button " + text);
            Alert = null;
            alert.SetResult(text == alert.Accept);
            return;
        }
        var button = Visible(app.MainPage).OfType<Button>().FirstOrDefault(b => b.Text == text)
            ?? throw new ArgumentException("No button " + text);
        if (!button.IsEnabled)
            throw new ArgumentException(text + " is disabled");
        button.SendClicked();
    }

    void Tab(string title)
    {
        var tabs = app.MainPage as TabbedPage;
        var page = tabs?.Children.FirstOrDefault(p => p.Title == title) ?? throw new ArgumentException("No tab " + title);
        tabs.CurrentPage.SendDisappearing();
        tabs.CurrentPage = page;
        page.SendAppearing();
    }

    void Gps(string[] values)
    {
        CrossGeolocator.Current.Report(new Position
        {
            Latitude = double.Parse(values[0], CultureInfo.InvariantCulture),
            Longitude = double.Parse(values[1], CultureInfo.InvariantCulture),
            Accuracy = values.Length > 2 ? double.Parse(values[2], CultureInfo.InvariantCulture) : 10
        });
    }

    void Show(Page page)
    {
        foreach (var element in Enumerable.Prepend(page.Descendants(), page).OfType<VisualElement>())
            element.IsPlatformEnabled = true;
        page.SendAppearing();
    }

    // Runs the action on the main thread, then the work it starts until the app is idle: nothing
    // queued, and no async void operation running or one waits for the open alert.
    string Run(Action action)
    {
        Post(_ => action(), null);
        while (true)
        {
            bool settled = operations == 0 || Alert != null;
            if (mainQueue.TryTake(out var work, settled ? 300 : 100))
            {
                try { work(); }
                catch (Exception ex) { Console.WriteLine("Error: " + ex.Message); }
            }
            else if (settled)
                return Screen();
        }
    }

    /// <summary>The visible labels, buttons and entries of the shown page, its tabs and the open alert.</summary>
    public string Screen()
    {
        var screen = new StringBuilder("---- screen ----\n");
        Page page = app.MainPage;
        if (page is TabbedPage tabs)
        {
            screen.AppendLine("tabs: " + string.Join(" | ", tabs.Children.Select(p => p == tabs.CurrentPage ? "[" + p.Title + "]" : p.Title)));
            page = tabs.CurrentPage;
        }
        foreach (var element in Visible(page))
        {
            if (element is Label label && !string.IsNullOrEmpty(label.Text))
                screen.AppendLine("label: " + label.Text);
            else if (element is Button button)
                screen.AppendLine("button: " + button.Text + (button.IsEnabled ? "" : " (disabled)"));
            else if (element is Entry entry)
                screen.AppendLine("entry: " + (string.IsNullOrEmpty(entry.Text) ? entry.Placeholder : entry.Text));
        }
        if (Alert != null)
            screen.AppendLine($"alert: {Alert.Title}: {Alert.Message} [{string.Join("] [", new[] { Alert.Accept, Alert.Cancel }.Where(b => b != null))}]");
        return screen.Append("----------------").ToString();
    }

    static System.Collections.Generic.IEnumerable<Element> Visible(Element element)
    {
        foreach (var child in ((IElementController)element).LogicalChildren)
        {
            if (child is VisualElement visual && !visual.IsVisible)
                continue;
            yield return child;
            foreach (var descendant in Visible(child))
                yield return descendant;
        }
    }

    public void Dispose()
    {
        Run(() => app?.MainPage?.SendDisappearing());
        MessagingCenter.Unsubscribe<Page, AlertArguments>(this, Page.AlertSignalName);
        SetSynchronizationContext(null);
    }

    // The main thread's synchronization context: work posted to it runs in Run's loop.
    public override void Post(SendOrPostCallback d, object state) => mainQueue.Add(() => d(state));
    /// <summary>
    /// SynchronizationContext's own OperationStarted and OperationCompleted do nothing. Here they
    /// count the running async void methods, which Run waits for.
    /// </summary>
    public override void OperationStarted() => Interlocked.Increment(ref operations);
    public override void OperationCompleted() => Interlocked.Decrement(ref operations);

    // Device.PlatformServices
    public bool IsInvokeRequired => Thread.CurrentThread != mainThread;
    public void BeginInvokeOnMainThread(Action action) => mainQueue.Add(action);
    /// <summary>
    /// Creating a ticker throws here, where Xamarin.Forms platforms supply one to drive animations.
    /// </summary>
    public Ticker CreateTicker() => throw new NotSupportedException();
    public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
    public string GetHash(string input) => GetMD5Hash(input);
    public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input)));
    /// <summary>
    /// Every named size is 14 here, where a device platform returns a size for each NamedSize and
    /// element type.
    /// </summary>
    public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => 14;
    public Color GetNamedColor(string name) => Color.Default;
    /// <summary>
    /// The theme is fixed at Light here, where a device platform reports the system setting.
    /// </summary>
    public OSAppTheme RequestedTheme => OSAppTheme.Light;
    /// <summary>
    /// Stream downloads and isolated storage throw here, where device platforms provide them.
    /// </summary>
    public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => throw new NotSupportedException();
    public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();
    public void OpenUriAction(Uri uri) => Console.WriteLine("Browser: " + uri);
    /// <summary>
    /// Device.StartTimer throws here, where a device platform runs the callback at each interval
    /// until it returns false.
    /// </summary>
    public void StartTimer(TimeSpan interval, Func<bool> callback) => throw new NotSupportedException();
    /// <summary>
    /// The platform name is Console here, unlike Android or iOS on a device.
    /// </summary>
    public string RuntimePlatform => "Console";
    public void QuitApplication() { }
    /// <summary>
    /// Measuring returns an empty SizeRequest here, where a device platform measures the native
    /// view.
    /// </summary>
    public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest();

    // ISystemResourcesProvider
    public IResourceDictionary GetSystemResources() => new ResourceDictionary();
}

// Stand-in for an Android phone: gives the app its own data folder and ANDROID_ID, runs the
// main loop, starts activities and services, keeps posted notifications, opened URIs and alerts,
// shows the page on screen as numbered text lines, and takes the user's typed commands:
// tap N, type N TEXT, back, push TITLE | MESSAGE, offline, online, quit.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using Android.App;
using Android.Content;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;
using Application = Xamarin.Forms.Application;
using Button = Xamarin.Forms.Button;

namespace Android
{
    public class AndroidDevice : IDisposable
    {
        public static AndroidDevice Current { get; private set; }

        readonly Assembly app;
        readonly string stateFile;
        readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        readonly List<Running> activities = new List<Running>();
        readonly List<AlertArguments> alerts = new List<AlertArguments>();
        readonly List<(int Id, Notification Notification)> notifications = new List<(int, Notification)>();
        readonly List<string> opened = new List<string>();
        readonly List<string> errors = new List<string>();
        readonly ConditionalWeakTable<Button, ButtonRenderer> renderers = new ConditionalWeakTable<Button, ButtonRenderer>();
        readonly ConditionalWeakTable<ScrollView, object> scrollers = new ConditionalWeakTable<ScrollView, object>();
        readonly ConditionalWeakTable<NavigationPage, object> navigators = new ConditionalWeakTable<NavigationPage, object>();
        readonly ConditionalWeakTable<Page, object> platformed = new ConditionalWeakTable<Page, object>();
        Thread mainThread;
        List<Line> lines = new List<Line>();

        /// <param name="app">the app's assembly, holding its activities and services</param>
        /// <param name="folder">the device's storage; the app's data folder is its "app" folder</param>
        public AndroidDevice(Assembly app, string folder)
        {
            this.app = app;
            Directory.CreateDirectory(Path.Combine(folder, "app"));
            AppDataFolder = Path.GetFullPath(Path.Combine(folder, "app"));
            stateFile = Path.Combine(folder, "device.json");
            var state = File.Exists(stateFile)
                ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(stateFile))
                : new Dictionary<string, string> { ["android_id"] = Guid.NewGuid().ToString("N").Substring(0, 16) };
            AndroidId = state["android_id"];
            state.TryGetValue("token", out var token);
            Token = token;
            SaveState();
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", AppDataFolder);
            Plugin.Connectivity.CrossConnectivity.Current.IsConnected = true;
            Firebase.Iid.FirebaseInstanceId.Instance.Token = Token;
            Current = this;
        }

        public string AppDataFolder { get; }
        public string AndroidId { get; }

        /// <summary>
        /// This device's Firebase token; null until Firebase has issued one.
        /// </summary>
        public string Token { get; private set; }

        /// <summary>
        /// The screen as last shown, one numbered line each.
        /// </summary>
        public IReadOnlyList<string> Screen { get; private set; } = new string[0];

        /// <summary>
        /// Where each new screen is written, if anywhere.
        /// </summary>
        public TextWriter Output { get; set; }

        public bool IsInvokeRequired => Thread.CurrentThread != mainThread;

        public bool HasQuit => queue.IsAddingCompleted;

        /// <summary>
        /// Starts the launcher activity, or the named one with the given extras, on a main loop of
        /// its own thread.
        /// </summary>
        public void Start(string activity = null, IDictionary<string, string> extras = null)
        {
            mainThread = new Thread(Loop) { IsBackground = true, Name = "main" };
            Launch(activity, extras);
            mainThread.Start();
        }

        /// <summary>
        /// Runs the device on this thread, reading commands from input, until quit or its end.
        /// </summary>
        public void Run(TextReader input, string activity = null, IDictionary<string, string> extras = null)
        {
            mainThread = Thread.CurrentThread;
            Launch(activity, extras);
            new Thread(() =>
            {
                string command;
                while ((command = input.ReadLine()) != null && !HasQuit)
                {
                    var reply = Command(command);
                    if (reply != null)
                        Output?.WriteLine(reply);
                }
                Quit();
            }) { IsBackground = true }.Start();
            Loop();
        }

        void Launch(string activity, IDictionary<string, string> extras)
        {
            var type = activity == null
                ? app.GetTypes().First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true)
                : app.GetTypes().First(t => t.Name == activity);
            var intent = new Intent(Android.App.Application.Context, type);
            foreach (var extra in extras ?? new Dictionary<string, string>())
                intent.PutExtra(extra.Key, extra.Value);
            StartActivity(intent);
        }

        void Loop()
        {
            SynchronizationContext.SetSynchronizationContext(new MainContext(this));
            foreach (var action in queue.GetConsumingEnumerable())
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    // An exception from the app is recorded and the loop goes on, whereas on
                    // Android an unhandled exception on the main thread ends the app's process.
                    errors.Add(e.GetType().Name + ": " + e.Message);
                    Output?.WriteLine("APP ERROR: " + e);
                }
                if (queue.Count == 0)
                    Refresh();
            }
        }

        public void Post(Action action)
        {
            try
            {
                queue.Add(action);
            }
            catch (InvalidOperationException)
            {
                // The device has quit; nothing runs any more.
            }
        }

        /// <summary>
        /// Runs a function on the main loop and waits for its answer.
        /// </summary>
        public T Invoke<T>(Func<T> function)
        {
            if (!IsInvokeRequired)
                return function();
            var done = new ManualResetEventSlim();
            T result = default;
            Exception error = null;
            Post(() =>
            {
                try { result = function(); }
                catch (Exception e) { error = e; }
                finally { done.Set(); }
            });
            if (!done.Wait(TimeSpan.FromSeconds(30)))
                throw new TimeoutException("The main loop did not answer");
            if (error != null)
                throw new InvalidOperationException(error.Message, error);
            return result;
        }

        /// <summary>
        /// Waits until a shown screen satisfies the condition; false when the time runs out first.
        /// </summary>
        public bool WaitFor(Func<IReadOnlyList<string>, bool> condition, int seconds = 15)
        {
            var end = DateTime.UtcNow.AddSeconds(seconds);
            while (DateTime.UtcNow < end)
            {
                if (condition(Screen))
                    return true;
                Thread.Sleep(50);
            }
            return condition(Screen);
        }

        /// <summary>
        /// Waits until a line of the screen contains the text, and gives that line's number.
        /// </summary>
        public int WaitFor(string text, int seconds = 15)
        {
            if (!WaitFor(screen => screen.Any(l => l.Contains(text)), seconds))
                throw new TimeoutException("Not on the screen: " + text + "\n" + string.Join("\n", Screen));
            return LineOf(text);
        }

        public int LineOf(string text) => int.Parse(Screen.First(l => l.Contains(text)).Trim().Split(' ')[0]);

        public IReadOnlyList<string> Errors => errors;

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => Post(() =>
            {
                if (!callback())
                    timer.Dispose();
            }), null, interval, interval);
        }

        public void Quit() => queue.CompleteAdding();

        public void Dispose()
        {
            Quit();
            if (mainThread != null && mainThread != Thread.CurrentThread)
                mainThread.Join(TimeSpan.FromSeconds(10));
        }

        void SaveState()
        {
            var state = new Dictionary<string, string> { ["android_id"] = AndroidId };
            if (Token != null)
                state["token"] = Token;
            File.WriteAllText(stateFile, JsonConvert.SerializeObject(state));
        }

        // ---- activities, services, notifications ----

        class Running
        {
            public Activity Activity;
            public Application Application;
        }

        Running Top => activities.LastOrDefault();

        public void StartActivity(Intent intent) => Post(() =>
        {
            var previous = Top;
            var cleared = intent.Flags.HasFlag(ActivityFlags.ClearTop) ? activities.FindIndex(a => a.Activity.GetType() == intent.Component) : -1;
            if (cleared >= 0)
                activities.RemoveRange(cleared, activities.Count - cleared);
            else if (previous != null && previous.Activity.GetType().GetCustomAttribute<ActivityAttribute>()?.NoHistory == true)
                activities.Remove(previous);
            (previous?.Application?.MainPage)?.SendDisappearing();
            // LaunchMode is not consulted, so a SingleTask activity is created anew each time
            // instead of being reused through OnNewIntent as on Android.
            var activity = (Activity)Activator.CreateInstance(intent.Component);
            activity.Intent = intent;
            activities.Add(new Running { Activity = activity });
            activity.Create(null);
            // The token is issued at once and synchronously when the first Forms activity starts,
            // whereas Firebase obtains it from its servers some time later.
            if (Token == null && activity is FormsAppCompatActivity)
                IssueToken();
        });

        /// <summary>
        /// Firebase issues this device's token and tells the app's instance id service.
        /// </summary>
        void IssueToken()
        {
            Token = Guid.NewGuid().ToString("N");
            SaveState();
            Firebase.Iid.FirebaseInstanceId.Instance.Token = Token;
            foreach (var service in Services<Firebase.Iid.FirebaseInstanceIdService>("com.google.firebase.INSTANCE_ID_EVENT"))
                service.OnTokenRefresh();
        }

        IEnumerable<T> Services<T>(string action) => app.GetTypes()
            .Where(t => typeof(T).IsAssignableFrom(t) && t.GetCustomAttributes<IntentFilterAttribute>().Any(f => f.Actions.Contains(action)))
            .Select(t => (T)Activator.CreateInstance(t));

        public void LoadApplication(Activity activity, Application application)
        {
            var running = activities.First(a => a.Activity == activity);
            running.Application = application;
            application.PropertyChanging += (s, e) =>
            {
                if (e.PropertyName == nameof(Application.MainPage))
                    application.MainPage?.SendDisappearing();
            };
            application.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(Application.MainPage))
                    Show(application);
            };
            Show(application);
        }

        void Show(Application application)
        {
            if (Top?.Application != application || application.MainPage == null)
                return;
            Application.Current = application;
            if (application.MainPage is NavigationPage navigation && !navigators.TryGetValue(navigation, out _))
            {
                navigators.Add(navigation, null);
                navigation.Pushed += (s, e) =>
                {
                    var stack = navigation.Navigation.NavigationStack;
                    if (stack.Count > 1)
                        stack[stack.Count - 2].SendDisappearing();
                    Appear(e.Page);
                };
                navigation.Popped += (s, e) =>
                {
                    e.Page.SendDisappearing();
                    Appear(navigation.CurrentPage);
                };
                navigation.PoppedToRoot += (s, e) =>
                {
                    foreach (var page in ((PoppedToRootEventArgs)e).PoppedPages)
                        page.SendDisappearing();
                    Appear(navigation.CurrentPage);
                };
            }
            Appear(application.MainPage);
        }

        void Appear(Page page)
        {
            if (!platformed.TryGetValue(page, out _))
            {
                // The page and all that is or comes into it have a platform, so that alerts reach
                // the device and views measure themselves.
                platformed.Add(page, null);
                page.IsPlatformEnabled = true;
                foreach (var element in ((IElementController)page).Descendants().OfType<VisualElement>())
                    element.IsPlatformEnabled = true;
                page.DescendantAdded += (s, e) =>
                {
                    if (e.Element is VisualElement visual)
                        visual.IsPlatformEnabled = true;
                };
            }
            page.SendAppearing();
        }

        public void Post(int id, Notification notification)
        {
            notifications.RemoveAll(n => n.Id == id);
            notifications.Add((id, notification));
        }

        public void ShowAlert(AlertArguments alert) => alerts.Add(alert);

        /// <summary>
        /// The URI is only recorded and shown as an OPENED line; on a phone Xamarin.Forms hands it
        /// to an app that opens it, such as the browser.
        /// </summary>
        public void OpenUri(Uri uri) => opened.Add(uri.ToString());

        // ---- commands ----

        /// <summary>
        /// Carries out one typed command on the main loop; gives a message when it can't.
        /// </summary>
        public string Command(string command) => Invoke(() =>
        {
            var reply = Carry(command);
            Refresh();
            return reply;
        });

        string Carry(string command)
        {
            var words = command.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
                return null;
            switch (words[0])
            {
                case "tap" when words.Length == 2 && int.TryParse(words[1], out var n):
                    return Tap(n);
                case "type" when words.Length >= 2 && int.TryParse(words[1], out var n):
                    if (Find(n)?.Element is InputView input)
                    {
                        var text = words.Length == 3 ? words[2] : "";
                        input.Text = input.MaxLength >= 0 && text.Length > input.MaxLength ? text.Substring(0, input.MaxLength) : text;
                        return null;
                    }
                    return "Line " + n + " is not a text field";
                case "back":
                    Back();
                    return null;
                case "push":
                    var parts = command.Trim().Substring(4).Split('|', 2);
                    var data = new Dictionary<string, string> { ["title"] = parts[0].Trim(), ["message"] = parts.Length > 1 ? parts[1].Trim() : "" };
                    foreach (var service in Services<Firebase.Messaging.FirebaseMessagingService>("com.google.firebase.MESSAGING_EVENT"))
                        service.OnMessageReceived(new Firebase.Messaging.RemoteMessage("firebase", data));
                    return null;
                case "offline":
                case "online":
                    Plugin.Connectivity.CrossConnectivity.Current.IsConnected = words[0] == "online";
                    return null;
                case "quit":
                    Quit();
                    return null;
            }
            return "Commands: tap N, type N TEXT, back, push TITLE | MESSAGE, offline, online, quit";
        }

        Line Find(int n) => n >= 1 && n <= lines.Count ? lines[n - 1] : null;

        string Tap(int n)
        {
            var line = Find(n);
            if (line == null)
                return "There is no line " + n;
            if (alerts.Count > 0 && line.Tap == null)
                return "An alert is open";
            if (line.Tap != null)
            {
                line.Tap();
                return null;
            }
            for (var element = line.Element; element != null; element = element.Parent)
            {
                if (element is Button button && button.IsEnabled)
                {
                    if (renderers.TryGetValue(button, out var renderer))
                    {
                        renderer.Control.DispatchTouch(Views.MotionEventActions.Down);
                        renderer.Control.DispatchTouch(Views.MotionEventActions.Up);
                    }
                    button.SendClicked();
                    return null;
                }
                if (element is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().Any())
                {
                    foreach (var tap in view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList())
                        tap.SendTapped(view);
                    return null;
                }
                if (line.Row != null && element == line.Row.Value.View)
                {
                    line.Row.Value.List.SelectedItem = line.Row.Value.Item;
                    return null;
                }
            }
            return "Nothing to tap on line " + n;
        }

        void Back()
        {
            if (alerts.Count > 0)
            {
                CloseAlert(false);
                return;
            }
            var top = Top;
            if (top?.Application?.MainPage != null && top.Application.MainPage.SendBackButtonPressed())
                return;
            activities.Remove(top);
            top?.Application?.MainPage?.SendDisappearing();
            // Closing the last activity quits the device, where Android returns to the home screen
            // and may keep the app's process alive.
            if (Top == null)
                Quit();
            else if (Top.Application != null)
                Show(Top.Application);
        }

        void CloseAlert(bool result)
        {
            var alert = alerts[0];
            alerts.RemoveAt(0);
            alert.SetResult(result);
        }

        // ---- the screen ----

        class Line
        {
            public string Text;
            public Element Element;
            public Action Tap;
            public (ListView List, object Item, View View)? Row;
        }

        void Refresh()
        {
            var shown = new List<Line>();
            var application = Top?.Application;
            if (application?.MainPage != null)
            {
                var size = Plugin.XamJam.Screen.CrossScreen.Current.Size;
                application.MainPage.Layout(new Rectangle(0, 0, size.Width, size.Height));
                Walk(application.MainPage, shown, "", null);
            }
            if (alerts.Count > 0)
            {
                shown.Add(new Line { Text = "ALERT " + alerts[0].Title + ": " + alerts[0].Message });
                if (alerts[0].Accept != null)
                    shown.Add(new Line { Text = "[" + alerts[0].Accept + "]", Tap = () => CloseAlert(true) });
                if (alerts[0].Cancel != null)
                    shown.Add(new Line { Text = "[" + alerts[0].Cancel + "]", Tap = () => CloseAlert(false) });
            }
            foreach (var (id, notification) in notifications.ToList())
            {
                shown.Add(new Line
                {
                    Text = "NOTIFICATION " + notification.Title + ": " + notification.Text,
                    Tap = () =>
                    {
                        if (notification.AutoCancel)
                            notifications.RemoveAll(x => x.Id == id);
                        if (notification.ContentIntent != null)
                            StartActivity(notification.ContentIntent.Intent);
                    }
                });
            }
            if (opened.Count > 0)
                shown.Add(new Line { Text = "OPENED " + opened[opened.Count - 1] });
            var registration = Token == null ? null : WindowsAzure.Messaging.NotificationHub.RegistrationOf(Token);
            if (registration != null)
                shown.Add(new Line { Text = "PUSH TAGS " + string.Join(", ", registration.Tags) });
            shown.AddRange(errors.Select(e => new Line { Text = "APP ERROR " + e }));

            lines = shown;
            var screen = shown.Select((l, i) => (i + 1).ToString().PadLeft(3) + " " + l.Text).ToList();
            if (!screen.SequenceEqual(Screen))
            {
                Screen = screen;
                Output?.WriteLine("----" + Environment.NewLine + string.Join(Environment.NewLine, screen));
            }
        }

        void Walk(Element element, List<Line> shown, string indent, (ListView, object, View)? row)
        {
            if (element is VisualElement visual && !visual.IsVisible)
                return;
            void Add(string text) => shown.Add(new Line { Text = indent + text.Replace("\r", "").Replace("\n", " / "), Element = element, Row = row });
            switch (element)
            {
                case NavigationPage navigation:
                    if (navigation.CurrentPage != null)
                        Walk(navigation.CurrentPage, shown, indent, row);
                    return;
                case Label label:
                    var text = label.FormattedText?.ToString() ?? label.Text;
                    if (!string.IsNullOrEmpty(text))
                        Add(text);
                    return;
                case Button button:
                    if (!renderers.TryGetValue(button, out _) && Registrar.Registered.GetHandlerForObject<IRegisterable>(button) is ButtonRenderer renderer)
                    {
                        renderers.Add(button, renderer);
                        renderer.SetElement(button);
                    }
                    Add("[" + button.Text + "]");
                    return;
                case InputView input:
                    Add("<" + ((input as Entry)?.Text ?? (input as Editor)?.Text) + ">");
                    return;
                case Image image:
                    if (image.Source != null)
                        Add("image " + SourceOf(image.Source));
                    return;
                case WebView web:
                    Add("web " + ((web.Source as HtmlWebViewSource)?.Html ?? (web.Source as UrlWebViewSource)?.Url));
                    return;
                case ActivityIndicator indicator:
                    if (indicator.IsRunning)
                        Add("(loading)");
                    return;
                case Xamarin.Forms.CarouselView carousel:
                    if (carousel.ItemsSource != null)
                        Add("carousel " + string.Join(" | ", carousel.ItemsSource.Cast<object>()));
                    return;
                case ListView list:
                    foreach (var item in list.ItemsSource ?? new object[0])
                    {
                        var template = list.ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, list) : list.ItemTemplate;
                        if (template?.CreateContent() is ViewCell cell)
                        {
                            cell.BindingContext = item;
                            cell.Parent = list;
                            shown.Add(new Line { Text = indent + "-", Element = cell.View, Row = (list, item, cell.View) });
                            Walk(cell.View, shown, indent + "  ", (list, item, cell.View));
                        }
                    }
                    return;
                case ScrollView scroll:
                    if (!scrollers.TryGetValue(scroll, out _))
                    {
                        scrollers.Add(scroll, null);
                        scroll.ScrollToRequested += (s, e) =>
                        {
                            scroll.SetScrolledPosition(Math.Clamp(e.ScrollX, 0, Math.Max(0, scroll.ContentSize.Width - scroll.Width)),
                                Math.Clamp(e.ScrollY, 0, Math.Max(0, scroll.ContentSize.Height - scroll.Height)));
                            scroll.SendScrollFinished();
                        };
                    }
                    if (scroll.ScrollX > 0 || scroll.ScrollY > 0)
                        Add("(scrolled to " + scroll.ScrollX + ", " + scroll.ScrollY + " of " + scroll.ContentSize.Width + " x " + scroll.ContentSize.Height + ")");
                    break;
            }
            foreach (var child in ((IElementController)element).LogicalChildren.ToList())
                Walk(child, shown, indent, row);
        }

        static string SourceOf(ImageSource source) => source switch
        {
            FileImageSource file => file.File,
            UriImageSource uri => uri.Uri?.ToString(),
            null => "(none)",
            _ => source.ToString()
        };

        class MainContext : SynchronizationContext
        {
            readonly AndroidDevice device;

            public MainContext(AndroidDevice device) => this.device = device;

            public override void Post(SendOrPostCallback d, object state) => device.Post(() => d(state));

            public override void Send(SendOrPostCallback d, object state) => device.Invoke(() => { d(state); return 0; });

            public override SynchronizationContext CreateCopy() => this;
        }
    }
}

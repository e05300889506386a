// Stands in for the Android head and its renderer: a headless Xamarin.Forms platform (main loop, device services, page lifecycle, dialogs, taps) that the host and the tests share.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Switch = Xamarin.Forms.Switch;

namespace ComanderoMovil.Host
{
    /// <summary>
    /// What the Android head and Xamarin.Forms' Android renderer do for the app, without a screen:
    /// one main loop thread (with its SynchronizationContext) on which every UI call, timer, animation
    /// frame and await continuation runs; Device.PlatformServices, Device.Info, the tablet idiom and the
    /// system resources; pages marked platform-enabled as they appear; alerts and action sheets answered
    /// and recorded; and the lookups a person's finger would do (tap, type, pull, back, read the screen).
    /// There is one per process (Xamarin.Forms' state is static): use <see cref="Instance"/>.
    /// Members may be called from any thread; they run their work on the loop and wait for it.
    /// </summary>
    public sealed class HeadlessPlatform
    {
        static readonly object s_gate = new object();
        static HeadlessPlatform s_instance;

        /// <summary>The platform of this process, set up on first use.</summary>
        public static HeadlessPlatform Instance
        {
            get { lock (s_gate) return s_instance ?? (s_instance = new HeadlessPlatform()); }
        }

        // ---- the main loop ------------------------------------------------------------------------

        readonly BlockingCollection<(Action Work, bool Activity)> _queue = new BlockingCollection<(Action, bool)>();
        readonly Thread _thread;
        readonly LoopContext _context;
        readonly Stopwatch _clock = Stopwatch.StartNew();
        readonly object _recordsGate = new object();
        readonly List<AlertArguments> _alerts = new List<AlertArguments>();
        readonly List<ActionSheetArguments> _sheets = new List<ActionSheetArguments>();
        readonly List<Page> _pages = new List<Page>();
        readonly List<Exception> _errors = new List<Exception>();
        readonly List<string> _output = new List<string>();
        readonly List<Page> _trackedPopups = new List<Page>();
        readonly ConditionalWeakTable<NavigationPage, object> _hookedNavigation = new ConditionalWeakTable<NavigationPage, object>();
        int _pendingActivity;      // queued items that count as app work
        int _runningActivity;      // 1 while such an item runs
        int _asyncVoidInFlight;    // async void methods started on the loop and not finished
        int _httpInFlight;         // HttpClient requests on their way
        long _lastActivityMs;
        Application _app;

        HeadlessPlatform()
        {
            _context = new LoopContext(this);
            _thread = new Thread(Loop) { IsBackground = true, Name = "main (headless)" };
            _thread.Start();

            // HttpClient reports each request to the "HttpHandlerDiagnosticListener": count the ones on
            // their way, so WaitIdle also waits for the app's background HTTP work. This machine reaches
            // no network but its own loopback: a request elsewhere fails at once, as on a device offline.
            DiagnosticListener.AllListeners.Subscribe(new Observer<DiagnosticListener>(listener =>
            {
                if (listener.Name == "HttpHandlerDiagnosticListener")
                    listener.Subscribe(new Observer<KeyValuePair<string, object>>(OnHttpEvent), name => true);
            }));

            // What Forms.Init does on Android.
            Device.PlatformServices = new Services(this);
            Device.Info = new TabletInfo();
            Device.SetIdiom(TargetIdiom.Tablet);
            Device.SetFlowDirection(FlowDirection.LeftToRight);
            DependencyService.RegisterSingleton<ISystemResourcesProvider>(new SystemResources());

            // The renderer shows the dialogs a page asks for: here they are printed and answered.
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, args) => OnAlert(args));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName, (page, args) => OnActionSheet(args));
            MessagingCenter.Subscribe<Page, PromptArguments>(this, Page.PromptSignalName, (page, args) => OnPrompt(args));
        }

        void Loop()
        {
            SynchronizationContext.SetSynchronizationContext(_context);
            foreach (var item in _queue.GetConsumingEnumerable())
            {
                if (item.Activity)
                    Interlocked.Exchange(ref _runningActivity, 1);
                try
                {
                    item.Work();
                }
                catch (Exception ex)
                {
                    // On a device an exception that reaches the main loop ends the app; here it is
                    // printed and kept in Errors, and the loop goes on.
                    lock (_recordsGate) _errors.Add(ex);
                    Print("error: " + ex.GetType().Name + ": " + ex.Message);
                    foreach (var frame in (ex.StackTrace ?? "").Split(new[] { "\n" }, StringSplitOptions.RemoveEmptyEntries).Take(4))
                        Print("  " + frame.Trim());
                }
                finally
                {
                    if (item.Activity)
                    {
                        Touch();
                        Interlocked.Exchange(ref _runningActivity, 0);
                        Interlocked.Decrement(ref _pendingActivity);
                    }
                }
            }
        }

        void Touch() => Interlocked.Exchange(ref _lastActivityMs, _clock.ElapsedMilliseconds);

        void OnHttpEvent(KeyValuePair<string, object> e)
        {
            if (e.Key == "System.Net.Http.HttpRequestOut.Start")
            {
                var uri = (e.Value?.GetType().GetProperty("Request")?.GetValue(e.Value) as HttpRequestMessage)?.RequestUri;
                if (uri != null && !uri.IsLoopback)
                {
                    Print("http: " + uri + " refused (only loopback addresses are reachable here)");
                    throw new HttpRequestException("No network here but loopback: " + uri.Host);
                }
                Interlocked.Increment(ref _httpInFlight);
                Touch();
            }
            else if (e.Key == "System.Net.Http.HttpRequestOut.Stop")
            {
                Interlocked.Decrement(ref _httpInFlight);
                Touch();
            }
        }

        sealed class Observer<T> : IObserver<T>
        {
            readonly Action<T> _next;
            public Observer(Action<T> next) { _next = next; }
            public void OnNext(T value) => _next(value);
            public void OnError(Exception error) { }
            public void OnCompleted() { }
        }

        /// <summary>True on the main loop thread.</summary>
        public bool IsMainThread => Thread.CurrentThread == _thread;

        /// <summary>The main loop's SynchronizationContext.</summary>
        public SynchronizationContext MainContext => _context;

        /// <summary>Queues work on the main loop and returns at once.</summary>
        public void Post(Action work) => Post(work, true);

        void Post(Action work, bool activity)
        {
            if (activity)
            {
                Interlocked.Increment(ref _pendingActivity);
                Touch();
            }
            _queue.Add((work, activity));
        }

        /// <summary>How long Run and RunAsync wait for the loop before they give up.</summary>
        public TimeSpan RunTimeout { get; set; } = TimeSpan.FromSeconds(60);

        /// <summary>Runs the work on the main loop and waits for it (inline when already on it).</summary>
        public void Run(Action work) => Run<object>(() => { work(); return null; });

        /// <summary>Runs the function on the main loop and returns its result.</summary>
        public T Run<T>(Func<T> work)
        {
            if (IsMainThread)
                return work();
            return RunAsync(() => Task.FromResult(work()));
        }

        /// <summary>Starts the async work on the main loop and waits until its task ends (its awaits
        /// continue on the loop). Not from the loop itself.</summary>
        public void RunAsync(Func<Task> work) => RunAsync<object>(async () => { await work(); return null; });

        /// <summary>Like RunAsync, with a result.</summary>
        public T RunAsync<T>(Func<Task<T>> work)
        {
            if (IsMainThread)
                throw new InvalidOperationException("RunAsync would wait for the main loop on the main loop.");
            var done = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            Post(() =>
            {
                Task<T> task;
                try { task = work(); }
                catch (Exception ex) { done.TrySetException(ex); return; }
                task.ContinueWith(t =>
                {
                    if (t.IsFaulted) done.TrySetException(t.Exception.InnerExceptions);
                    else if (t.IsCanceled) done.TrySetCanceled();
                    else done.TrySetResult(t.Result);
                }, TaskScheduler.Default);
            });
            if (!((IAsyncResult)done.Task).AsyncWaitHandle.WaitOne(RunTimeout))
                throw new TimeoutException("The main loop did not finish the work within " + RunTimeout + ".");
            return done.Task.GetAwaiter().GetResult();    // rethrows the work's own exception
        }

        /// <summary>
        /// True when nothing is queued on the loop, no async void method started on it is unfinished,
        /// no HttpClient request is on its way, and nothing has happened for <paramref name="quiet"/>
        /// (animation frames and Device.StartTimer ticks do not count).
        /// </summary>
        public bool IsIdle(TimeSpan quiet) =>
            Volatile.Read(ref _pendingActivity) == 0 && Volatile.Read(ref _runningActivity) == 0 &&
            Volatile.Read(ref _asyncVoidInFlight) <= 0 && Volatile.Read(ref _httpInFlight) <= 0 &&
            _clock.ElapsedMilliseconds - Interlocked.Read(ref _lastActivityMs) >= quiet.TotalMilliseconds;

        /// <summary>Waits until the app is idle (see IsIdle, quiet 150 ms by default); false on timeout
        /// (30 s by default).</summary>
        public bool WaitIdle(TimeSpan? timeout = null, TimeSpan? quiet = null)
        {
            var limit = Stopwatch.StartNew();
            var q = quiet ?? TimeSpan.FromMilliseconds(150);
            var t = timeout ?? TimeSpan.FromSeconds(30);
            while (!IsIdle(q))
            {
                if (limit.Elapsed > t)
                    return false;
                Thread.Sleep(10);
            }
            return true;
        }

        /// <summary>Evaluates the condition on the main loop every 20 ms until it holds (true) or the
        /// timeout passes (false).</summary>
        public bool WaitFor(Func<bool> condition, TimeSpan timeout)
        {
            var limit = Stopwatch.StartNew();
            while (true)
            {
                if (Run(condition))
                    return true;
                if (limit.Elapsed > timeout)
                    return false;
                Thread.Sleep(20);
            }
        }

        // ---- the app --------------------------------------------------------------------------------

        /// <summary>The app started last.</summary>
        public Application App => _app;

        /// <summary>
        /// Starts an app as the Android head does: creates it on the main loop, makes it
        /// Application.Current, marks its main page platform-enabled, starts it (SendStart) and shows
        /// the main page (SendAppearing). Can be called again for a new app.
        /// </summary>
        public T StartApp<T>(Func<T> create) where T : Application
        {
            return Run(() =>
            {
                var app = create();
                Application.Current = app;
                _app = app;
                app.PageAppearing += OnPageAppearing;
                app.PageDisappearing += OnPageDisappearing;
                app.PropertyChanged += (s, e) =>
                {
                    if (e.PropertyName == nameof(Application.MainPage) && s == _app)
                        ShowMainPage(_shownMainPage, _app.MainPage);
                };
                lock (_recordsGate) _trackedPopups.Clear();
                _shownMainPage = null;
                app.SendStart();
                ShowMainPage(null, app.MainPage);
                return app;
            });
        }

        Page _shownMainPage;

        void ShowMainPage(Page old, Page page)
        {
            if (old == page)
                return;
            old?.SendDisappearing();
            _shownMainPage = page;
            if (page == null)
                return;
            EnablePage(page);
            page.SendAppearing();
        }

        /// <summary>Marks the page, and the pages it holds, as rendered: its pending dialogs are sent.</summary>
        public void EnablePage(Page page)
        {
            if (page is NavigationPage navigation)
                HookNavigation(navigation);
            if (page is IPageContainer<Page> container && container.CurrentPage != null && container.CurrentPage != page)
                EnablePage(container.CurrentPage);
            if (!page.IsPlatformEnabled)
                s_isPlatformEnabled.SetValue(page, true);
        }

        static readonly PropertyInfo s_isPlatformEnabled = typeof(VisualElement).GetProperty(
            "IsPlatformEnabled", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);

        void HookNavigation(NavigationPage navigation)
        {
            if (_hookedNavigation.TryGetValue(navigation, out _))
                return;
            _hookedNavigation.Add(navigation, null);
            // The renderer makes the page it shows appear and the one it hides disappear.
            navigation.Pushed += (s, e) =>
            {
                var stack = navigation.Navigation.NavigationStack;
                if (stack.Count > 1)
                    stack[stack.Count - 2].SendDisappearing();
                EnablePage(e.Page);
                e.Page.SendAppearing();
            };
            EventHandler<NavigationEventArgs> popped = (s, e) =>
            {
                if (e is PoppedToRootEventArgs toRoot)
                    foreach (var p in toRoot.PoppedPages) p.SendDisappearing();
                else
                    e.Page.SendDisappearing();
                if (navigation.CurrentPage != null)
                {
                    EnablePage(navigation.CurrentPage);
                    navigation.CurrentPage.SendAppearing();
                }
            };
            navigation.Popped += popped;
            navigation.PoppedToRoot += popped;
        }

        void OnPageAppearing(object sender, Page page)
        {
            EnablePage(page);
            if (page is NavigationPage)
                return;
            if (page.Parent is Application && page != (sender as Application)?.MainPage)
                lock (_recordsGate) _trackedPopups.Add(page);
            lock (_recordsGate) _pages.Add(page);
            Print("page: " + page.GetType().Name);
        }

        void OnPageDisappearing(object sender, Page page)
        {
            lock (_recordsGate) _trackedPopups.Remove(page);
        }

        // ---- dialogs --------------------------------------------------------------------------------

        /// <summary>The answer to the next action sheet; null answers with its Cancel. Goes back to
        /// null after each action sheet.</summary>
        public string NextActionSheetChoice { get; set; }

        /// <summary>The answer to the next prompt; null cancels it. Goes back to null after each prompt.</summary>
        public string NextPromptText { get; set; }

        void OnAlert(AlertArguments args)
        {
            lock (_recordsGate) _alerts.Add(args);
            var buttons = args.Accept != null ? args.Accept + "/" + args.Cancel : args.Cancel;
            Print("alert: " + args.Title + ": " + args.Message + " [" + buttons + "]" + (args.Accept != null ? " -> " + args.Accept : ""));
            // Answered as a person would, a moment later: the accept button, else the only one.
            Post(() => args.SetResult(args.Accept != null));
        }

        void OnActionSheet(ActionSheetArguments args)
        {
            lock (_recordsGate) _sheets.Add(args);
            var answer = NextActionSheetChoice ?? args.Cancel;
            NextActionSheetChoice = null;
            var buttons = string.Join("|", (args.Destruction != null ? new[] { args.Destruction } : new string[0]).Concat(args.Buttons ?? new string[0]));
            Print("sheet: " + args.Title + " [" + buttons + "] (" + args.Cancel + ") -> " + (answer ?? "(none)"));
            Post(() => args.SetResult(answer));
        }

        void OnPrompt(PromptArguments args)
        {
            var answer = NextPromptText;
            NextPromptText = null;
            Print("prompt: " + args.Title + ": " + args.Message + " -> " + (answer ?? args.Cancel));
            Post(() => args.SetResult(answer));
        }

        // ---- what was seen --------------------------------------------------------------------------

        /// <summary>Where each printed line goes besides Output (the console by default; null for none).</summary>
        public Action<string> Write { get; set; } = Console.WriteLine;

        void Print(string line)
        {
            lock (_recordsGate) _output.Add(line);
            Write?.Invoke(line);
        }

        /// <summary>Every alert shown, oldest first (Title, Message, Accept, Cancel; Result holds the answer).</summary>
        public IReadOnlyList<AlertArguments> Alerts { get { lock (_recordsGate) return _alerts.ToArray(); } }

        /// <summary>Every action sheet shown, oldest first.</summary>
        public IReadOnlyList<ActionSheetArguments> ActionSheets { get { lock (_recordsGate) return _sheets.ToArray(); } }

        /// <summary>Every page (popups too, not NavigationPages) that appeared, oldest first.</summary>
        public IReadOnlyList<Page> PagesSeen { get { lock (_recordsGate) return _pages.ToArray(); } }

        /// <summary>Exceptions that reached the main loop unhandled.</summary>
        public IReadOnlyList<Exception> Errors { get { lock (_recordsGate) return _errors.ToArray(); } }

        /// <summary>Every line printed (pages, alerts, sheets, errors, the payment stand-in's lines).</summary>
        public IReadOnlyList<string> Output { get { lock (_recordsGate) return _output.ToArray(); } }

        /// <summary>Prints a line as the platform does (and keeps it in Output).</summary>
        public void Log(string line) => Print(line);

        /// <summary>Forgets what was seen (alerts, sheets, pages, errors, output).</summary>
        public void ClearRecords()
        {
            lock (_recordsGate)
            {
                _alerts.Clear(); _sheets.Clear(); _pages.Clear(); _errors.Clear(); _output.Clear();
            }
        }

        // ---- the screen -----------------------------------------------------------------------------

        /// <summary>The page on top: the top popup when one is open, else the top modal page, else
        /// the current page of the main page's navigation.</summary>
        public Page TopPage => Run(() =>
        {
            var popup = Popups().LastOrDefault();
            if (popup != null)
                return popup;
            var main = Application.Current?.MainPage;
            if (main == null)
                return null;
            var modal = main.Navigation.ModalStack.LastOrDefault();
            return Innermost(modal ?? main);
        });

        static Page Innermost(Page page)
        {
            while (true)
            {
                if (page is FlyoutPage flyout && flyout.Detail != null) page = flyout.Detail;
                else if (page is IPageContainer<Page> container && container.CurrentPage != null && container.CurrentPage != page) page = container.CurrentPage;
                else return page;
            }
        }

        /// <summary>The popups on screen, bottom first (the popup library's stack when it is loaded).</summary>
        public IReadOnlyList<Page> Popups()
        {
            return Run(() =>
            {
                var instance = PopupNavigation();
                var stack = instance?.GetType().GetProperty("PopupStack")?.GetValue(instance) as IEnumerable;
                if (stack != null)
                    return (IReadOnlyList<Page>)stack.OfType<Page>().ToList();
                lock (_recordsGate) return _trackedPopups.ToList();
            });
        }

        /// <summary>The element with this x:Name (or StyleId/AutomationId) on the top page, or null.</summary>
        public Element Find(string name) => Run(() => Find(TopPage, name));

        static Element Find(Page page, string name)
        {
            if (page == null)
                return null;
            Element found = null;
            try { found = page.FindByName(name) as Element; } catch (Exception) { }
            return found ?? Walk(page, false).FirstOrDefault(e => e.StyleId == name || e.AutomationId == name);
        }

        /// <summary>The element and its descendants in the logical tree, depth first; with visibleOnly,
        /// hidden elements and what they hold are left out.</summary>
        public static IEnumerable<Element> Walk(Element root, bool visibleOnly)
        {
            if (root == null || (visibleOnly && root is VisualElement v && !v.IsVisible))
                yield break;
            yield return root;
            var children = ((IElementController)root).LogicalChildren.ToList();
            if (root is ListView list)    // the renderer realizes the list's cells
                children = children.Union(list.TemplatedItems.Cast<Element>()).ToList();
            foreach (var child in children)
                foreach (var e in Walk(child, visibleOnly))
                    yield return e;
        }

        /// <summary>
        /// Taps, as a finger would, the element with this x:Name or else the first visible Label or
        /// Button whose text is (or, failing that, contains) this text: its nearest tappable ancestor
        /// is tapped (a Button is clicked; a view with a TapGestureRecognizer, such as TapAnimationGrid
        /// or the InputKit CheckBox, gets the tap; else a Command is run). A toolbar item of that text
        /// is activated. Throws when nothing matches.
        /// </summary>
        public void Tap(string nameOrText)
        {
            Run(() =>
            {
                var page = TopPage ?? throw new InvalidOperationException("No page is shown.");
                var target = Find(page, nameOrText);
                if (target == null)
                {
                    var texts = Walk(page, true).Where(e => e is Label || e is Button).ToList();
                    target = texts.FirstOrDefault(e => string.Equals(TextOf(e)?.Trim(), nameOrText, StringComparison.OrdinalIgnoreCase))
                          ?? texts.FirstOrDefault(e => TextOf(e)?.IndexOf(nameOrText, StringComparison.OrdinalIgnoreCase) >= 0);
                }
                if (target == null)
                {
                    var item = page.ToolbarItems.FirstOrDefault(t => t.Text != null && t.Text.IndexOf(nameOrText, StringComparison.OrdinalIgnoreCase) >= 0);
                    if (item == null)
                        throw new ArgumentException("Nothing named or reading '" + nameOrText + "' on " + page.GetType().Name + ".");
                    ((IMenuItemController)item).Activate();
                    return;
                }
                EnsureShown(target);
                for (var e = target; e != null && !(e is Page); e = e.Parent)
                    if (TryTap(e))
                        return;
                throw new ArgumentException("'" + nameOrText + "' (" + target.GetType().Name + ") has nothing tappable.");
            });
        }

        /// <summary>Pulls down, as a finger would, the pull-to-refresh control with this x:Name on the
        /// top page (its StartRefreshing). Throws when it is missing, hidden or pulls nothing.</summary>
        public void Pull(string name)
        {
            Run(() =>
            {
                var element = Find(TopPage, name) ?? throw new ArgumentException("Nothing named '" + name + "' on the top page.");
                EnsureShown(element);
                var start = element.GetType().GetMethod("StartRefreshing", BindingFlags.Public | BindingFlags.Instance, null, Type.EmptyTypes, null)
                    ?? throw new ArgumentException(Describe(element) + " can't be pulled.");
                start.Invoke(element, null);
            });
        }

        static bool TryTap(Element element)
        {
            if (element is VisualElement visual && !visual.IsEnabled)
                throw new InvalidOperationException(Describe(element) + " is disabled.");
            switch (element)
            {
                case Button button:
                    button.SendClicked();    // runs its Command (with CommandParameter) and Clicked
                    return true;
                case Switch toggle:
                    toggle.IsToggled = !toggle.IsToggled;
                    return true;
                case Xamarin.Forms.CheckBox box:
                    box.IsChecked = !box.IsChecked;
                    return true;
            }
            if (element is View view)
            {
                var taps = view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList();
                var single = taps.Where(t => t.NumberOfTapsRequired <= 1).ToList();
                foreach (var tap in single.Count > 0 ? single : taps)
                    tap.SendTapped(view);
                if (taps.Count > 0)
                    return true;
            }
            var clicked = element.GetType().GetMethod("SendClicked", BindingFlags.Public | BindingFlags.Instance, null, Type.EmptyTypes, null);
            if (clicked != null)
            {
                clicked.Invoke(element, null);
                return true;
            }
            if (element.GetType().GetProperty("Command")?.GetValue(element) is ICommand command)
            {
                var parameter = element.GetType().GetProperty("CommandParameter")?.GetValue(element);
                if (command.CanExecute(parameter))
                    command.Execute(parameter);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Types into the element with this x:Name: an Entry/Editor/SearchBar's Text; a numeric
        /// control's Value (Slider, Stepper, SfNumericUpDown...); a Switch or CheckBox (true/false);
        /// a Picker's item of that text (or index). Throws when it is missing or takes no text.
        /// </summary>
        public void Set(string name, string text)
        {
            Run(() =>
            {
                var element = Find(TopPage, name) ?? throw new ArgumentException("Nothing named '" + name + "' on the top page.");
                EnsureShown(element);
                if (element is VisualElement visual && !visual.IsEnabled || element is InputView readOnly && readOnly.IsReadOnly)
                    throw new InvalidOperationException(Describe(element) + " takes no input (disabled or read-only).");
                switch (element)
                {
                    case InputView input: input.Text = text; return;
                    case Switch toggle: toggle.IsToggled = ParseBool(text); return;
                    case Xamarin.Forms.CheckBox box: box.IsChecked = ParseBool(text); return;
                    case Picker picker:
                        var items = picker.ItemsSource != null ? picker.ItemsSource.Cast<object>().Select(i => picker.ItemDisplayBinding == null ? i?.ToString() : DisplayOf(picker, i)).ToList() : picker.Items.ToList();
                        var index = items.FindIndex(i => string.Equals(i, text, StringComparison.OrdinalIgnoreCase));
                        picker.SelectedIndex = index >= 0 ? index : int.Parse(text, CultureInfo.InvariantCulture);
                        return;
                }
                foreach (var prop in new[] { "Value", "IsChecked", "IsToggled", "Text" })
                {
                    var p = element.GetType().GetProperty(prop, BindingFlags.Public | BindingFlags.Instance);
                    if (p == null || !p.CanWrite)
                        continue;
                    var type = Nullable.GetUnderlyingType(p.PropertyType) ?? p.PropertyType;
                    object value = type == typeof(string) ? text
                        : type == typeof(bool) ? ParseBool(text)
                        : Convert.ChangeType(double.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture), type, CultureInfo.InvariantCulture);
                    p.SetValue(element, value);
                    return;
                }
                throw new ArgumentException(Describe(element) + " takes no text.");
            });
        }

        static string DisplayOf(Picker picker, object item)
        {
            var probe = new Label { BindingContext = item };
            probe.SetBinding(Label.TextProperty, picker.ItemDisplayBinding);
            return probe.Text;
        }

        static bool ParseBool(string text) =>
            new[] { "true", "1", "yes", "on", "si", "sí" }.Contains(text.Trim().ToLowerInvariant());

        /// <summary>Presses the device's back button: the top popup gets it (and closes unless it
        /// handles it), else the main page (a NavigationPage passes it to its current page, then pops).
        /// False when nothing handled it (on a device the app would go to the background).</summary>
        public bool Back()
        {
            return Run(() =>
            {
                var popup = Popups().LastOrDefault();
                if (popup != null)
                {
                    if (!popup.SendBackButtonPressed())
                    {
                        var navigation = PopupNavigation();
                        var pop = navigation.GetType().GetMethods().First(m => m.Name == "PopAsync");
                        pop.Invoke(navigation, pop.GetParameters().Select(p => p.HasDefaultValue ? p.DefaultValue : true).ToArray());
                    }
                    return true;
                }
                var handled = Application.Current?.MainPage?.SendBackButtonPressed() ?? false;
                if (!handled)
                    Print("back: nothing handled it (the app would go to the background)");
                return handled;
            });
        }

        /// <summary>Rg.Plugins.Popup's PopupNavigation.Instance, when that library is loaded.</summary>
        static object PopupNavigation() =>
            AppDomain.CurrentDomain.GetAssemblies()
                .Select(a => a.GetType("Rg.Plugins.Popup.Services.PopupNavigation", false))
                .FirstOrDefault(t => t != null)
                ?.GetProperty("Instance", BindingFlags.Public | BindingFlags.Static)?.GetValue(null);

        /// <summary>The visible texts of the top page, one line each: the page's type, then labels,
        /// buttons (with "disabled"), entries (name, text, placeholder) and other inputs' values.</summary>
        public IReadOnlyList<string> Texts()
        {
            return Run(() =>
            {
                var page = TopPage;
                var lines = new List<string>();
                if (page == null)
                    return lines;
                lines.Add("top: " + page.GetType().Name + (string.IsNullOrEmpty(page.Title) ? "" : " \"" + page.Title + "\""));
                foreach (var e in Walk(page, true))
                {
                    var name = string.IsNullOrEmpty(e.StyleId) ? "" : " " + e.StyleId;
                    switch (e)
                    {
                        case Label label when !string.IsNullOrEmpty(TextOf(label)):
                            lines.Add("label" + name + ": " + TextOf(label)); break;
                        case Button button:
                            lines.Add("button" + name + ": " + button.Text + (button.IsEnabled ? "" : " (disabled)")); break;
                        case InputView input:
                            var placeholder = (input as Entry)?.Placeholder ?? (input as Editor)?.Placeholder;
                            lines.Add((input is Editor ? "editor" : "entry") + name + ": " + input.Text
                                + (string.IsNullOrEmpty(placeholder) ? "" : " [" + placeholder + "]")
                                + ((input as Entry)?.IsPassword == true ? " (password)" : "")); break;
                        case Switch toggle:
                            lines.Add("switch" + name + ": " + toggle.IsToggled); break;
                        case Picker picker:
                            lines.Add("picker" + name + ": " + (picker.SelectedItem ?? "") + " [" + picker.Title + "]"); break;
                        default:
                            var value = e.GetType().GetProperty("Value", BindingFlags.Public | BindingFlags.Instance);
                            if (value != null && e is View && value.PropertyType.IsPrimitive)
                                lines.Add(e.GetType().Name + name + ": " + value.GetValue(e));
                            break;
                    }
                }
                foreach (var item in page.ToolbarItems)
                    lines.Add("toolbar: " + item.Text);
                return lines;
            });
        }

        /// <summary>A finger reaches only what is on screen: throws when the element or one of its
        /// ancestors is hidden.</summary>
        static void EnsureShown(Element element)
        {
            for (var e = element; e != null; e = e.Parent)
                if (e is VisualElement v && !v.IsVisible)
                    throw new InvalidOperationException(Describe(element) + " is not visible.");
        }

        static string TextOf(Element e) =>
            e is Label label ? (label.Text ?? label.FormattedText?.ToString()) : (e as Button)?.Text;

        static string Describe(Element e) =>
            e.GetType().Name + (string.IsNullOrEmpty(e.StyleId) ? "" : " " + e.StyleId) + (TextOf(e) != null ? " '" + TextOf(e) + "'" : "");

        // ---- what the platform hands to Xamarin.Forms ----------------------------------------------

        sealed class LoopContext : SynchronizationContext
        {
            readonly HeadlessPlatform _platform;
            public LoopContext(HeadlessPlatform platform) { _platform = platform; }
            public override void Post(SendOrPostCallback d, object state) => _platform.Post(() => d(state));
            public override void Send(SendOrPostCallback d, object state) => _platform.Run(() => d(state));
            public override void OperationStarted() { Interlocked.Increment(ref _platform._asyncVoidInFlight); _platform.Touch(); }
            public override void OperationCompleted() { Interlocked.Decrement(ref _platform._asyncVoidInFlight); _platform.Touch(); }
            public override SynchronizationContext CreateCopy() => this;
        }

        /// <summary>Animation frames, about 60 a second, on the main loop.</summary>
        sealed class LoopTicker : Ticker
        {
            readonly HeadlessPlatform _platform;
            Timer _timer;
            int _queued;
            public LoopTicker(HeadlessPlatform platform) { _platform = platform; }

            protected override void EnableTimer()
            {
                if (_timer != null)
                    return;
                _timer = new Timer(_ =>
                {
                    if (Interlocked.Exchange(ref _queued, 1) == 0)
                        _platform.Post(() => { Interlocked.Exchange(ref _queued, 0); SendSignals(); }, false);
                }, null, 0, 16);
            }

            protected override void DisableTimer()
            {
                _timer?.Dispose();
                _timer = null;
            }
        }

        sealed class Services : IPlatformServices
        {
            readonly HeadlessPlatform _platform;
            public Services(HeadlessPlatform platform) { _platform = platform; }

            public bool IsInvokeRequired => !_platform.IsMainThread;
            public string RuntimePlatform => Device.Android;
            public OSAppTheme RequestedTheme => OSAppTheme.Light;

            public void BeginInvokeOnMainThread(Action action) => _platform.Post(action);
            public Ticker CreateTicker() => new LoopTicker(_platform);
            public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

            public string GetHash(string input) => GetMD5Hash(input);
            public string GetMD5Hash(string input)
            {
                using (var md5 = MD5.Create())
                    return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));
            }

            // Android's sizes in dp, as the renderer gives them.
            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
            {
                switch (size)
                {
                    case NamedSize.Micro: return 10;
                    case NamedSize.Small: return 14;
                    case NamedSize.Medium: return 17;
                    case NamedSize.Large: return 22;
                    case NamedSize.Body: return 16;
                    case NamedSize.Caption: return 12;
                    case NamedSize.Header: return 96;
                    case NamedSize.Subtitle: return 16;
                    case NamedSize.Title: return 24;
                    default: return 14;
                }
            }

            public Color GetNamedColor(string name) => Color.Default;

            public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
            {
                using (var client = new HttpClient())
                {
                    var response = await client.GetAsync(uri, cancellationToken).ConfigureAwait(false);
                    response.EnsureSuccessStatusCode();
                    var copy = new MemoryStream();
                    await response.Content.CopyToAsync(copy).ConfigureAwait(false);
                    copy.Position = 0;
                    return copy;
                }
            }

            public IIsolatedStorageFile GetUserStoreForApplication() => new FolderStore();

            public void OpenUriAction(Uri uri) => _platform.Print("open: " + uri);

            public void StartTimer(TimeSpan interval, Func<bool> callback)
            {
                Timer timer = null;
                timer = new Timer(_ => _platform.Post(() =>
                {
                    if (callback())
                        timer.Change(interval, Timeout.InfiniteTimeSpan);
                    else
                        timer.Dispose();
                }, false), null, interval, Timeout.InfiniteTimeSpan);
            }

            public void QuitApplication() => _platform.Print("quit");

            // No renderer measures anything: a view asks for a modest size within its constraints.
            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) =>
                new SizeRequest(new Size(Math.Min(100, widthConstraint), Math.Min(40, heightConstraint)));
        }

        /// <summary>A portrait Android tablet: 800 x 1280 pixels at 1 pixel per dp.</summary>
        sealed class TabletInfo : DeviceInfo
        {
            public TabletInfo() { CurrentOrientation = DeviceOrientation.Portrait; }
            public override Size PixelScreenSize => new Size(800, 1280);
            public override Size ScaledScreenSize => new Size(800, 1280);
            public override double ScalingFactor => 1;
        }

        /// <summary>The theme's text styles, which Application reads as its system resources.</summary>
        sealed class SystemResources : ISystemResourcesProvider
        {
            public IResourceDictionary GetSystemResources()
            {
                var resources = new ResourceDictionary();
                foreach (var key in new[] { Device.Styles.BodyStyleKey, Device.Styles.TitleStyleKey, Device.Styles.SubtitleStyleKey,
                                            Device.Styles.CaptionStyleKey, Device.Styles.ListItemTextStyleKey, Device.Styles.ListItemDetailTextStyleKey })
                    resources[key] = new Style(typeof(Label));
                return resources;
            }
        }

        /// <summary>The app's private storage (image cache): a folder under the temp folder.</summary>
        sealed class FolderStore : IIsolatedStorageFile
        {
            static readonly string Root = Path.Combine(Path.GetTempPath(), "ComanderoMovil.Host.store");
            static string Full(string path) => Path.Combine(Root, path);
            public Task CreateDirectoryAsync(string path) { Directory.CreateDirectory(Full(path)); return Task.CompletedTask; }
            public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));
            public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));
            public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));
            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);
            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Full(path)));
                return Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
            }
        }
    }
}

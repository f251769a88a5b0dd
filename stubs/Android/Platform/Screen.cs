// Stand-in for the phone's screen under the Xamarin.Forms Android platform: instead of drawing the current page and
// passing on touches, it prints the page as numbered lines of text and carries out the user's actions, read one a line
// (tap N, hold N, type N text, pick N item, toggle N, date N 2026-12-31, time N 14:30, back, web N URL, answer TEXT,
// sleep, resume, wait SECONDS, quit). A list row held down shows its context actions; a picker the app focuses opens its
// dialog, as Android's renderers do; both are answered with `answer`. The app runs on one UI thread with its own synchronisation context, as on a phone.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Switch = Xamarin.Forms.Switch;

namespace Bravatec.Stubs
{
    public static class Screen
    {
        public const double Width = Device.ScreenWidth, Height = Device.ScreenHeight;
        static readonly TimeSpan Patience = TimeSpan.FromSeconds(30);
        internal static readonly UiThread Ui = new UiThread();
        static readonly List<string> Notes = new List<string>();
        static readonly List<object> Dialogs = new List<object>();
        static readonly ConditionalWeakTable<Cell, object> AppearedCells = new ConditionalWeakTable<Cell, object>();
        static readonly ConditionalWeakTable<ListView, object> WatchedLists = new ConditionalWeakTable<ListView, object>();
        static List<Page> _shown = new List<Page>();
        static List<object> _targets = new List<object>();

        /// <summary>Runs code on the UI thread (e.g. starting an activity or an app) and waits until the app is idle.</summary>
        public static void Invoke(Action action)
        {
            Ui.Call(() => { action(); return 0; });
            Settle();
        }

        /// <summary>The screen as text, once the app is idle: what happened since the last look, the page, open dialogs.</summary>
        public static string Render()
        {
            string page = Settle();
            string notes;
            lock (Notes) { notes = string.Concat(Notes.Select(n => "* " + n + "\n")); Notes.Clear(); }
            return notes + page;
        }

        /// <summary>Carries out one action as the user would, waits until the app is idle and returns the screen.</summary>
        public static string Do(string action)
        {
            var words = action.Trim().Split(' ', 3);
            string rest = action.Trim().Length > words[0].Length ? action.Trim().Substring(words[0].Length + 1) : "";
            try
            {
                if (words[0] == "push")
                    // The device hands a push message to the app's messaging services: push key=value ... [title=T body=B]
                    Invoke(() =>
                    {
                        var data = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(w => w.Split('=', 2)).ToDictionary(w => w[0], w => w.Length > 1 ? w[1] : "");
                        data.Remove("title", out var title);
                        data.Remove("body", out var body);
                        Android.App.DeviceEvents.Push(data, title, body);
                    });
                else if (words[0] == "token")
                    Invoke(() => Android.App.DeviceEvents.TokenRefresh(rest));
                else if (words[0] == "open")
                    // The user opens the latest notification the device shows (a tap in the notification shade)
                    Invoke(() => { if (!Android.App.DeviceEvents.OpenNotification()) throw new Refused("no notification to open"); });
                else if (words[0] == "wait")
                    Thread.Sleep(TimeSpan.FromSeconds(double.TryParse(rest, NumberStyles.Float, CultureInfo.InvariantCulture, out double seconds) ? seconds : throw new Refused("wait how many seconds?")));
                else
                {
                    var act = Ui.Call(() => Act(words[0], words.Length > 1 ? words[1] : "", words.Length > 2 ? words[2] : "", rest));
                    Ui.Post(_ => act(), null);
                }
            }
            catch (Refused e)
            {
                Note("? " + e.Message);
            }
            return Render();
        }

        /// <summary>Shows the screen, then reads actions a line at a time until "quit" or the end of the input.</summary>
        public static void Run(TextReader input, TextWriter output)
        {
            output.Write(Render());
            for (string line; (line = input.ReadLine()) != null && line.Trim() != "quit";)
            {
                if (line.Trim().Length == 0)
                    continue;
                output.Write("> " + line.Trim() + "\n" + Do(line));
                output.Flush();
            }
        }

        /// <summary>A line for the next look at the screen (an opened URL, a crash).</summary>
        public static void Note(string line)
        {
            lock (Notes) Notes.Add(line);
        }

        internal static bool Asking => Dialogs.Count > 0;

        /// <summary>A new app on the screen: no dialog of an earlier one stays open.</summary>
        internal static void Load(Application application)
        {
            Dialogs.Clear();
            Application.Current = application;
            // A dialog of any page of the app shows, also of one under a modal page or not drawn yet (Xamarin.Forms holds
            // back the dialogs of a page the platform has not taken on); a view the app adds is rendered, ready to scroll and focus.
            TakeOn(application, true);
            application.DescendantAdded += (s, e) => TakeOn(e.Element, false);
            application.ModalPushing += (s, e) => TakeOn(e.Modal, true);
            application.PropertyChanged += (s, e) => { if (e.PropertyName == nameof(Application.MainPage)) DropModals(application); };
            Ui.Post(_ => application.SendStart(), null);
        }

        /// <summary>A new main page is a new root, as on Android: the modal pages over the old one go with it.</summary>
        static void DropModals(Application application)
        {
            var navigation = application.MainPage?.Navigation;
            for (int i = navigation?.ModalStack.Count ?? 0; i > 0; i--)
                navigation.PopModalAsync(false);
        }

        static void TakeOn(Element element, bool withChildren)
        {
            if (element is Page page)
                page.IsPlatformEnabled = true;
            if (element is VisualElement view)
                Views.Render(view);
            if (withChildren)
                foreach (var child in ((IElementController)element).LogicalChildren.ToList())
                    TakeOn(child, true);
        }

        internal static void Attach()
        {
            SystemScreen.Show = Note;
            MessagingCenter.Subscribe<Page, AlertArguments>(Dialogs, Page.AlertSignalName, (p, a) => Dialogs.Add(a));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(Dialogs, Page.ActionSheetSignalName, (p, a) => Dialogs.Add(a));
            MessagingCenter.Subscribe<Page, PromptArguments>(Dialogs, Page.PromptSignalName, (p, a) => Dialogs.Add(a));
        }

        class Refused : Exception
        {
            public Refused(string message) : base(message) { }
        }

        /// <summary>Finds what the action works on (on the UI thread); returns the app's part, which runs as a posted touch.</summary>
        static Action Act(string verb, string number, string text, string rest)
        {
            var app = Application.Current ?? throw new Refused("no app is running");
            switch (verb)
            {
                case "back":
                    var top = app.MainPage.Navigation.ModalStack.LastOrDefault() ?? app.MainPage;
                    return () => { if (!top.SendBackButtonPressed()) Note("back leaves the app"); };
                case "sleep":
                    Android.App.DeviceEvents.InBackground = true;
                    return app.SendSleep;
                case "resume":
                    Android.App.DeviceEvents.InBackground = false;
                    return app.SendResume;
                case "answer":
                    return Answer(rest);
            }
            if (!int.TryParse(number, out int n) || n < 1 || n > _targets.Count)
                throw new Refused($"no line {number} to {verb}");
            object target = _targets[n - 1];
            if (target is VisualElement disabled && !disabled.IsEnabled)
                throw new Refused($"{n} is disabled");
            switch (verb, target)
            {
                case ("tap", ToolbarItem t): return ((IMenuItemController)t).Activate;
                case ("tap", Row r): return () => ((IListViewController)r.List).NotifyRowTapped(r.Index, r.Cell);
                case ("hold", Row r) when r.Cell.HasContextActions: return () => Dialogs.Add(r.Cell);
                case ("tap", SearchBar s): return s.OnSearchButtonPressed;
                case ("tap", Page p): return () => ((MultiPage<Page>)p.Parent).CurrentPage = p;
                case ("tap", Link l): return () => Views.Tap(l.Span.GestureRecognizers, l.Label);
                case ("tap", Browser.Node w): return () => Browser.Submit(w);
                case ("tap", View v) when v is IButtonController || Taps(v.GestureRecognizers): return () => Views.Tap(v);
                case ("type", Entry e): return () => Views.Edit(e, () => e.Text = text);
                case ("type", Editor e): return () => Views.Edit(e, () => e.Text = text);
                case ("type", SearchBar s): return () => Views.Edit(s, () => s.Text = text);
                case ("type", Browser.Node w): return () => Browser.Type(w, text);
                case ("pick", Picker p) when p.Items.Contains(text): return () => Views.Edit(p, () => p.SelectedIndex = p.Items.IndexOf(text));
                case ("toggle", Switch s): return () => s.IsToggled = !s.IsToggled;
                case ("toggle", CheckBox c): return () => c.IsChecked = !c.IsChecked;
                case ("toggle", Browser.Node w): return () => Browser.Toggle(w);
                case ("date", DatePicker d) when DateTime.TryParseExact(text, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var date):
                    return () => Views.Edit(d, () => d.Date = date);
                case ("time", TimePicker t) when TimeSpan.TryParseExact(text, @"h\:mm", CultureInfo.InvariantCulture, out var time):
                    return () => Views.Edit(t, () => t.Time = time);
                case ("web", WebView w): return () => Browser.Navigate(w, text, null);
            }
            throw new Refused($"cannot {verb} {n}" + (verb == "pick" ? $" '{text}'" : ""));
        }

        /// <summary>A picker the app focuses opens its dialog (Android's picker renderers do so on focus).</summary>
        internal static void OpenPicker(VisualElement picker) => Dialogs.Add(picker);

        static Action Answer(string text)
        {
            object dialog = Dialogs.LastOrDefault() ?? throw new Refused("no dialog is open");
            bool Is(string button) => button != null && string.Equals(button.Trim(), text.Trim(), StringComparison.OrdinalIgnoreCase);
            Action close = dialog switch
            {
                Cell c when c.ContextActions.FirstOrDefault(m => Is(m.Text)) is MenuItem m => ((IMenuItemController)m).Activate,
                VisualElement v when Is("Cancel") => () => Views.Edit(v, () => { }),
                Picker p when p.Items.FirstOrDefault(Is) is string item => () => Views.Edit(p, () => p.SelectedIndex = p.Items.IndexOf(item)),
                DatePicker d when DateTime.TryParseExact(text.Trim(), "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var date) => () => Views.Edit(d, () => d.Date = date),
                TimePicker t when TimeSpan.TryParseExact(text.Trim(), @"h\:mm", CultureInfo.InvariantCulture, out var time) => () => Views.Edit(t, () => t.Time = time),
                AlertArguments a when Is(a.Accept) => () => a.SetResult(true),
                AlertArguments a when Is(a.Cancel) => () => a.SetResult(false),
                ActionSheetArguments s when s.Buttons.Append(s.Cancel).Append(s.Destruction).FirstOrDefault(Is) is string b => () => s.SetResult(b),
                PromptArguments p when Is(p.Cancel) => () => p.SetResult(null),
                PromptArguments p => () => p.SetResult(text),
                _ => throw new Refused($"the dialog has no '{text}'"),
            };
            Dialogs.Remove(dialog);
            return close;
        }

        /// <summary>A list on the screen shows the rows its new items make at once, as a phone's next layout pass does, not when the screen is next painted.</summary>
        static void Watch(ListView list)
        {
            if (WatchedLists.TryGetValue(list, out _))
                return;
            WatchedLists.Add(list, null);
            ((ITemplatedItemsView<Cell>)list).TemplatedItems.CollectionChanged += (s, e) => Ui.Post(_ =>
            {
                if (!list.IsVisible)
                    return;
                foreach (var cell in ((ITemplatedItemsView<Cell>)list).TemplatedItems.ToList().Where(c => !AppearedCells.TryGetValue(c, out _)))
                {
                    AppearedCells.Add(cell, null);
                    ((IListViewController)list).SendCellAppearing(cell);
                }
            }, null);
        }

        static bool Taps(IList<IGestureRecognizer> gestures) => gestures.OfType<TapGestureRecognizer>().Any();

        /// <summary>Waits until the app is idle, shows the page (which may start work: appearing, loads), until it stays put.</summary>
        static string Settle()
        {
            string page = null;
            for (int i = 0; i < 10; i++)
            {
                if (!Ui.WaitIdle(Patience))
                    Note($"the app is still busy after {Patience.TotalSeconds} s");
                bool changed = false;
                try
                {
                    page = Ui.Call(() => Paint(out changed), work: false);
                }
                catch (Exception e)
                {
                    Note("crash: " + e);
                    return "";
                }
                if (!changed)
                    break;
            }
            return page;
        }

        static string Paint(out bool changed)
        {
            var painter = new Painter();
            var app = Application.Current;
            changed = false;
            if (app?.MainPage == null)
            {
                _targets = painter.Targets;
                return "(the screen is empty)\n";
            }
            var top = app.MainPage.Navigation.ModalStack.LastOrDefault() ?? app.MainPage;
            var chain = new List<Page> { top };
            while (chain[chain.Count - 1] is IPageContainer<Page> container && container.CurrentPage != null)
                chain.Add(container.CurrentPage);
            foreach (var gone in _shown.Except(chain).Reverse().ToList())
                Ui.Post(_ => gone.SendDisappearing(), null);
            foreach (var page in chain)
                page.IsPlatformEnabled = true;
            foreach (var page in chain.Except(_shown).ToList())
            {
                Ui.Post(_ => page.SendAppearing(), null);
                changed = true;
            }
            _shown = chain;
            top.Layout(new Rectangle(0, 0, Width, Height));

            var leaf = chain[chain.Count - 1];
            painter.Text.Append($"== {leaf.Title} == ({leaf.GetType().Name})\n");
            foreach (var tabs in chain.OfType<MultiPage<Page>>())
                foreach (var child in tabs.Children)
                    painter.Line(0, $"tab {Q(child.Title)}{(child == tabs.CurrentPage ? " *" : "")} (tap)", child);
            foreach (var item in chain.SelectMany(p => p.ToolbarItems))
                painter.Line(0, $"toolbar {Q(item.Text)} (tap)", item);
            painter.Walk(leaf, 0);
            if (leaf is SlideOverKit.MenuContainerPage slide && slide.SlideMenu != null && slide.SlideMenu.IsShown)
            {
                // The slide-out menu is drawn over the page while it is open.
                painter.Text.Append("-- slide menu\n");
                slide.SlideMenu.Layout(new Rectangle(0, 0, Width, Height));
                painter.Walk(slide.SlideMenu, 0);
            }
            foreach (var dialog in Dialogs)
                painter.Text.Append(dialog switch
                {
                    AlertArguments a => $"-- alert {Q(a.Title)} {Q(a.Message)} [{string.Join(" | ", new[] { a.Accept, a.Cancel }.Where(b => b != null))}]\n",
                    ActionSheetArguments s => $"-- action sheet {Q(s.Title)} [{string.Join(" | ", s.Buttons.Append(s.Destruction).Append(s.Cancel).Where(b => b != null))}]\n",
                    PromptArguments p => $"-- prompt {Q(p.Title)} {Q(p.Message)} ({p.Placeholder}) [{p.Accept} | {p.Cancel}]\n",
                    Cell c => $"-- context actions [{string.Join(" | ", c.ContextActions.Select(m => m.Text))}]\n",
                    Picker p => $"-- picker {Q(p.Title)} [{string.Join(" | ", p.Items)} | Cancel]\n",
                    DatePicker d => $"-- date picker {d.Date:yyyy-MM-dd} [a date | Cancel]\n",
                    TimePicker t => $"-- time picker {t.Time:hh\\:mm} [a time | Cancel]\n",
                    _ => "",
                });
            _targets = painter.Targets;
            changed |= painter.Changed;
            return painter.Text.ToString();
        }

        internal static string Q(string text) => "\"" + text?.Replace("\n", "\\n") + "\"";

        internal static string Input(string text, string placeholder, bool password) =>
            string.IsNullOrEmpty(text) ? $"({placeholder})" : Q(password ? new string('*', text.Length) : text);

        record Row(ListView List, int Index, Cell Cell);

        record Link(Label Label, Span Span);

        internal class Painter
        {
            public readonly StringBuilder Text = new StringBuilder();
            public readonly List<object> Targets = new List<object>();
            public bool Changed;

            public void Line(int depth, string line, object target)
            {
                Targets.Add(target);
                Text.Append($"{Targets.Count}{new string(' ', 1 + 2 * depth)}{line}\n");
            }

            /// <summary>One line per visible element, depth-first; containers only when they take a tap.</summary>
            public void Walk(Element element, int depth)
            {
                if (element is VisualElement visual)
                {
                    if (!visual.IsVisible)
                        return;
                    visual.IsPlatformEnabled = true;
                    Views.Render(visual);
                }
                bool tap = element is View view && Taps(view.GestureRecognizers);
                string line = element switch
                {
                    Label l => "label " + Q(l.FormattedText?.ToString() ?? l.Text),
                    Button b => "button " + Q(b.Text),
                    ImageButton b => "imagebutton " + Source(b.Source),
                    Entry e => "entry " + Input(e.Text, e.Placeholder, e.IsPassword),
                    Editor e => "editor " + Input(e.Text, e.Placeholder, false),
                    SearchBar s => "search " + Input(s.Text, s.Placeholder, false),
                    Picker p => $"picker {Q(p.Title)} = {Q(p.SelectedIndex >= 0 ? p.Items[p.SelectedIndex] : null)} [{string.Join(" | ", p.Items)}]",
                    DatePicker d => "date " + d.Date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
                    TimePicker t => "time " + t.Time.ToString(@"hh\:mm", CultureInfo.InvariantCulture),
                    Switch s => "switch " + (s.IsToggled ? "on" : "off"),
                    CheckBox c => "checkbox " + (c.IsChecked ? "on" : "off"),
                    Image i => "image " + Source(i.Source),
                    ActivityIndicator a => a.IsRunning ? "busy" : null,
                    ListView _ => "list",
                    WebView w => "web " + Browser.Url(w),
                    _ => tap ? "area" : null,
                };
                if (line != null)
                    Line(depth, line + (tap || element is Button || element is ImageButton || element is SearchBar ? " (tap)" : ""), element);
                int inner = line != null ? depth + 1 : depth;
                switch (element)
                {
                    case ListView list:
                        Watch(list);
                        var cells = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
                        for (int i = 0; i < cells.Count; i++)
                        {
                            var cell = cells[i];
                            Line(inner, (cell is TextCell text ? $"row {Q(text.Text)} {Q(text.Detail)}" : "row") + (cell.HasContextActions ? " (hold)" : "") + " (tap)", new Row(list, i, cell));
                            if (cell is ViewCell viewCell && viewCell.View != null)
                                Walk(viewCell.View, inner + 1);
                            if (!AppearedCells.TryGetValue(cell, out _))
                            {
                                AppearedCells.Add(cell, null);
                                // A cell is only shown while it still belongs to the list (its items may have been replaced since).
                                Ui.Post(_ => { if (((ITemplatedItemsView<Cell>)list).TemplatedItems.Contains(cell)) ((IListViewController)list).SendCellAppearing(cell); }, null);
                                Changed = true;
                            }
                        }
                        break;
                    case WebView web:
                        Changed |= Browser.Paint(web, this, inner);
                        break;
                    case Label label when label.FormattedText != null:
                        foreach (var span in label.FormattedText.Spans.Where(s => Taps(s.GestureRecognizers)))
                            Line(inner, $"link {Q(span.Text)} (tap)", new Link(label, span));
                        break;
                    default:
                        foreach (var child in element.LogicalChildren.ToList())
                            Walk(child, inner);
                        break;
                }
            }

            static string Source(ImageSource source) => source switch
            {
                null => "(none)",
                FileImageSource f => f.File,
                UriImageSource u => u.Uri?.ToString(),
                FontImageSource f => "glyph " + f.Glyph,
                _ => source.GetType().Name,
            };
        }
    }

    /// <summary>The phone's UI thread: posts (BeginInvokeOnMainThread, awaits, timers) run on it in turn.</summary>
    sealed class UiThread : SynchronizationContext
    {
        readonly BlockingCollection<(Action Run, bool Work)> _queue = new BlockingCollection<(Action, bool)>();
        public readonly Thread Thread;
        int _pending, _operations, _firstTicks, _requests;
        long _lastResponse, _lastWork;

        public UiThread()
        {
            Thread = new Thread(() =>
            {
                SetSynchronizationContext(this);
                foreach (var (action, work) in _queue.GetConsumingEnumerable())
                {
                    try { action(); }
                    catch (Exception e) { Screen.Note("crash: " + e); }
                    if (work)
                        Interlocked.Exchange(ref _lastWork, Stopwatch.GetTimestamp());
                    Interlocked.Decrement(ref _pending);
                }
            }) { IsBackground = true, Name = "main" };
            Thread.Start();
            DiagnosticListener.AllListeners.Subscribe(new HttpWatch(this));
        }

        public override void Post(SendOrPostCallback d, object state) => Enqueue(() => d(state), true);

        /// <summary>Queues an action; work is the app's own (not a timer's tick or the screen's painting).</summary>
        void Enqueue(Action action, bool work)
        {
            Interlocked.Increment(ref _pending);
            _queue.Add((action, work));
        }

        public override void Send(SendOrPostCallback d, object state) => Call(() => { d(state); return 0; });

        public override SynchronizationContext CreateCopy() => this;

        // async void methods (event handlers) count as work in progress until they finish
        public override void OperationStarted() => Interlocked.Increment(ref _operations);

        public override void OperationCompleted() => Interlocked.Decrement(ref _operations);

        /// <summary>Runs f on the UI thread and returns its result (its exception too).</summary>
        public T Call<T>(Func<T> f, bool work = true)
        {
            if (Thread.CurrentThread == Thread)
                return f();
            T result = default;
            Exception error = null;
            using var done = new ManualResetEventSlim();
            Enqueue(() => { try { result = f(); } catch (Exception e) { error = e; } finally { done.Set(); } }, work);
            if (!done.Wait(TimeSpan.FromMinutes(2)))
                throw new TimeoutException("the UI thread is blocked");
            if (error != null)
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(error).Throw();
            return result;
        }

        /// <summary>Device.StartTimer: the callback runs on the UI thread after each interval while it returns true. A timer's
        /// first tick within 2 s counts as pending work.</summary>
        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            bool first = interval <= TimeSpan.FromSeconds(2);
            if (first)
                Interlocked.Increment(ref _firstTicks);
            void Tick() => System.Threading.Tasks.Task.Delay(interval).ContinueWith(_ => Enqueue(() =>
            {
                if (first)
                {
                    first = false;
                    Interlocked.Decrement(ref _firstTicks);
                }
                if (callback())
                    Tick();
            }, false));
            Tick();
        }

        // an event handler awaiting the user's answer to a dialog is idle, and so is one only waiting (for a timer further
        // off or a task nothing completes): the app has run none of its own work and had no answer from the server for 2 s;
        // an answer from the server is given 300 ms to be handed to the UI thread
        bool Idle => Volatile.Read(ref _pending) == 0 && (Volatile.Read(ref _operations) == 0 || Screen.Asking || Waiting) && Volatile.Read(ref _firstTicks) == 0
            && Volatile.Read(ref _requests) == 0 && Stopwatch.GetElapsedTime(Interlocked.Read(ref _lastResponse)) > TimeSpan.FromMilliseconds(300);

        bool Waiting => Stopwatch.GetElapsedTime(Interlocked.Read(ref _lastWork)) > TimeSpan.FromSeconds(2)
            && Stopwatch.GetElapsedTime(Interlocked.Read(ref _lastResponse)) > TimeSpan.FromSeconds(2);

        /// <summary>True once nothing is queued, running, awaited by an event handler still at work, due soon or on the wire, for 50 ms.</summary>
        public bool WaitIdle(TimeSpan patience)
        {
            var clock = Stopwatch.StartNew();
            for (int quiet = 0; quiet < 5; Thread.Sleep(10))
            {
                quiet = Idle ? quiet + 1 : 0;
                if (clock.Elapsed > patience)
                    return false;
            }
            return true;
        }

        /// <summary>Counts the HTTP requests in flight (HttpClient's diagnostic events).</summary>
        sealed class HttpWatch : IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object>>
        {
            readonly UiThread _ui;

            public HttpWatch(UiThread ui) => _ui = ui;

            public void OnNext(DiagnosticListener listener)
            {
                if (listener.Name == "HttpHandlerDiagnosticListener")
                    listener.Subscribe(this);
            }

            public void OnNext(KeyValuePair<string, object> e)
            {
                if (e.Key == "System.Net.Http.Request")
                    Interlocked.Increment(ref _ui._requests);
                else if (e.Key == "System.Net.Http.Response")
                {
                    Interlocked.Exchange(ref _ui._lastResponse, Stopwatch.GetTimestamp());
                    Interlocked.Decrement(ref _ui._requests);
                }
            }

            public void OnCompleted() { }

            public void OnError(Exception error) { }
        }
    }
}

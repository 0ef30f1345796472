// Stand-in for the phone itself (the Android system around the app): it launches the app's activities
// from intents and drives their lifecycle, runs the main-thread queue, keeps the dialogs, toasts and
// notifications the app shows, starts and binds services, and describes the screen as text.
// The Device (stubs/Device) and the app tests drive the app through it:
//   Phone.Start(typeof(SplashActivity).Assembly, dataFolder); Phone.Tap("register_btn"); Phone.Screen();
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Stopwatch = System.Diagnostics.Stopwatch;
using System.Diagnostics.Tracing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;

namespace Android.App
{
    public static class Phone
    {
        internal static readonly XNamespace AndroidXml = "http://schemas.android.com/apk/res/android";
        internal static readonly Context Application = new Context();
        internal static readonly List<Dialog> Dialogs = new List<Dialog>();
        internal static readonly SortedDictionary<int, Notification> Notifications = new SortedDictionary<int, Notification>();
        static readonly List<Activity> stack = new List<Activity>();
        static readonly List<string> messages = new List<string>();
        static readonly Dictionary<Type, Service> services = new Dictionary<Type, Service>();
        static readonly Dictionary<IServiceConnection, Service> connections = new Dictionary<IServiceConnection, Service>();
        static readonly ConcurrentQueue<Action> queue = new ConcurrentQueue<Action>();
        static readonly SemaphoreSlim posted = new SemaphoreSlim(0);
        static readonly HttpRequests http = new HttpRequests();
        static readonly MainThreadContext context = new MainThreadContext();
        static Thread mainThread;
        static int startId, pendingAsync;
        static XDocument manifest;

        /// <summary>Properties/AndroidManifest.xml beside the app.</summary>
        internal static XDocument Manifest => manifest ??= XDocument.Load(Path.Combine(AppContext.BaseDirectory, "Properties", "AndroidManifest.xml"));

        /// <summary>The activity on top of the back stack (null once the app is closed).</summary>
        public static Activity Current => stack.LastOrDefault(a => !a.Finishing);

        /// <summary>Starts the app afresh: the calling thread becomes the main thread, the app's data
        /// folder is set (kept if null), and the activity marked MainLauncher in the app is launched.</summary>
        public static void Start(Assembly app, string dataFolder = null)
        {
            mainThread = Thread.CurrentThread;
            if (dataFolder != null) Android.DataFolder.Path = dataFolder;
            Directory.CreateDirectory(Android.DataFolder.Path);
            ResourceTable.Load(app);
            stack.Clear();
            services.Clear();
            connections.Clear();
            lock (Dialogs) Dialogs.Clear();
            lock (Notifications) Notifications.Clear();
            lock (messages) messages.Clear();
            while (queue.TryDequeue(out _)) { }
            var launcher = app.GetTypes().First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            Post(() => Launch(Application, new Intent(Application, launcher), -1));
            Run();
        }

        /// <summary>Runs the main-thread queue until the app is idle: nothing queued, no async handler of the
        /// main thread and no HTTP request pending, for a short while (at most timeoutMs in all). While it
        /// runs, the caller's thread is the main thread, with its SynchronizationContext.</summary>
        public static void Run(int timeoutMs = 30000)
        {
            var previous = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(context);
            try
            {
                var clock = Stopwatch.StartNew();
                var quiet = Stopwatch.StartNew();
                while (clock.ElapsedMilliseconds < timeoutMs)
                {
                    if (queue.TryDequeue(out var action))
                    {
                        action();
                        quiet.Restart();
                        continue;
                    }
                    if (pendingAsync > 0 || http.Pending > 0 || ThreadPool.PendingWorkItemCount > 0) quiet.Restart();
                    else if (quiet.ElapsedMilliseconds >= 150) return;
                    posted.Wait(10);
                }
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(previous);
            }
        }

        public static void Wait(int ms)
        {
            var clock = Stopwatch.StartNew();
            while (clock.ElapsedMilliseconds < ms) Run(Math.Max(1, ms - (int)clock.ElapsedMilliseconds));
            Run();
        }

        /// <summary>Taps a view (a button, a switch, a text field) by its id name.</summary>
        public static void Tap(string id) => Do(() =>
        {
            var view = Find<View>(id);
            if (view is EditText) Focus(view);
            view.PerformClick();
        });

        /// <summary>Types text into a text field (replacing what it held).</summary>
        public static void Type(string id, string text) => Do(() =>
        {
            var field = Find<EditText>(id);
            if (!field.Enabled) throw new InvalidOperationException(id + " is disabled");
            Focus(field);
            field.Text = text;
        });

        /// <summary>Picks row n (from 0) of a spinner or a list.</summary>
        public static void Pick(string id, int n) => Do(() =>
        {
            var list = Find<AdapterView>(id);
            if (n < 0 || list.Adapter == null || n >= list.Adapter.Count) throw new ArgumentOutOfRangeException(nameof(n), id + " has no row " + n);
            if (list is Spinner spinner) spinner.SetSelection(n);
            else list.RaiseItemClick(n);
        });

        /// <summary>Chooses an item of the options menu by its id name.</summary>
        public static void Menu(string id) => Do(() =>
        {
            var activity = Top();
            var item = MenuOf(activity).Items.FirstOrDefault(i => i.Visible && ResourceTable.ShortName(i.ItemId) == id)
                ?? throw new InvalidOperationException("no menu item " + id);
            activity.OnOptionsItemSelected(item);
        });

        /// <summary>Answers the open dialog: "positive", "negative", or a date (yyyy-MM-dd) or time (HH:mm) for a picker.</summary>
        public static void Dialog(string button) => Do(() =>
        {
            var dialog = OpenDialogs().LastOrDefault() ?? throw new InvalidOperationException("no dialog open");
            if (!dialog.Press(button)) throw new InvalidOperationException("the dialog has no " + button + " answer");
        });

        /// <summary>The back key: closes an open cancelable dialog, else goes back from the screen.</summary>
        public static void Back() => Do(() =>
        {
            var dialog = OpenDialogs().LastOrDefault();
            if (dialog == null) Top().OnBackPressed();
            else if (dialog.Cancelable) dialog.Dismiss();
        });

        /// <summary>Taps notification n (from 0, as the screen lists them): starts its intent.</summary>
        public static void Notification(int n) => Do(() =>
        {
            KeyValuePair<int, Notification> shown;
            lock (Notifications) shown = Notifications.ElementAtOrDefault(n);
            if (shown.Value == null) throw new ArgumentOutOfRangeException(nameof(n), "no notification " + n);
            if (shown.Value.AutoCancel) lock (Notifications) Notifications.Remove(shown.Key);
            if (shown.Value.ContentIntent != null) Launch(Application, shown.Value.ContentIntent.Intent, -1);
        });

        /// <summary>The screen as text: activity and title, the views with their id, type and text or state,
        /// list rows, the menu, open dialogs, toasts since the last look, and notifications.</summary>
        public static string Screen()
        {
            var text = new StringBuilder();
            Do(() => Describe(text));
            return text.ToString();
        }

        static void Describe(StringBuilder text)
        {
            var activity = Current;
            if (activity == null) text.AppendLine("(no screen: the app is closed)");
            else
            {
                text.AppendLine($"screen {activity.GetType().Name}: {activity.Title}");
                if (activity.Content != null) Describe(activity.Content, text, "  ");
                var items = MenuOf(activity).Items.Where(i => i.Visible).Select(i => $"{ResourceTable.ShortName(i.ItemId)} \"{i.Title}\"").ToList();
                if (items.Count > 0) text.AppendLine("menu: " + string.Join(", ", items));
                foreach (var dialog in OpenDialogs()) text.AppendLine("dialog: " + dialog);
            }
            lock (messages)
            {
                messages.ForEach(m => text.AppendLine(m));
                messages.Clear();
            }
            lock (Notifications)
                foreach (var (n, pair) in Notifications.Select((p, i) => (i, p))) text.AppendLine($"notification {n}: {pair.Value}");
        }

        static void Describe(View view, StringBuilder text, string indent)
        {
            if (view.Visibility != ViewStates.Visible) return;
            string state = State(view);
            if (view.IdName != null || state != "")
                text.AppendLine($"{indent}{view.IdName ?? "-"} {(view is FragmentView f ? (object)f.Fragment : view).GetType().Name}{state}");
            foreach (var (row, n) in Rows(view).Select((r, i) => (r, i)))
                text.AppendLine($"{indent}  [{n}{(view is Spinner s && s.Selected == n ? "*" : "")}] {row}");
            if (view is ViewGroup group)
                foreach (var child in group.Children) Describe(child, text, indent + "  ");
        }

        static string State(View view)
        {
            string state = view switch
            {
                Switch s => s.Checked ? " on" : " off",
                TextView t => t.Text != null ? $" \"{t.Text}\"" : "",
                ImageView i => i.Image != null ? $" [{i.Image}]" : "",
                FragmentView f => " " + f.Fragment,
                Android.Webkit.WebView w => " " + w,
                _ => ""
            };
            return state + (view.Enabled ? "" : " (disabled)") + (view.Activated ? " (activated)" : "");
        }

        /// <summary>The rows of a list, asked from its adapter, each as the texts it shows.</summary>
        static IEnumerable<string> Rows(View view)
        {
            if (view is AdapterView list && list.Adapter != null)
                for (int i = 0; i < list.Adapter.Count; i++) yield return RowText(list.Adapter.GetView(i, null, list));
            if (view is RecyclerView recycler && recycler.CurrentAdapter != null)
                for (int i = 0; i < recycler.CurrentAdapter.ItemCount; i++)
                {
                    var holder = recycler.CurrentAdapter.OnCreateViewHolder(recycler, 0);
                    recycler.CurrentAdapter.OnBindViewHolder(holder, i);
                    yield return RowText(holder.ItemView);
                }
        }

        static string RowText(View row) => string.Join(" | ", Visible(row).OfType<TextView>().Where(t => !string.IsNullOrEmpty(t.Text)).Select(t => t.Text));

        static IEnumerable<View> Visible(View view) => view.Visibility != ViewStates.Visible ? Enumerable.Empty<View>()
            : view is ViewGroup g ? g.Children.SelectMany(Visible).Prepend(view) : new[] { view };

        static void Do(Action action)
        {
            Run();
            Post(action);
            Run();
        }

        static Activity Top() => Current ?? throw new InvalidOperationException("the app is closed");

        static T Find<T>(string id) where T : View
        {
            var view = Top().Content == null ? null : Visible(Top().Content).FirstOrDefault(v => v.IdName == id);
            return view as T ?? throw new InvalidOperationException(view == null ? "no view " + id + " on the screen" : id + " is a " + view.GetType().Name);
        }

        static void Focus(View view)
        {
            var activity = Top();
            if (activity.Focused == view) return;
            activity.Focused?.SetFocus(false);
            activity.Focused = view;
            view.SetFocus(true);
        }

        static Android.Views.Menu MenuOf(Activity activity)
        {
            if (activity.OptionsMenu == null)
            {
                activity.OptionsMenu = new Android.Views.Menu();
                activity.OnCreateOptionsMenu(activity.OptionsMenu);
            }
            return (Android.Views.Menu)activity.OptionsMenu;
        }

        static List<Dialog> OpenDialogs()
        {
            lock (Dialogs) return Dialogs.Where(d => d.Context == Current || !(d.Context is Activity)).ToList();
        }

        internal static void Message(string text)
        {
            lock (messages) messages.Add(text);
        }

        internal static void Post(Action action)
        {
            queue.Enqueue(action);
            posted.Release();
        }

        internal static void RunOnUiThread(Action action)
        {
            if (mainThread == null || Thread.CurrentThread == mainThread) action();
            else Post(action);
        }

        /// <summary>Starts the activity an intent names (launch modes, ClearTop and SingleTop as Android
        /// has them); an intent for another app (an action) is only noted on the screen.</summary>
        internal static void Launch(Context from, Intent intent, int requestCode)
        {
            if (intent.Type == null)
            {
                Message("opened outside the app: " + intent);
                return;
            }
            var attribute = intent.Type.GetCustomAttribute<ActivityAttribute>() ?? new ActivityAttribute();
            var top = Current;
            var existing = stack.LastOrDefault(a => a.GetType() == intent.Type && !a.Finishing);
            bool singleTop = attribute.LaunchMode == Android.Content.PM.LaunchMode.SingleTop || intent.Flags.HasFlag(ActivityFlags.SingleTop);
            bool clearTop = attribute.LaunchMode >= Android.Content.PM.LaunchMode.SingleTask || intent.Flags.HasFlag(ActivityFlags.ClearTop);
            bool reuse = existing != null && (attribute.LaunchMode >= Android.Content.PM.LaunchMode.SingleTask || singleTop && (clearTop || existing == top));
            if (existing != null && clearTop)
                foreach (var above in stack.Skip(stack.IndexOf(existing) + (reuse ? 1 : 0))) above.Finishing = true;
            if (top != null && top.GetType().GetCustomAttribute<ActivityAttribute>()?.NoHistory == true) top.Finishing = true;
            if (top != null && top.State == Activity.LifeState.Resumed) top.State = Activity.LifeState.Started;
            if (!reuse)
            {
                var activity = (Activity)Activator.CreateInstance(intent.Type);
                activity.Intent = intent;
                activity.Title = attribute.Label ?? intent.Type.Name;
                if (requestCode >= 0)
                {
                    activity.ResultTo = from as Activity;
                    activity.RequestCode = requestCode;
                }
                stack.Add(activity);
                activity.Create();
            }
            else existing.NewIntent(intent);
            Settle();
        }

        /// <summary>Brings the back stack to rest: the top activity resumed (with the results of those that
        /// finished for it), the others stopped, the finishing ones destroyed.</summary>
        internal static void Settle()
        {
            var finishing = stack.Where(a => a.Finishing).ToList();
            foreach (var a in finishing.Where(a => a.State == Activity.LifeState.Resumed)) a.State = Activity.LifeState.Started;
            var top = Current;
            foreach (var a in finishing.Where(a => a.ResultTo != null && a.ResultTo == top))
                top.PendingResults.Add(() => top.ActivityResult(a.RequestCode, a.ResultCode, a.ResultData));
            if (top != null && top.State != Activity.LifeState.Resumed)
            {
                if (top.State == Activity.LifeState.Stopped) top.Restart();
                if (top.State != Activity.LifeState.Started) top.Start();
                top.PendingResults.ForEach(r => r());
                top.PendingResults.Clear();
                top.State = Activity.LifeState.Resumed;
                top.Resume();
            }
            foreach (var a in stack.Where(a => a != top && (a.State == Activity.LifeState.Started || a.State == Activity.LifeState.Resumed)).ToList())
            {
                a.State = Activity.LifeState.Stopped;
                a.Stop();
                if (a.GetType().GetCustomAttribute<ActivityAttribute>()?.NoHistory == true) a.Finishing = true;
            }
            foreach (var a in stack.Where(a => a.Finishing).ToList())
            {
                stack.Remove(a);
                lock (Dialogs) Dialogs.RemoveAll(d => d.Context == a);
                a.Destroy();
            }
        }

        internal static void StartService(Intent intent)
        {
            Service(intent.Type).OnStartCommand(intent, 0, ++startId);
        }

        internal static void BindService(Intent intent, IServiceConnection connection, Bind flags)
        {
            if (!services.ContainsKey(intent.Type) && !flags.HasFlag(Bind.AutoCreate)) return;
            var service = Service(intent.Type);
            service.Binder ??= service.OnBind(intent);
            connections[connection] = service;
            connection.OnServiceConnected(new ComponentName(), service.Binder);
        }

        internal static void UnbindService(IServiceConnection connection)
        {
            if (connections.Remove(connection, out var service) && service.StopRequested) StopService(service.GetType());
        }

        /// <summary>A stopped service is destroyed once no client is bound to it.</summary>
        internal static void StopService(Type type)
        {
            if (!services.TryGetValue(type, out var service)) return;
            service.StopRequested = true;
            if (connections.ContainsValue(service)) return;
            services.Remove(type);
            lock (Notifications) Notifications.Remove(service.ForegroundId);
            service.OnDestroy();
        }

        static Service Service(Type type)
        {
            if (!services.TryGetValue(type, out var service)) services[type] = service = (Service)Activator.CreateInstance(type);
            service.StopRequested = false;
            return service;
        }

        /// <summary>The main thread's SynchronizationContext: awaits in the app's handlers come back to it,
        /// and the phone knows while an async void handler is still running.</summary>
        sealed class MainThreadContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => Phone.Post(() => d(state));
            public override void OperationStarted() => Interlocked.Increment(ref pendingAsync);
            public override void OperationCompleted() => Interlocked.Decrement(ref pendingAsync);
            public override SynchronizationContext CreateCopy() => this;
        }

        /// <summary>Counts the HTTP requests in flight (from .NET's own HTTP events), so Run waits for them.</summary>
        sealed class HttpRequests : EventListener
        {
            static int pending;
            internal int Pending => pending;

            protected override void OnEventSourceCreated(EventSource source)
            {
                if (source.Name == "System.Net.Http") EnableEvents(source, EventLevel.Informational);
            }

            protected override void OnEventWritten(EventWrittenEventArgs e)
            {
                if (e.EventName == "RequestStart") Interlocked.Increment(ref pending);
                else if (e.EventName == "RequestStop") Interlocked.Decrement(ref pending);
            }
        }
    }
}

// Stands in for the Android OS that hosts the app: it loads the app's resources into the Android stand-in
// (stubs/Android), creates the Application and MainActivity with the launcher intent (or a VIEW intent given on the
// command line), runs the activity lifecycle and the main looper, and prints the screen. Then it reads one command a
// line from stdin, does what the user or the system would do, runs the looper until the app is idle and prints the
// screen (or the command's output). See Usage below for the options and commands; Screen.cs prints and searches the
// screen.
using System.Diagnostics;
using System.Reflection;
using System.Collections.Concurrent;
using Android.App;
using Android.Appwidget;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.Core.App;
using Firebase.Messaging;
using Google.Android.Material.Snackbar;
using MainActivity = XCalendarApp.Native.Droid.Views.Main.MainActivity;

namespace Stubs.AndroidHost
{
    public static class Program
    {
        private const string Usage = @"usage: Stubs.AndroidHost [--root DIR] [--data DIR] [--onetask STORE] [--closed | URI]
  --root DIR   the repository (default: found above this program or the current folder)
  --data DIR   the app's data folder (default: $ANDROID_HOST_DATA, else /tmp/android-host/data)
  --onetask STORE  One Task is installed: its links open its activity, and its content provider serves the event
               store file STORE (as it is when the app reads it; stubs/onetask/OneTaskEvents.sql makes one)
  --closed     the app is not open: its process starts without MainActivity, as Android starts it for a
               broadcast, alarm, push message or widget ('intent URI' opens MainActivity)
  URI          start MainActivity with an ACTION_VIEW intent of URI instead of the launcher intent
commands (one a line; ID is a view id name, a menu item id, or a text shown; quote it when it has spaces):
  screen                 print the screen
  tap ID                 tap a view, list item, menu item, dialog button, snackbar action, a toolbar's
                         'navigation' button, the Allow/Don't allow of a permission request or a printed widget's view
  type ID TEXT           type TEXT into a text field (a date picker takes yyyy-MM-dd, a time picker HH:mm)
  select ID [N]          pick entry N of a spinner, list, tab strip, pager or suggestion list (no N: list them)
  menu ID                pick an options menu or drawer menu item (menu home: the toolbar's drawer button)
  drag ID TO             long-press ID and drop what it drags on TO (a view, by id, text or class)
  back                   press the back key
  intent URI|FILE        deliver an ACTION_VIEW intent to MainActivity (a file is handed over as content:// text/calendar)
  insert KEY=VALUE...    deliver another app's INSERT of an event (vnd.android.cursor.dir/event) with the extras title,
                         beginTime, endTime (epoch ms, or yyyy-MM-ddTHH:mm in the device's zone), allDay (true|false),
                         eventLocation, description; quote a value with spaces: title=""Dinner with Ada""
  pick NAME ADDRESS      answer the waiting contact pick (Android's contact picker) with that person's e-mail row;
                         'back' cancels it
  browser                open the last web page the app sent to the browser; a redirect to the app comes back to it
  alarm [all]            fire the alarms that are due (all: every alarm set)
  broadcast ACTION       send a broadcast (e.g. BOOT_COMPLETED) to the app's receivers that take it
  push KEY=VALUE...      hand a push message with that data to the app's FirebaseMessagingService
  widget [NAME]          place or update the app widget NAME and print it (no NAME: list the widgets)
  notifications          list the notifications shown
  tapnotification N      tap notification N
  wait MS                let the app run for MS milliseconds
  quit";

        private static readonly TimeSpan Quiet = TimeSpan.FromMilliseconds(200);
        private static readonly TimeSpan MaxSettle = TimeSpan.FromSeconds(60);

        private static Application _application;
        private static MainActivity _activity;
        private static (AndroidX.Fragment.App.Fragment Fragment, Intent Intent, int RequestCode)? _waitingForResult;
        private static int _forResultSeen, _contactRows;
        private static int _startedSeen, _toastsSeen, _snackbarsSeen, _notificationsSeen, _broadcastsSeen, _errorsSeen, _sharesSeen;
        private static Intent _lastBrowserIntent;
        private static readonly List<Task> _background = new List<Task>();

        internal static MainActivity Activity => _activity != null && !_activity.IsDestroyed ? _activity : null;

        internal static Context ApplicationContext => _application;

        /// <summary>The permissions granted to the app, kept with its data.</summary>
        internal static string GrantsFile => Path.Combine(Context.DataDirectory, "granted-permissions");

        public static int Main(string[] args)
        {
            string root = null, data = Environment.GetEnvironmentVariable("ANDROID_HOST_DATA"), uri = null, oneTaskStore = null;
            var closed = false;
            for (int i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "--root" when i + 1 < args.Length:
                        root = args[++i];
                        break;
                    case "--data" when i + 1 < args.Length:
                        data = args[++i];
                        break;
                    case "--onetask" when i + 1 < args.Length:
                        oneTaskStore = Path.GetFullPath(args[++i]);
                        break;
                    case "--closed":
                        closed = true;
                        break;
                    default:
                        if (args[i].StartsWith("-", StringComparison.Ordinal) || uri != null)
                        {
                            Console.Error.WriteLine(Usage);
                            return 2;
                        }
                        uri = args[i];
                        break;
                }
            }
            root ??= FindRoot(AppContext.BaseDirectory) ?? FindRoot(Directory.GetCurrentDirectory());
            if (root == null)
            {
                Console.Error.WriteLine("Stubs.AndroidHost: repository not found; give --root DIR");
                return 2;
            }
            Context.DataDirectory = data ?? Path.Combine(Path.GetTempPath(), "android-host", "data");
            Directory.CreateDirectory(Context.DataDirectory);
            // On Android the app's home folder is its own files folder: the database and log go there.
            Environment.SetEnvironmentVariable("HOME", Context.DataDirectory);
            if (File.Exists(GrantsFile)) Android.Content.PM.PackageManager.GrantedPermissions.UnionWith(File.ReadAllLines(GrantsFile));

            // The resource tables the APK would carry: the ids aapt gave, then the resource folders in aapt's order.
            ResourceIdManager.RegisterDesigner(typeof(_Microsoft.Android.Resource.Designer.Resource));
            foreach (var dir in _Microsoft.Android.Resource.Designer.ResourceFiles.Directories)
                ResourceIdManager.AddResourceDirectory(Path.Combine(root, dir));
            foreach (var file in _Microsoft.Android.Resource.Designer.ResourceFiles.Files)
                ResourceIdManager.RegisterFile(file.Key, Path.Combine(root, file.Value));

            if (oneTaskStore != null) InstallOneTask(oneTaskStore);

            Looper.PrepareMainLooper();
            _application = new Application();
            Application.SetApplication(_application);
            _application.OnCreate();

            Console.WriteLine("Android host: data in " + Context.DataDirectory + "; type 'help' for the commands.");
            // Android's launcher intent also carries the LAUNCHER category; this one has only the
            // MAIN action and the component.
            if (!closed) Run(() => Launch(uri == null
                ? new Intent(_application, typeof(MainActivity)).SetAction("android.intent.action.MAIN")
                : ViewIntent(uri)));
            Run(() =>
            {
                Settle();
                PrintEvents();
                Screen.Print();
            });

            var lines = new BlockingCollection<string>();
            var reader = new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null) lines.Add(line);
                lines.CompleteAdding();
            }) { IsBackground = true };
            reader.Start();

            var echo = Console.IsInputRedirected;
            while (true)
            {
                if (!echo) Console.Write("> ");
                string command;
                // While the user thinks, the main looper keeps running (timers, finished background work).
                while (!lines.TryTake(out command, 0))
                {
                    if (lines.IsCompleted) return Quit();
                    Run(() => Looper.RunUntilIdle(TimeSpan.FromMilliseconds(50)));
                }
                command = command.Trim();
                if (command.Length == 0) continue;
                if (echo) Console.WriteLine("> " + command);
                if (command == "quit" || command == "exit") return Quit();
                Run(() => Execute(command));
            }
        }

        private static int Quit()
        {
            Console.Out.Flush();
            Environment.Exit(0);
            return 0;
        }

        private static string FindRoot(string start)
        {
            for (var dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
            {
                if (Directory.Exists(Path.Combine(dir.FullName, "XCalendarApp.Native.Droid"))) return dir.FullName;
            }
            return null;
        }

        /// <summary>Runs a step on the UI thread, reporting what escapes it instead of stopping the host.</summary>
        private static void Run(Action action)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                Console.WriteLine("error: " + ex);
            }
        }

        private static void Execute(string line)
        {
            var (name, rest) = Split(line);
            switch (name)
            {
                case "help":
                    Console.WriteLine(Usage);
                    return;
                case "screen":
                    break;
                case "tap":
                    if (!Screen.Tap(Unquote(rest))) return;
                    break;
                case "type":
                {
                    var (key, text) = Split(rest);
                    if (!Screen.Type(Unquote(key), Unquote(text))) return;
                    break;
                }
                case "select":
                {
                    var cut = rest.LastIndexOf(' ');
                    var picked = cut > 0 && int.TryParse(rest.Substring(cut + 1), out var position)
                        ? Screen.Select(Unquote(rest.Substring(0, cut).Trim()), position)
                        : Screen.Select(Unquote(rest), -1);
                    if (!picked) return;
                    break;
                }
                case "menu":
                    if (!Screen.Menu(Unquote(rest))) return;
                    break;
                case "drag":
                {
                    var (from, to) = Split(rest);
                    if (!Screen.Drag(Unquote(from), Unquote(to))) return;
                    break;
                }
                case "back":
                    Back();
                    break;
                case "intent":
                    DeliverIntent(ViewIntent(Unquote(rest)));
                    break;
                case "insert":
                    DeliverIntent(InsertIntent(rest));
                    break;
                case "pick":
                    if (rest.Length == 0) Console.WriteLine("pick NAME ADDRESS ('back' cancels the pick)");
                    if (rest.Length == 0 || !AnswerForResult(rest)) return;
                    break;
                case "browser":
                    Browser();
                    break;
                case "alarm":
                    Alarm(rest == "all");
                    break;
                case "broadcast":
                    Broadcast(rest);
                    return;
                case "push":
                    Push(rest);
                    return;
                case "widget":
                    Widget(Unquote(rest));
                    return;
                case "notifications":
                    Settle();
                    PrintEvents();
                    Notifications();
                    return;
                case "tapnotification":
                    if (!TapNotification(rest)) return;
                    break;
                case "wait":
                    Wait(int.TryParse(rest, out var ms) ? ms : 1000);
                    break;
                default:
                    Console.WriteLine("unknown command '" + name + "' (type 'help')");
                    return;
            }
            Settle();
            PrintEvents();
            Screen.Print();
        }

        private static (string Head, string Tail) Split(string text)
        {
            text = text.Trim();
            if (text.StartsWith("\"", StringComparison.Ordinal))
            {
                var end = text.IndexOf('"', 1);
                if (end > 0) return (text.Substring(0, end + 1), text.Substring(end + 1).Trim());
            }
            var space = text.IndexOf(' ');
            return space < 0 ? (text, "") : (text.Substring(0, space), text.Substring(space + 1).Trim());
        }

        private static string Unquote(string text) =>
            text.Length >= 2 && text[0] == '"' && text[text.Length - 1] == '"' ? text.Substring(1, text.Length - 2) : text;

        // ---- the looper ------------------------------------------------------------------------------------------

        /// <summary>Runs the main looper until nothing is queued for a moment, the app's background work (job intent
        /// services, host-started work) is done and the windows are laid out; activities the app started are
        /// delivered on the way.</summary>
        internal static void Settle()
        {
            var watch = Stopwatch.StartNew();
            var layouts = 0;
            while (true)
            {
                Looper.RunUntilIdle(Quiet);
                var acted = DeliverStartedActivities();
                if (layouts < 5 && Screen.LayoutWindows())
                {
                    layouts++;
                    acted = true;
                }
                if (!acted && !BackgroundBusy()) return;
                if (watch.Elapsed > MaxSettle)
                {
                    Console.WriteLine("(the app is still working in the background; 'wait MS' or 'screen' to look again)");
                    return;
                }
            }
        }

        private static bool BackgroundBusy()
        {
            lock (JobIntentService.Work)
            {
                if (JobIntentService.Work.Any(w => !w.Task.IsCompleted)) return true;
            }
            lock (_background)
            {
                _background.RemoveAll(t => t.IsCompleted);
                if (_background.Count > 0) return true;
            }
            if (Xamarin.Android.Net.AndroidMessageHandler.InFlight > 0) return true;
            // Work the app runs on the thread pool (Task.Run) on its way to a service, e.g. loading the accounts
            // before a receiver's sync is enqueued.
            ThreadPool.GetMaxThreads(out var max, out _);
            ThreadPool.GetAvailableThreads(out var available, out _);
            return max - available > 0 || ThreadPool.PendingWorkItemCount > 0;
        }

        private static void Wait(int ms)
        {
            var watch = Stopwatch.StartNew();
            while (watch.ElapsedMilliseconds < ms) Looper.RunUntilIdle(TimeSpan.FromMilliseconds(Math.Min(50, Math.Max(1, ms - watch.ElapsedMilliseconds))));
        }

        /// <summary>Work Android runs off the UI thread (a push message's service): started on the thread pool; the host
        /// waits for it in Settle.</summary>
        private static void RunInBackground(Action action)
        {
            var task = Task.Run(action).ContinueWith(t =>
            {
                if (t.IsFaulted) Console.WriteLine("error: " + t.Exception.InnerException);
            });
            lock (_background) _background.Add(task);
        }

        // ---- activities and intents ------------------------------------------------------------------------------

        private static Intent ViewIntent(string uriOrFile)
        {
            if (!File.Exists(uriOrFile)) return new Intent(Intent.ActionView, Android.Net.Uri.Parse(uriOrFile));
            // A file manager hands a calendar file over as content of its own provider.
            var content = "content://host.files/" + Uri.EscapeDataString(Path.GetFileName(uriOrFile));
            lock (ContentResolver.Contents) ContentResolver.Contents[content] = File.ReadAllBytes(uriOrFile);
            return new Intent(Intent.ActionView, Android.Net.Uri.Parse(content)).SetType("text/calendar");
        }

        /// <summary>Another app of the maker's on the device, One Task: its activity takes VIEW of its links, and its
        /// content provider serves its event store (the file <paramref name="store"/>).</summary>
        private static void InstallOneTask(string store)
        {
            Android.Content.PM.PackageManager.InstalledActivities.Add(new Android.Content.PM.ResolveInfo("One Task", "biz.branelin.onetask",
                "OneTaskActivity", Intent.ActionView, PrideTia.Apps.Common.XUri.OneTaskUriScheme));
            ContentResolver.ContentFiles[$"content://{XTaskApp.Events.TaskAppEventStoreConfiguration.Authority}/{XTaskApp.Events.TaskAppEventStoreConfiguration.DatabaseFileName}"] = store;
        }

        /// <summary>What a calendar-inserting app sends: INSERT of an event, its fields as extras (KEY=VALUE or
        /// KEY="VALUE"); times are epoch milliseconds.</summary>
        private static Intent InsertIntent(string arguments)
        {
            var intent = new Intent(Intent.ActionInsert).SetData(Android.Net.Uri.Parse("content://com.android.calendar/events"))
                .SetType("vnd.android.cursor.dir/event");
            foreach (System.Text.RegularExpressions.Match pair in System.Text.RegularExpressions.Regex.Matches(arguments, "(\\w+)=(?:\"([^\"]*)\"|(\\S+))"))
            {
                var (key, value) = (pair.Groups[1].Value, pair.Groups[2].Success ? pair.Groups[2].Value : pair.Groups[3].Value);
                intent.Extras[key] = key switch
                {
                    "beginTime" or "endTime" => long.TryParse(value, out var ms) ? ms
                        : new DateTimeOffset(DateTime.Parse(value, System.Globalization.CultureInfo.InvariantCulture)).ToUnixTimeMilliseconds(),
                    "allDay" => bool.Parse(value),
                    _ => value,
                };
            }
            return intent;
        }

        /// <summary>Creates MainActivity for the intent and brings it to the foreground (create, start, resume).</summary>
        private static void Launch(Intent intent)
        {
            _activity = new MainActivity { Intent = intent };
            _activity.PerformCreate(null);
            _activity.PerformStart();
            _activity.PerformResume();
        }

        /// <summary>MainActivity is single-task: the running one gets the intent through OnNewIntent (paused around it, as
        /// Android does), otherwise a new one starts with it.</summary>
        private static void DeliverIntent(Intent intent)
        {
            Console.WriteLine("-- intent to MainActivity: " + intent);
            if (Activity == null)
            {
                Launch(intent);
                return;
            }
            _activity.PerformPause();
            _activity.PerformNewIntent(intent);
            _activity.PerformResume();
        }

        /// <summary>Delivers the activities the app started since the last look: MainActivity's own (by component or
        /// intent filter) go to it, the rest would open other apps and are reported.</summary>
        private static bool DeliverStartedActivities()
        {
            List<Intent> started;
            lock (Context.StartedActivities)
            {
                started = Context.StartedActivities.Skip(_startedSeen).ToList();
                _startedSeen = Context.StartedActivities.Count;
            }
            foreach (var intent in started)
            {
                if (TakesIntent(typeof(MainActivity), intent))
                {
                    DeliverIntent(intent);
                    continue;
                }
                // MainActivity stays resumed here, whereas on Android another app's activity
                // coming to the front would pause and stop it.
                Console.WriteLine("-- started outside the app: " + intent);
                if (intent.Action == Intent.ActionView && intent.Scheme is "http" or "https") _lastBrowserIntent = intent;
            }
            lock (Android.App.Activity.StartedForResult)
            {
                foreach (var request in Android.App.Activity.StartedForResult.Skip(_forResultSeen))
                {
                    Console.WriteLine("-- started for a result (request " + request.RequestCode + "): " + request.Intent);
                    // MainActivity is neither paused nor stopped while this request waits. On
                    // Android the picker's activity covers it, so it goes through onPause and
                    // onStop and gets the result before it resumes.
                    _waitingForResult = request;
                }
                _forResultSeen = Android.App.Activity.StartedForResult.Count;
            }
            return started.Count > 0;
        }

        /// <summary>Android's contact picker answers the waiting request: with a person (an address, after it the
        /// name), result OK and a content://com.android.contacts/data/N URI whose query gives one row with the address
        /// (data1) and the name (display_name); without one (back), result Canceled.</summary>
        private static bool AnswerForResult(string contact)
        {
            if (_waitingForResult is not { } request)
            {
                Console.WriteLine("no activity started for a result is waiting");
                return false;
            }
            _waitingForResult = null;
            Intent data = null;
            if (contact != null)
            {
                var cut = contact.LastIndexOf(' ');
                var uri = "content://com.android.contacts/data/" + ++_contactRows;
                var row = new Android.Database.MatrixCursor(new[] { Android.Provider.ContactsContract.CommonDataKinds.Email.InterfaceConsts.Data1,
                    Android.Provider.ContactsContract.ContactsColumns.DisplayName });
                row.AddRow(new Java.Lang.Object[] { contact.Substring(cut + 1), cut > 0 ? Unquote(contact.Substring(0, cut).Trim()) : null });
                lock (ContentResolver.QueryResults) ContentResolver.QueryResults[uri] = row;
                data = new Intent().SetData(Android.Net.Uri.Parse(uri));
            }
            Console.WriteLine("-- result of request " + request.RequestCode + ": " + (data == null ? "Canceled" : "OK " + data.Data));
            Run(() => request.Fragment.PerformActivityResult(request.RequestCode, data == null ? Result.Canceled : Result.Ok, data));
            return true;
        }

        /// <summary>Whether the component would receive the intent: it names the component, or one of the component's
        /// intent filters takes its action and data.</summary>
        private static bool TakesIntent(Type component, Intent intent)
        {
            // Only the component, action, MIME type and scheme are compared. Android's resolution
            // also requires the filter's categories, such as DEFAULT for an implicit activity
            // start, and matches data hosts and paths, so a filter can take an intent here that
            // Android would not route to it.
            if (intent.ComponentType != null) return intent.ComponentType == component;
            foreach (var filter in component.GetCustomAttributes<IntentFilterAttribute>())
            {
                if (!filter.Actions.Contains(intent.Action)) continue;
                if (filter.DataMimeType != null ? filter.DataMimeType == intent.Type
                    : filter.DataSchemes == null && filter.DataScheme == null
                        ? intent.Data == null
                        : filter.DataSchemes?.Contains(intent.Scheme) == true || filter.DataScheme == intent.Scheme)
                    return true;
            }
            return false;
        }

        private static void Back()
        {
            if (AndroidX.AppCompat.View.Menu.MenuPopupHelper.Showing is { } popup)
            {
                popup.Dismiss();
                return;
            }
            if (Screen.AnswerPermissionRequest(false)) return;
            if (_waitingForResult != null && AnswerForResult(null)) return;
            Dialog dialog;
            lock (Dialog.Showing) dialog = Dialog.Showing.LastOrDefault();
            if (dialog != null)
            {
                // The back key goes to the topmost window; a dialog that cannot be cancelled ignores it.
                if (dialog.Cancelable) dialog.Cancel();
                else Console.WriteLine("(the dialog on top ignores the back key)");
                return;
            }
            if (Activity == null) return;
            if (Screen.CloseOpenDrawer()) return;
            _activity.PerformBackPressed();
            if (!_activity.IsFinishing) return;
            _activity.PerformPause();
            _activity.PerformStop();
            _activity.PerformDestroy();
            Console.WriteLine("-- MainActivity finished ('intent URI' starts it again)");
        }

        /// <summary>A browser for the pages the app opens outside itself: follows the redirects of the last one; a
        /// redirect to a link the app takes is handed to it, as the browser hands it over on Android.</summary>
        private static void Browser()
        {
            if (_lastBrowserIntent == null)
            {
                Console.WriteLine("the app has sent no web page to the browser");
                return;
            }
            var url = _lastBrowserIntent.DataString;
            _lastBrowserIntent = null;
            using var client = new System.Net.Http.HttpClient(new System.Net.Http.HttpClientHandler { AllowAutoRedirect = false, UseCookies = true });
            for (int hop = 0; hop < 20; hop++)
            {
                Console.WriteLine("-- browser: GET " + url);
                System.Net.Http.HttpResponseMessage response;
                try
                {
                    // Only redirects are followed. A page that answers with anything but a 3xx
                    // status and a Location header is reported and dropped, not shown as a browser
                    // would show it.
                    response = client.GetAsync(url).GetAwaiter().GetResult();
                }
                catch (System.Net.Http.HttpRequestException ex)
                {
                    Console.WriteLine("-- browser: " + url + " does not load: " + ex.Message);
                    return;
                }
                using var _ = response;
                var location = response.Headers.Location;
                if ((int)response.StatusCode / 100 != 3 || location == null)
                {
                    Console.WriteLine("-- browser: " + (int)response.StatusCode + " " + response.ReasonPhrase + " at " + url);
                    return;
                }
                // The Location as the server sent it (Uri.ToString would add a slash to "scheme://host").
                url = location.IsAbsoluteUri ? location.OriginalString : new Uri(new Uri(url), location).ToString();
                var scheme = url.Substring(0, Math.Max(0, url.IndexOf(':')));
                if (scheme is "http" or "https") continue;
                var intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(url));
                if (TakesIntent(typeof(MainActivity), intent)) DeliverIntent(intent);
                else Console.WriteLine("-- browser: no app takes " + url);
                return;
            }
            Console.WriteLine("-- browser: too many redirects");
        }

        // ---- system events ---------------------------------------------------------------------------------------

        private static IEnumerable<Type> AppTypes()
        {
            Type[] types;
            try
            {
                types = typeof(MainActivity).Assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException ex)
            {
                types = ex.Types.Where(t => t != null).ToArray();
            }
            return types.Where(t => !t.IsAbstract && t.IsClass);
        }

        private static void Alarm(bool all)
        {
            var alarms = (AlarmManager)_application.GetSystemService(Context.AlarmService);
            var fired = alarms.FireDue(all);
            foreach (var alarm in fired) Console.WriteLine("-- alarm fired: " + alarm);
            if (fired.Count == 0)
            {
                List<AlarmManager.Alarm> set;
                lock (alarms.Alarms) set = alarms.Alarms.OrderBy(a => a.TriggerAtUtc).ToList();
                Console.WriteLine("no alarm is due; " + set.Count + " set" + (set.Count > 0 ? ":" : ""));
                foreach (var alarm in set) Console.WriteLine("   " + alarm);
            }
        }

        private static void Broadcast(string action)
        {
            // An action given in short form matches any filter action that ends in a dot plus it,
            // compared without case, so BOOT_COMPLETED finds android.intent.action.BOOT_COMPLETED.
            // Android matches only the full action string, exactly.
            var receivers = AppTypes().Where(t => typeof(BroadcastReceiver).IsAssignableFrom(t))
                .Select(t => (Type: t, Action: t.GetCustomAttributes<IntentFilterAttribute>().SelectMany(f => f.Actions)
                    .FirstOrDefault(a => a == action || a.EndsWith("." + action, StringComparison.OrdinalIgnoreCase))))
                .Where(r => r.Action != null).ToList();
            if (receivers.Count == 0)
            {
                Console.WriteLine("no receiver of the app takes " + action);
                return;
            }
            foreach (var (type, fullAction) in receivers)
            {
                Console.WriteLine("-- broadcast " + fullAction + " to " + type.Name);
                var receiver = (BroadcastReceiver)Activator.CreateInstance(type);
                receiver.OnReceive(_application, new Intent(fullAction));
            }
            Settle();
            PrintEvents();
        }

        private static void Push(string arguments)
        {
            var data = new Dictionary<string, string>();
            foreach (var pair in arguments.Split(' ', StringSplitOptions.RemoveEmptyEntries))
            {
                var eq = pair.IndexOf('=');
                if (eq > 0) data[pair.Substring(0, eq)] = pair.Substring(eq + 1);
            }
            var type = AppTypes().FirstOrDefault(t => typeof(FirebaseMessagingService).IsAssignableFrom(t));
            if (type == null)
            {
                Console.WriteLine("the app has no FirebaseMessagingService");
                return;
            }
            Console.WriteLine("-- push to " + type.Name + ": " + string.Join(", ", data.Select(d => d.Key + "=" + d.Value)));
            // Firebase calls OnMessageReceived on a worker thread.
            RunInBackground(() =>
            {
                var service = (FirebaseMessagingService)Activator.CreateInstance(type);
                service.OnCreate();
                try
                {
                    service.OnMessageReceived(new RemoteMessage(data));
                }
                finally
                {
                    service.OnDestroy();
                }
            });
            Settle();
            PrintEvents();
        }

        private static void Widget(string name)
        {
            var providers = AppTypes().Where(t => typeof(AppWidgetProvider).IsAssignableFrom(t)).ToList();
            var type = name.Length == 0 ? null
                : providers.FirstOrDefault(t => t.Name.Equals(name, StringComparison.OrdinalIgnoreCase))
                  ?? providers.FirstOrDefault(t => t.Name.StartsWith(name, StringComparison.OrdinalIgnoreCase));
            if (type == null)
            {
                Console.WriteLine("widgets of the app: " + string.Join(", ", providers.Select(p => p.Name)));
                return;
            }
            var manager = AppWidgetManager.GetInstance(_application);
            var ids = manager.GetAppWidgetIds(new ComponentName(_application, Java.Lang.Class.FromType(type).Name));
            if (ids.Length == 0)
            {
                Console.WriteLine("-- placing " + type.Name + " on the home screen");
                manager.AddWidget(type);
            }
            else
            {
                Console.WriteLine("-- updating " + type.Name);
                var intent = new Intent(_application, type).SetAction(AppWidgetManager.ActionAppwidgetUpdate);
                intent.PutExtra(AppWidgetManager.ExtraAppwidgetIds, ids);
                ((AppWidgetProvider)Activator.CreateInstance(type)).OnReceive(_application, intent);
            }
            Settle();
            PrintEvents();
            List<AppWidgetManager.Widget> widgets;
            lock (manager.Widgets) widgets = manager.Widgets.Where(w => w.ProviderType == type).ToList();
            foreach (var widget in widgets) Screen.PrintWidget(widget);
        }

        private static NotificationManager NotificationManager => (NotificationManager)_application.GetSystemService(Context.NotificationService);

        private static void Notifications()
        {
            List<Android.Service.Notification.StatusBarNotification> active;
            lock (NotificationManager.Active) active = NotificationManager.Active.ToList();
            if (active.Count == 0) Console.WriteLine("no notifications");
            for (int i = 0; i < active.Count; i++)
            {
                var n = active[i].Notification;
                Console.WriteLine($"[{i}] {n.Title}: {n.Text}  (id {active[i].Id}{(active[i].Tag != null ? ", tag " + active[i].Tag : "")}, channel {n.ChannelId})");
            }
        }

        private static bool TapNotification(string argument)
        {
            List<Android.Service.Notification.StatusBarNotification> active;
            lock (NotificationManager.Active) active = NotificationManager.Active.ToList();
            if (!int.TryParse(argument, out var index) || index < 0 || index >= active.Count)
            {
                Console.WriteLine("no notification " + argument + " ('notifications' lists them)");
                return false;
            }
            var posted = active[index];
            if (posted.Notification.AutoCancel) NotificationManager.Cancel(posted.Tag, posted.Id);
            Console.WriteLine("-- tap notification " + posted.Notification);
            if (posted.Notification.ContentIntent == null) Console.WriteLine("(the notification has no action)");
            else posted.Notification.ContentIntent.Send();
            return true;
        }

        // ---- what happened besides the screen ------------------------------------------------------------------------

        /// <summary>Prints the toasts, snackbars, notifications, broadcasts and the errors the app reported (to its
        /// crash reporting) since the last look.</summary>
        private static void PrintEvents()
        {
            var errors = Microsoft.AppCenter.Crashes.Crashes.TrackedErrors;
            lock (errors)
            {
                foreach (var error in errors.Skip(_errorsSeen)) Console.WriteLine("-- app error: " + error.Exception);
                _errorsSeen = errors.Count;
            }
            lock (Toast.Shown)
            {
                foreach (var toast in Toast.Shown.Skip(_toastsSeen)) Console.WriteLine("-- toast: " + toast.Text);
                _toastsSeen = Toast.Shown.Count;
            }
            lock (Snackbar.Shown)
            {
                foreach (var snackbar in Snackbar.Shown.Skip(_snackbarsSeen)) Console.WriteLine("-- snackbar: " + snackbar);
                _snackbarsSeen = Snackbar.Shown.Count;
            }
            lock (NotificationManager.Active)
            {
                foreach (var posted in NotificationManager.History.Skip(_notificationsSeen)) Console.WriteLine("-- notification: " + posted.Notification);
                _notificationsSeen = NotificationManager.History.Count;
            }
            lock (Context.SentBroadcasts)
            {
                foreach (var intent in Context.SentBroadcasts.Skip(_broadcastsSeen)) Console.WriteLine("-- broadcast sent: " + intent);
                _broadcastsSeen = Context.SentBroadcasts.Count;
            }
            var shares = Microsoft.Maui.ApplicationModel.DataTransfer.Share.Requests;
            lock (shares)
            {
                foreach (var share in shares.Skip(_sharesSeen))
                    Console.WriteLine("-- shared outside the app: " + share.Title + "\n" + File.ReadAllText(share.File.FullPath).TrimEnd());
                _sharesSeen = shares.Count;
            }
        }
    }
}

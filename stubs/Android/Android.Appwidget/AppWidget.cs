// Stands in for Mono.Android's Android.Appwidget: the home screen's widgets. Host hooks: AppWidgetManager.AddWidget
// places a widget of a provider (sending it APPWIDGET_UPDATE), SetOptions resizes one (APPWIDGET_OPTIONS_CHANGED),
// Widgets lists them with the RemoteViews last given (Render applies them to views).
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace Android.Appwidget
{
    public class AppWidgetManager : Java.Lang.Object
    {
        public const string ActionAppwidgetUpdate = "android.appwidget.action.APPWIDGET_UPDATE";
        public const string ActionAppwidgetOptionsChanged = "android.appwidget.action.APPWIDGET_UPDATE_OPTIONS";
        public const string ExtraAppwidgetId = "appWidgetId";
        public const string ExtraAppwidgetIds = "appWidgetIds";
        public const string ExtraAppwidgetOptions = "appWidgetOptions";
        public const string OptionAppwidgetMinWidth = "appWidgetMinWidth";
        public const string OptionAppwidgetMinHeight = "appWidgetMinHeight";
        public const string OptionAppwidgetMaxWidth = "appWidgetMaxWidth";
        public const string OptionAppwidgetMaxHeight = "appWidgetMaxHeight";

        private static readonly AppWidgetManager _instance = new AppWidgetManager();
        private int _nextId = 1;

        /// <summary>Host hook: the widgets on the home screen.</summary>
        public List<Widget> Widgets { get; } = new List<Widget>();

        /// <summary>
        /// The context is ignored and every caller shares one manager, where Android looks the
        /// service up through the context it is given.
        /// </summary>
        public static AppWidgetManager GetInstance(Context context) => _instance;

        /// <summary>Host hook: places a widget of <paramref name="providerType"/> and sends the provider its update.</summary>
        public Widget AddWidget(Type providerType, int minWidthDp = 250, int minHeightDp = 180)
        {
            var options = new Bundle();
            options.PutInt(OptionAppwidgetMinWidth, minWidthDp);
            options.PutInt(OptionAppwidgetMaxWidth, minWidthDp);
            options.PutInt(OptionAppwidgetMinHeight, minHeightDp);
            options.PutInt(OptionAppwidgetMaxHeight, minHeightDp);
            Widget widget;
            lock (Widgets)
            {
                widget = new Widget(_nextId++, providerType, options);
                Widgets.Add(widget);
            }
            var intent = new Intent(Android.App.Application.Context, providerType).SetAction(ActionAppwidgetUpdate);
            intent.PutExtra(ExtraAppwidgetIds, new[] { widget.Id });
            // The update broadcast is delivered synchronously on the calling thread, before
            // AddWidget returns, where Android queues it for the app's main thread.
            widget.Provider().OnReceive(Android.App.Application.Context, intent);
            return widget;
        }

        /// <summary>Host hook: resizes a widget (in dp) and tells its provider.</summary>
        public void SetOptions(int appWidgetId, int minWidthDp, int minHeightDp)
        {
            var widget = Find(appWidgetId);
            widget.Options.PutInt(OptionAppwidgetMinWidth, minWidthDp);
            widget.Options.PutInt(OptionAppwidgetMaxWidth, minWidthDp);
            widget.Options.PutInt(OptionAppwidgetMinHeight, minHeightDp);
            widget.Options.PutInt(OptionAppwidgetMaxHeight, minHeightDp);
            var intent = new Intent(Android.App.Application.Context, widget.ProviderType).SetAction(ActionAppwidgetOptionsChanged);
            intent.PutExtra(ExtraAppwidgetId, appWidgetId);
            intent.PutExtra(ExtraAppwidgetOptions, widget.Options);
            widget.Provider().OnReceive(Android.App.Application.Context, intent);
        }

        private Widget Find(int appWidgetId)
        {
            lock (Widgets) return Widgets.First(w => w.Id == appWidgetId);
        }

        public int[] GetAppWidgetIds(ComponentName provider)
        {
            lock (Widgets) return Widgets.Where(w => w.ClassName == provider.ClassName).Select(w => w.Id).ToArray();
        }

        public Bundle GetAppWidgetOptions(int appWidgetId) => Find(appWidgetId).Options;

        public void UpdateAppWidget(ComponentName provider, RemoteViews views)
        {
            foreach (var id in GetAppWidgetIds(provider)) UpdateAppWidget(id, views);
        }

        public void UpdateAppWidget(int appWidgetId, RemoteViews views)
        {
            var widget = Find(appWidgetId);
            widget.Views = views;
            widget.UpdateCount++;
        }

        public void NotifyAppWidgetViewDataChanged(int[] appWidgetIds, int viewId)
        {
            // Only counts the call, where Android also has each widget's collection adapter reload
            // its data.
            foreach (var id in appWidgetIds) Find(id).DataChangedCount++;
        }

        public sealed class Widget
        {
            internal Widget(int id, Type providerType, Bundle options)
            {
                Id = id;
                ProviderType = providerType;
                Options = options;
            }

            public int Id { get; }
            public Type ProviderType { get; }
            public string ClassName => Java.Lang.Class.FromType(ProviderType).Name;
            public Bundle Options { get; }
            public RemoteViews Views { get; internal set; }
            public int UpdateCount { get; internal set; }
            public int DataChangedCount { get; internal set; }

            internal AppWidgetProvider Provider() => (AppWidgetProvider)Activator.CreateInstance(ProviderType);

            /// <summary>Host hook: the widget as the home screen shows it (null before its first update).</summary>
            public View Render(Context context) => Views?.Apply(context, null);
        }
    }

    public class AppWidgetProvider : BroadcastReceiver
    {
        public AppWidgetProvider() { }

        /// <summary>Dispatches the widget broadcasts to OnUpdate / OnAppWidgetOptionsChanged, as Android does.</summary>
        public override void OnReceive(Context context, Intent intent)
        {
            var manager = AppWidgetManager.GetInstance(context);
            // Only these two broadcasts are dispatched, where Android's provider also routes the
            // deleted, enabled, disabled and restored broadcasts to hooks of their own.
            switch (intent.Action)
            {
                case AppWidgetManager.ActionAppwidgetUpdate:
                    var ids = intent.GetIntArrayExtra(AppWidgetManager.ExtraAppwidgetIds);
                    if (ids != null && ids.Length > 0) OnUpdate(context, manager, ids);
                    break;
                case AppWidgetManager.ActionAppwidgetOptionsChanged:
                    // Android calls the hook only when both extras are present; here a missing id
                    // gives 0 and a missing options bundle gives null.
                    OnAppWidgetOptionsChanged(context, manager, intent.GetIntExtra(AppWidgetManager.ExtraAppwidgetId, 0), intent.GetBundleExtra(AppWidgetManager.ExtraAppwidgetOptions));
                    break;
            }
        }

        public virtual void OnUpdate(Context context, AppWidgetManager appWidgetManager, int[] appWidgetIds) { }

        public virtual void OnAppWidgetOptionsChanged(Context context, AppWidgetManager appWidgetManager, int appWidgetId, Bundle newOptions) { }
    }
}

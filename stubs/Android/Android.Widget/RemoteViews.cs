// Stands in for Mono.Android's Android.Widget.RemoteViews and RemoteViewsService: a RemoteViews records the
// actions done to the views of its layout; Apply(context, parent) inflates the layout and performs them (texts,
// colours, visibility, nested views, click pending intents; a collection view gets its items from the
// RemoteViewsService of its remote adapter and their fill-in intents complete the collection's template), as a
// home screen does when it shows a widget.
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Views;

namespace Android.Widget
{
    /// <summary>
    /// Each setter records an action with a description, and Apply inflates the layout, runs the
    /// actions on views found by id in order, then fills each collection from a newly created
    /// RemoteViewsService factory.
    /// </summary>
    public class RemoteViews : Java.Lang.Object
    {
        private readonly List<(int ViewId, Action<View, PendingIntent> Apply, string Description)> _actions = new List<(int, Action<View, PendingIntent>, string)>();

        public RemoteViews(string packageName, int layoutId)
        {
            Package = packageName;
            LayoutId = layoutId;
        }

        public string Package { get; }
        public int LayoutId { get; }

        /// <summary>Host hook: what was done, in order.</summary>
        public IEnumerable<string> Actions => _actions.Select(a => (Android.Runtime.ResourceIdManager.GetName(a.ViewId) ?? a.ViewId.ToString()) + ": " + a.Description);

        private void Add(int viewId, string description, Action<View, PendingIntent> apply) => _actions.Add((viewId, apply, description));

        public void SetTextViewText(int viewId, string text) => Add(viewId, "text=" + text, (v, _) => ((TextView)v).Text = text);

        public void SetTextColor(int viewId, Color color) => Add(viewId, "textColor=" + color, (v, _) => ((TextView)v).SetTextColor(color));

        public void SetViewVisibility(int viewId, ViewStates visibility) => Add(viewId, "visibility=" + visibility, (v, _) => v.Visibility = visibility);

        /// <summary>Calls an int setter of the view by its Java name (those of View and ImageView the app uses).</summary>
        public void SetInt(int viewId, string methodName, int value) => Add(viewId, methodName + "(" + value + ")", (v, _) =>
        {
            // Only three int setters are handled here; Android's RemoteViews finds the named
            // setter on the view's class by reflection, so any remotable int setter works there.
            switch (methodName)
            {
                case "setBackgroundColor":
                    v.SetBackgroundColor(new Color(value));
                    break;
                // Android's setColorFilter(int) on an ImageView applies a colour filter in
                // SRC_ATOP mode; this stub sets the image tint list instead.
                case "setColorFilter":
                    ((ImageView)v).ImageTintList = Android.Content.Res.ColorStateList.ValueOf(new Color(value));
                    break;
                case "setImageAlpha":
                    // Android's setImageAlpha changes only the alpha of the image drawable; here
                    // the whole view's alpha changes, background included.
                    v.Alpha = value / 255f;
                    break;
                default:
                    throw new ActionException("view: " + v.GetType().Name + " can't use method with RemoteViews: " + methodName + "(int)");
            }
        });

        public void SetOnClickPendingIntent(int viewId, PendingIntent pendingIntent) => Add(viewId, "click=" + pendingIntent.Intent, (v, _) =>
        {
            v.Clickable = true;
            v.Click += (s, e) => pendingIntent.Send();
        });

        /// <summary>Completes the pending-intent template of the collection the item belongs to.</summary>
        public void SetOnClickFillInIntent(int viewId, Intent fillInIntent) => Add(viewId, "fillIn=" + fillInIntent, (v, template) =>
        {
            v.Clickable = true;
            v.Click += (s, e) => template?.Send(fillInIntent);
        });

        public void SetPendingIntentTemplate(int viewId, PendingIntent pendingIntentTemplate) => Add(viewId, "template=" + pendingIntentTemplate.Intent, (v, _) => ((CollectionState)v.Tag ?? Collection(v)).Template = pendingIntentTemplate);

        public void SetRemoteAdapter(int viewId, Intent intent) => Add(viewId, "adapter=" + intent, (v, _) => ((CollectionState)v.Tag ?? Collection(v)).Adapter = intent);

        public void SetEmptyView(int viewId, int emptyViewId) => Add(viewId, "emptyView=" + (Android.Runtime.ResourceIdManager.GetName(emptyViewId) ?? emptyViewId.ToString()), (v, _) => ((CollectionState)v.Tag ?? Collection(v)).EmptyViewId = emptyViewId);

        public void AddView(int viewId, RemoteViews nestedView) => Add(viewId, "addView(" + (Android.Runtime.ResourceIdManager.GetName(nestedView.LayoutId) ?? nestedView.LayoutId.ToString()) + ")", (v, template) =>
        {
            var group = (ViewGroup)v;
            group.AddView(nestedView.Apply(v.Context, group, template));
        });

        public void RemoveAllViews(int viewId) => Add(viewId, "removeAllViews", (v, _) => ((ViewGroup)v).RemoveAllViews());

        private static CollectionState Collection(View v)
        {
            var state = new CollectionState();
            v.Tag = state;
            return state;
        }

        public View Apply(Context context, ViewGroup parent) => Apply(context, parent, null);

        private View Apply(Context context, ViewGroup parent, PendingIntent template)
        {
            var root = LayoutInflater.From(context).Inflate(LayoutId, parent, false);
            foreach (var (viewId, apply, _) in _actions)
            {
                var target = root.FindViewById(viewId) ?? throw new ActionException("view " + (Android.Runtime.ResourceIdManager.GetName(viewId) ?? viewId.ToString()) + " not in the layout");
                apply(target, template);
            }
            FillCollections(context, root);
            return root;
        }

        /// <summary>Asks each collection's RemoteViewsService for its items and adds them.</summary>
        private static void FillCollections(Context context, View view)
        {
            if (view.Tag is CollectionState state && state.Adapter != null && view is ViewGroup list)
            {
                var service = (RemoteViewsService)Activator.CreateInstance(state.Adapter.ComponentType);
                var factory = service.OnGetViewFactory(state.Adapter);
                factory.OnCreate();
                factory.OnDataSetChanged();
                list.RemoveAllViews();
                for (int i = 0; i < factory.Count; i++) list.AddView(factory.GetViewAt(i).Apply(context, list, state.Template));
                factory.OnDestroy();
                if (state.EmptyViewId != 0)
                {
                    var empty = view.RootView.FindViewById(state.EmptyViewId);
                    if (empty != null) empty.Visibility = list.ChildCount == 0 ? ViewStates.Visible : ViewStates.Gone;
                }
            }
            if (view is ViewGroup group)
            {
                for (int i = 0; i < group.ChildCount; i++) FillCollections(context, group.GetChildAt(i));
            }
        }

        private sealed class CollectionState : Java.Lang.Object
        {
            public Intent Adapter;
            public PendingIntent Template;
            public int EmptyViewId;
        }

        public class ActionException : Exception
        {
            public ActionException(string message) : base(message) { }
        }
    }

    public abstract class RemoteViewsService : Android.App.Service
    {
        protected RemoteViewsService() { }

        public abstract IRemoteViewsFactory OnGetViewFactory(Intent intent);

        public interface IRemoteViewsFactory
        {
            int Count { get; }
            bool HasStableIds { get; }
            RemoteViews LoadingView { get; }
            int ViewTypeCount { get; }
            long GetItemId(int position);
            RemoteViews GetViewAt(int position);
            void OnCreate();
            void OnDataSetChanged();
            void OnDestroy();
        }
    }
}

// Stands in for Google's Material components the app uses: MaterialAlertDialogBuilder, FloatingActionButton (a plain image
// button), NavigationView (the drawer's menu, from app:menu;
// picking an item raises NavigationItemSelected - host hook Menu.PerformIdentifierAction), Snackbar (host hooks
// Snackbar.Shown and PerformAction) and TabLayout (tabs shown as child text views; host hook Tab.Select or a tap on
// a tab view).
using Android.Content;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.View.Menu;
using AndroidX.ViewPager.Widget;

namespace Google.Android.Material.Dialog
{
    /// <summary>The Material look of Android.App.AlertDialog's builder: the same dialog.</summary>
    public class MaterialAlertDialogBuilder : global::Android.App.AlertDialog.Builder
    {
        public MaterialAlertDialogBuilder(Context context) : base(context) { }
    }
}

namespace Google.Android.Material.FloatingActionButton
{
    public class FloatingActionButton : ImageButton
    {
        public FloatingActionButton(Context context) : base(context) { }

        public FloatingActionButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }
}

namespace Google.Android.Material.Navigation
{
    public class NavigationView : FrameLayout
    {
        private readonly MenuBuilder _menu;

        public NavigationView(Context context) : this(context, null) { }

        public NavigationView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            _menu = new MenuBuilder(context) { ItemSelected = OnItemSelected };
            var menu = (attrs as XmlAttributeSet)?.GetApp("menu");
            if (menu != null) new MenuInflater(context).Inflate(global::Android.Runtime.ResourceIdManager.ResolveReference(menu), _menu);
            var header = (attrs as XmlAttributeSet)?.GetApp("headerLayout");
            if (header != null) LayoutInflater.From(context).Inflate(global::Android.Runtime.ResourceIdManager.ResolveReference(header), this, true);
        }

        public IMenu Menu => _menu;

        public event EventHandler<NavigationItemSelectedEventArgs> NavigationItemSelected;

        private bool OnItemSelected(IMenuItem item)
        {
            var handlers = NavigationItemSelected;
            if (handlers == null) return false;
            var args = new NavigationItemSelectedEventArgs(true, item);
            handlers(this, args);
            return args.Handled;
        }

        public class NavigationItemSelectedEventArgs : EventArgs
        {
            public NavigationItemSelectedEventArgs(bool handled, IMenuItem menuItem)
            {
                Handled = handled;
                MenuItem = menuItem;
            }

            public bool Handled { get; set; }
            public IMenuItem MenuItem { get; }
        }
    }
}

namespace Google.Android.Material.Snackbar
{
    public abstract class BaseTransientBottomBar : Java.Lang.Object
    {
        public const int LengthIndefinite = -2;
        public const int LengthLong = 0;

        public bool IsShown { get; protected set; }

        public abstract void Show();
    }

    public class Snackbar : BaseTransientBottomBar
    {
        private Action<View> _action;

        private Snackbar(View view, string text, int duration)
        {
            View = view;
            Text = text;
            Duration = duration;
        }

        /// <summary>Host hook: the snackbars shown, in order (IsShown tells which still are).</summary>
        public static List<Snackbar> Shown { get; } = new List<Snackbar>();

        public View View { get; }
        public string Text { get; }
        public int Duration { get; }
        public string ActionText { get; private set; }

        /// <summary>
        /// Material's Snackbar.Make searches up from the view for a CoordinatorLayout or content
        /// frame and throws when it finds neither; this stub keeps whatever view it is given, with
        /// no search and no check.
        /// </summary>
        public static Snackbar Make(View view, string text, int duration) => new Snackbar(view, text, duration);

        public Snackbar SetAction(string text, Action<View> listener)
        {
            ActionText = text;
            _action = listener;
            return this;
        }

        /// <summary>
        /// Material shows one snackbar at a time and dismisses the one on screen when another is
        /// shown; here the new one is only appended to Shown, so an earlier one stays IsShown until
        /// Dismiss or PerformAction.
        /// </summary>
        public override void Show()
        {
            IsShown = true;
            lock (Shown) Shown.Add(this);
        }

        public void Dismiss() { IsShown = false; }

        /// <summary>Host hook: a tap on the action button (the snackbar then closes).</summary>
        public void PerformAction()
        {
            if (!IsShown) return;
            Dismiss();
            _action?.Invoke(View);
        }

        public override string ToString() => Text + (ActionText != null ? " [" + ActionText + "]" : "");
    }
}

namespace Google.Android.Material.Tabs
{
    public class TabLayout : LinearLayout
    {
        public const int GravityFill = 0;

        private readonly List<Tab> _tabs = new List<Tab>();
        private readonly List<IOnTabSelectedListener> _listeners = new List<IOnTabSelectedListener>();

        public TabLayout(Context context) : this(context, null) { }

        public TabLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public int TabGravity { get; set; } = GravityFill;
        public int TabTextColorNormal { get; private set; }
        public int TabTextColorSelected { get; private set; }
        public int SelectedTabIndicatorColor { get; private set; }

        /// <summary>Host hook: the tab selected now.</summary>
        public Tab SelectedTab { get; private set; }

        public event EventHandler<TabSelectedEventArgs> TabSelected;

        public Tab NewTab() => new Tab(this);

        public Tab GetTabAt(int index) => index >= 0 && index < _tabs.Count ? _tabs[index] : null;

        /// <summary>The first tab added becomes the selected one.</summary>
        public void AddTab(Tab tab)
        {
            tab.Position = _tabs.Count;
            _tabs.Add(tab);
            tab.View.Click += (s, e) => tab.Select();
            AddView(tab.View);
            if (_tabs.Count == 1) SelectTab(tab);
        }

        public void AddOnTabSelectedListener(IOnTabSelectedListener listener) => _listeners.Add(listener);

        /// <summary>
        /// Both color setters here only store the values; the tab views and the indicator keep
        /// their colors, where Material's TabLayout repaints them.
        /// </summary>
        public void SetTabTextColors(int normalColor, int selectedColor)
        {
            TabTextColorNormal = normalColor;
            TabTextColorSelected = selectedColor;
        }

        public void SetSelectedTabIndicatorColor(int color) { SelectedTabIndicatorColor = color; }

        /// <summary>
        /// Listeners are called in the order they were added; Material's TabLayout calls them from
        /// the last added to the first.
        /// </summary>
        internal void SelectTab(Tab tab)
        {
            var previous = SelectedTab;
            if (previous == tab)
            {
                foreach (var listener in _listeners.ToList()) listener.OnTabReselected(tab);
                return;
            }
            SelectedTab = tab;
            if (previous != null)
            {
                foreach (var listener in _listeners.ToList()) listener.OnTabUnselected(previous);
            }
            foreach (var listener in _listeners.ToList()) listener.OnTabSelected(tab);
            TabSelected?.Invoke(this, new TabSelectedEventArgs(tab));
        }

        public class Tab : Java.Lang.Object
        {
            private readonly TabLayout _parent;

            internal Tab(TabLayout parent)
            {
                _parent = parent;
                View = new TextView(parent.Context) { Clickable = true };
            }

            /// <summary>The tab's view in the tab strip.</summary>
            public TextView View { get; }

            public int Position { get; internal set; } = -1;

            public string Text => View.Text;

            public Drawable Icon { get; private set; }

            public bool IsSelected => _parent.SelectedTab == this;

            public Tab SetText(string text)
            {
                View.Text = text;
                return this;
            }

            public Tab SetIcon(int resId)
            {
                Icon = resId == 0 ? null : _parent.Resources.GetDrawable(resId);
                return this;
            }

            public Tab SetIcon(Drawable icon)
            {
                Icon = icon;
                return this;
            }

            public void Select() => _parent.SelectTab(this);
        }

        public class TabSelectedEventArgs : EventArgs
        {
            public TabSelectedEventArgs(Tab tab) { Tab = tab; }

            public Tab Tab { get; }
        }

        public interface IOnTabSelectedListener
        {
            void OnTabReselected(Tab tab);
            void OnTabSelected(Tab tab);
            void OnTabUnselected(Tab tab);
        }

        /// <summary>Selects the tab of the page the pager moved to.</summary>
        public class TabLayoutOnPageChangeListener : Java.Lang.Object, ViewPager.IOnPageChangeListener
        {
            private readonly TabLayout _tabLayout;

            public TabLayoutOnPageChangeListener(TabLayout tabLayout) { _tabLayout = tabLayout; }

            public void OnPageScrollStateChanged(int state) { }

            /// <summary>
            /// This is empty in this stub; Material's listener moves the selected-tab indicator as
            /// the pager scrolls.
            /// </summary>
            public void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels) { }

            public void OnPageSelected(int position)
            {
                var tab = _tabLayout.GetTabAt(position);
                if (tab != null && !tab.IsSelected) tab.Select();
            }
        }
    }
}

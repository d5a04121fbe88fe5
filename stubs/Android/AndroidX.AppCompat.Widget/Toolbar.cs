// Stands in for AndroidX AppCompat's Toolbar and PopupMenu: menus from InflateMenu whose items raise MenuItemClick
// when picked (host hook: Menu.PerformIdentifierAction(id, 0)), and the navigation button (host hook
// PerformNavigationClick: NavigationClick, or the up button of the support action bar).
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;
using AndroidX.AppCompat.View.Menu;

namespace AndroidX.AppCompat.Widget
{
    public class Toolbar : ViewGroup
    {
        private readonly MenuBuilder _menu;

        public Toolbar(Context context) : this(context, null) { }

        public Toolbar(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            _menu = new MenuBuilder(context) { ItemSelected = OnItemSelected };
            var title = Attr("title") ?? Attributes?.GetAttributeValue(null, "title");
            if (title != null) Title = LayoutInflater.ResolveText(context, title);
        }

        /// <summary>
        /// The title is only stored here, while AppCompat's Toolbar also shows it in a title text
        /// view that it adds among its children.
        /// </summary>
        public string Title { get; set; }
        public int TitleTextColor { get; private set; }
        public int SubtitleTextColor { get; private set; }
        public Drawable OverflowIcon { get; set; }
        public Drawable NavigationIcon { get; private set; }

        public IMenu Menu => _menu;

        /// <summary>The options menu of the activity whose support action bar this is (null otherwise).</summary>
        public MenuBuilder OptionsMenu { get; internal set; }

        internal App.AppCompatActivity ActionBarOf { get; set; }

        public event EventHandler<MenuItemClickEventArgs> MenuItemClick;
        public event EventHandler<NavigationClickEventArgs> NavigationClick;

        public void InflateMenu(int resId) => new MenuInflater(Context).Inflate(resId, _menu);

        public void SetNavigationIcon(Drawable icon) { NavigationIcon = icon; }

        public void SetNavigationIcon(int resId) { NavigationIcon = resId == 0 ? null : Resources.GetDrawable(resId); }

        public void SetTitleTextColor(int color) { TitleTextColor = color; }

        public void SetSubtitleTextColor(int color) { SubtitleTextColor = color; }

        private bool OnItemSelected(IMenuItem item)
        {
            var handlers = MenuItemClick;
            if (handlers == null) return false;
            var args = new MenuItemClickEventArgs(true, item);
            handlers(this, args);
            return args.Handled;
        }

        /// <summary>Host hook: a tap on the navigation (up / drawer) button.</summary>
        public bool PerformNavigationClick()
        {
            var handlers = NavigationClick;
            if (handlers != null)
            {
                handlers(this, new NavigationClickEventArgs());
                return true;
            }
            if (ActionBarOf?.SupportActionBar?.DisplayHomeAsUp == true) return ActionBarOf.PerformOptionsItemSelected(Android.Resource.Id.Home);
            return false;
        }

        /// <summary>
        /// Children are stacked as in a frame here, unlike AppCompat's Toolbar, which lines up the
        /// navigation button, title, menu and custom views along the bar.
        /// </summary>
        protected override void OnLayout(bool changed, int l, int t, int r, int b) => LayoutChildrenAsFrame(l, t, r, b);

        public class MenuItemClickEventArgs : EventArgs
        {
            public MenuItemClickEventArgs(bool handled, IMenuItem item)
            {
                Handled = handled;
                Item = item;
            }

            public bool Handled { get; set; }
            public IMenuItem Item { get; }
        }

        public class NavigationClickEventArgs : EventArgs
        {
        }
    }

    public class PopupMenu : Java.Lang.Object
    {
        private readonly MenuBuilder _menu;

        public PopupMenu(Context context, Android.Views.View anchor)
        {
            Context = context;
            Anchor = anchor;
            _menu = new MenuBuilder(context) { ItemSelected = OnItemSelected };
        }

        public Context Context { get; }
        public Android.Views.View Anchor { get; }

        public IMenu Menu => _menu;

        public event EventHandler<MenuItemClickEventArgs> MenuItemClick;

        public void Inflate(int menuRes) => new MenuInflater(Context).Inflate(menuRes, _menu);

        private bool OnItemSelected(IMenuItem item)
        {
            var handlers = MenuItemClick;
            if (handlers == null) return false;
            var args = new MenuItemClickEventArgs(true, item);
            handlers(this, args);
            return args.Handled;
        }

        public class MenuItemClickEventArgs : EventArgs
        {
            public MenuItemClickEventArgs(bool handled, IMenuItem item)
            {
                Handled = handled;
                Item = item;
            }

            public bool Handled { get; set; }
            public IMenuItem Item { get; }
        }
    }
}

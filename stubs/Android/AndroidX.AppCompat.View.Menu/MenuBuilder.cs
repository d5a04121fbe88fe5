// Stands in for AndroidX AppCompat's MenuBuilder/MenuItemImpl/MenuPopupHelper: the menus of toolbars, popup menus,
// the navigation drawer and the options menu. Host hooks: IMenu.PerformIdentifierAction(id, 0) picks an item as a
// tap does; MenuPopupHelper.Showing is the popup shown now (its Dismiss() closes it as a tap outside does).
using Android.Content;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;

namespace AndroidX.AppCompat.View.Menu
{
    public class MenuBuilder : Java.Lang.Object, IMenu
    {
        private readonly List<MenuItemImpl> _items = new List<MenuItemImpl>();

        public MenuBuilder(Context context) { Context = context; }

        public Context Context { get; }

        /// <summary>Called with the item picked; returns whether it was handled.</summary>
        internal Func<IMenuItem, bool> ItemSelected { get; set; }

        /// <summary>Called after an item was picked (a popup closes then).</summary>
        internal Action Closed { get; set; }

        public IMenuItem FindItem(int id) => _items.FirstOrDefault(i => i.ItemId == id);

        public IMenuItem Add(int groupId, int itemId, int order, string title)
        {
            var item = new MenuItemImpl(this, groupId, itemId, title);
            _items.Add(item);
            return item;
        }

        /// <summary>Host hook: the items, in order.</summary>
        public IReadOnlyList<MenuItemImpl> Items => _items;

        /// <summary>Host hook: picks the item with that id as a tap does.</summary>
        public bool PerformIdentifierAction(int id, int flags)
        {
            var item = (MenuItemImpl)FindItem(id);
            if (item == null || !item.IsEnabled || !item.IsVisible) return false;
            var handled = ItemSelected?.Invoke(item) ?? false;
            Closed?.Invoke();
            return handled;
        }
    }

    public class MenuItemImpl : Java.Lang.Object, IMenuItem
    {
        private readonly MenuBuilder _menu;
        private Drawable _icon;

        internal MenuItemImpl(MenuBuilder menu, int groupId, int itemId, string title)
        {
            _menu = menu;
            GroupId = groupId;
            ItemId = itemId;
            Title = title;
        }

        public int GroupId { get; }
        public int ItemId { get; }
        public string Title { get; private set; }
        public bool IsCheckable { get; private set; }
        public bool IsChecked { get; private set; }
        public bool IsVisible { get; private set; } = true;
        public bool IsEnabled { get; private set; } = true;
        public Android.Views.View ActionView { get; private set; }

        /// <summary>The drawable resource of the icon when it came from one (android:icon or SetIcon(int)).</summary>
        public int IconResourceId { get; internal set; }

        public Drawable Icon => _icon ?? (IconResourceId != 0 ? _menu.Context.Resources.GetDrawable(IconResourceId) : null);

        public IMenuItem SetChecked(bool @checked) { IsChecked = @checked; return this; }
        public IMenuItem SetCheckable(bool checkable) { IsCheckable = checkable; return this; }
        public IMenuItem SetIcon(Drawable icon) { _icon = icon; IconResourceId = 0; return this; }
        public IMenuItem SetIcon(int iconRes) { _icon = null; IconResourceId = iconRes; return this; }
        public IMenuItem SetTitle(string title) { Title = title; return this; }
        public IMenuItem SetVisible(bool visible) { IsVisible = visible; return this; }
        public IMenuItem SetEnabled(bool enabled) { IsEnabled = enabled; return this; }
        public IMenuItem SetActionView(Android.Views.View view) { ActionView = view; return this; }

        public override string ToString() => Title;
    }

    public class MenuPopupHelper : Java.Lang.Object
    {
        private PopupWindow.IOnDismissListener _onDismiss;

        public MenuPopupHelper(Context context, MenuBuilder menu, Android.Views.View anchorView)
        {
            Menu = menu;
            AnchorView = anchorView;
        }

        /// <summary>Host hook: the popup menu shown now (null when none).</summary>
        public static MenuPopupHelper Showing { get; private set; }

        public MenuBuilder Menu { get; }
        public Android.Views.View AnchorView { get; }
        public bool ForceShowIcon { get; private set; }

        public void SetForceShowIcon(bool forceShowIcon) { ForceShowIcon = forceShowIcon; }

        public void SetOnDismissListener(PopupWindow.IOnDismissListener listener) { _onDismiss = listener; }

        public void Show()
        {
            Showing?.Dismiss();
            Showing = this;
            Menu.Closed = Dismiss;
        }

        public void Dismiss()
        {
            if (Showing != this) return;
            Showing = null;
            _onDismiss?.OnDismiss();
        }
    }
}

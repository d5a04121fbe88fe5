// The host's view of the screen: the windows shown, bottom to top (MainActivity's content and its snackbars, the
// dialogs, the popup menu, the system's permission dialog), as one line per visible view (class, id name, text and
// state; Gone subtrees, closed drawers and the pages a pager does not show are left out), and the user's touches on
// them: tap, typing, picking an entry, menus. A touch reaches the topmost window only (as on Android, where a dialog
// takes all touches); a key names a view or menu item there by id name, by the text shown (or a field's hint) or by
// class, and of several matches the one drawn last (on top) wins.
using System.Text;
using Android.App;
using Android.Appwidget;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.View.Menu;
using AndroidX.Core.App;
using AndroidX.DrawerLayout.Widget;
using AndroidX.RecyclerView.Widget;
using AndroidX.ViewPager.Widget;
using Google.Android.Material.Navigation;
using Google.Android.Material.Snackbar;
using Google.Android.Material.Tabs;
using Fragment = AndroidX.Fragment.App.Fragment;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;
using WebView = Android.Webkit.WebView;

namespace Stubs.AndroidHost
{
    internal static class Screen
    {
        private sealed class Node
        {
            public int Depth;
            public string Line;
            public View View;
            public MenuBuilder Menu;
            public MenuItemImpl Item;
            public Snackbar Snackbar;
            public string Text;
            public Action Act;
        }

        private sealed class Scope
        {
            public string Title;
            public bool Modal = true;
            /// <summary>The root view of the window (the activity's or a dialog's), or the popup's menu.</summary>
            public View Root;
            public MenuBuilder Menu;
            public readonly List<Node> Nodes = new List<Node>();
        }

        /// <summary>The widgets printed last (by widget id), so that their buttons can be tapped.</summary>
        private static readonly Dictionary<int, (string Title, View View)> _widgets = new Dictionary<int, (string, View)>();

        private static IReadOnlyList<Fragment> Fragments => Program.Activity?.SupportFragmentManager.Fragments ?? new List<Fragment>();

        private static List<Dialog> Dialogs()
        {
            lock (Dialog.Showing) return Dialog.Showing.ToList();
        }

        /// <summary>A layout pass over each window that asked for one (as the view root does before drawing).</summary>
        public static bool LayoutWindows()
        {
            var windows = Dialogs().Select(d => d.Window).ToList();
            if (Program.Activity != null) windows.Insert(0, Program.Activity.Window);
            var laidOut = false;
            foreach (var window in windows)
            {
                if (!window.DecorView.IsLayoutRequested) continue;
                window.PerformLayout();
                laidOut = true;
            }
            return laidOut;
        }

        // ---- printing --------------------------------------------------------------------------------------------

        /// <summary>The windows bottom to top: the activity (with its snackbars), the dialogs, the popup menu, the
        /// system's permission dialog. Every window but the snackbars takes all touches (it is modal).</summary>
        private static List<Scope> Scopes()
        {
            var scopes = new List<Scope>();
            var fragments = Fragments;
            var activity = Program.Activity;
            if (activity != null)
            {
                var scope = new Scope { Title = "MainActivity (" + activity.LifecycleState + ")", Root = activity.Window.DecorView };
                AddChildren(scope, activity.Window.ContentParent, 0, fragments);
                scopes.Add(scope);
                List<Snackbar> snackbars;
                lock (Snackbar.Shown) snackbars = Snackbar.Shown.Where(s => s.IsShown).ToList();
                if (snackbars.Count > 0)
                {
                    var bar = new Scope { Title = "Snackbars", Modal = false };
                    foreach (var snackbar in snackbars)
                        bar.Nodes.Add(new Node { Snackbar = snackbar, Line = "Snackbar " + Quote(snackbar.Text) + (snackbar.ActionText != null ? " action=" + Quote(snackbar.ActionText) : "") });
                    scopes.Add(bar);
                }
            }
            else
            {
                scopes.Add(new Scope { Title = "home screen (MainActivity is not running)" });
            }
            foreach (var dialog in Dialogs())
            {
                var fragment = fragments.OfType<AndroidX.Fragment.App.DialogFragment>().FirstOrDefault(f => f.Dialog == dialog);
                var scope = new Scope { Title = "Dialog " + (fragment?.GetType().Name ?? dialog.GetType().Name), Root = dialog.Window.DecorView };
                AddChildren(scope, dialog.Window.ContentParent, 0, fragments);
                scopes.Add(scope);
            }
            if (MenuPopupHelper.Showing is { } popup)
            {
                var scope = new Scope { Title = "Popup menu", Menu = popup.Menu };
                AddMenu(scope, popup.Menu, 0);
                scopes.Add(scope);
            }
            if (PendingPermissionRequest() is { } request)
            {
                // Android's permission dialog; the answer goes to the permissions the app holds.
                var scope = new Scope { Title = "System dialog: allow the app " + string.Join(", ", request.Permissions) + "?" };
                scope.Nodes.Add(new Node { Text = "Allow", Line = "Button \"Allow\"", Act = () => AnswerPermissionRequest(true) });
                scope.Nodes.Add(new Node { Text = "Don't allow", Line = "Button \"Don't allow\"", Act = () => AnswerPermissionRequest(false) });
                scopes.Add(scope);
            }
            return scopes;
        }

        /// <summary>What a touch can reach: the topmost modal window (and the snackbars above the activity).</summary>
        private static List<Scope> TouchableScopes()
        {
            var scopes = Scopes();
            scopes.Reverse();
            var reachable = new List<Scope>();
            foreach (var scope in scopes)
            {
                reachable.Add(scope);
                if (scope.Modal) break;
            }
            return reachable;
        }

        private static int _permissionRequestsAnswered;

        private static (Activity Activity, string[] Permissions, int RequestCode)? PendingPermissionRequest()
        {
            lock (ActivityCompat.PermissionRequests)
            {
                return ActivityCompat.PermissionRequests.Count > _permissionRequestsAnswered ? ActivityCompat.PermissionRequests[_permissionRequestsAnswered] : null;
            }
        }

        /// <summary>The user's answer to the oldest open permission request (the back key denies it).</summary>
        public static bool AnswerPermissionRequest(bool allow)
        {
            if (PendingPermissionRequest() is not { } request) return false;
            _permissionRequestsAnswered++;
            if (allow)
            {
                lock (Android.Content.PM.PackageManager.GrantedPermissions)
                {
                    foreach (var permission in request.Permissions) Android.Content.PM.PackageManager.GrantedPermissions.Add(permission);
                    // Android keeps the grant for the next start.
                    File.WriteAllLines(Program.GrantsFile, Android.Content.PM.PackageManager.GrantedPermissions);
                }
            }
            return true;
        }

        public static void Print()
        {
            foreach (var scope in Scopes()) Print(scope);
        }

        private static void Print(Scope scope)
        {
            Console.WriteLine("== " + scope.Title);
            foreach (var node in scope.Nodes) Console.WriteLine(new string(' ', 2 * node.Depth + 2) + node.Line);
        }

        /// <summary>Renders a widget as the home screen shows it and prints it.</summary>
        public static void PrintWidget(AppWidgetManager.Widget widget)
        {
            View view;
            try
            {
                view = widget.Render(Program.ApplicationContext);
            }
            catch (Exception ex)
            {
                Console.WriteLine("error: widget " + widget.Id + " does not render: " + ex);
                return;
            }
            var scope = new Scope { Title = "Widget " + widget.Id + " " + widget.ProviderType.Name + " (" + widget.UpdateCount + " updates)" };
            if (view == null)
            {
                scope.Title += ": no views yet";
            }
            else
            {
                _widgets[widget.Id] = (scope.Title, view);
                Walk(scope, view, 0, "", new List<Fragment>());
            }
            Print(scope);
        }

        private static void AddChildren(Scope scope, ViewGroup group, int depth, IReadOnlyList<Fragment> fragments)
        {
            for (int i = 0; i < group.ChildCount; i++)
            {
                var child = group.GetChildAt(i);
                if (group is DrawerLayout drawer && IsClosedDrawer(drawer, child)) continue;
                var prefix = group is AdapterView and not Spinner || group is RecyclerView ? "[" + i + "] " : "";
                Walk(scope, child, depth, prefix, fragments);
            }
        }

        private static void Walk(Scope scope, View view, int depth, string prefix, IReadOnlyList<Fragment> fragments)
        {
            if (view.Visibility == ViewStates.Gone) return;
            scope.Nodes.Add(new Node { Depth = depth, View = view, Line = prefix + Describe(view, fragments) });
            if (view.Visibility == ViewStates.Invisible) return;
            switch (view)
            {
                case Toolbar toolbar:
                    if (toolbar.NavigationIcon != null)
                        scope.Nodes.Add(new Node { Depth = depth + 1, Text = "navigation", Line = "NavigationButton \"navigation\"", Act = () => toolbar.PerformNavigationClick() });
                    AddMenu(scope, toolbar.Menu as MenuBuilder, depth + 1);
                    AddMenu(scope, toolbar.OptionsMenu, depth + 1);
                    break;
                case NavigationView navigation:
                    AddMenu(scope, navigation.Menu as MenuBuilder, depth + 1);
                    break;
                case ViewPager pager:
                    if (pager.CurrentPageView != null) Walk(scope, pager.CurrentPageView, depth + 1, "page " + pager.CurrentItem + ": ", fragments);
                    return;
            }
            if (view is ViewGroup group) AddChildren(scope, group, depth + 1, fragments);
        }

        private static void AddMenu(Scope scope, MenuBuilder menu, int depth)
        {
            if (menu == null) return;
            foreach (var item in menu.Items.Where(i => i.IsVisible))
            {
                var line = new StringBuilder("MenuItem");
                var name = ResourceIdManager.GetName(item.ItemId);
                if (name != null) line.Append(" #").Append(name);
                if (!string.IsNullOrEmpty(item.Title)) line.Append(' ').Append(Quote(item.Title));
                if (item.IsCheckable || item.IsChecked) line.Append(item.IsChecked ? " [checked]" : " [unchecked]");
                if (!item.IsEnabled) line.Append(" [disabled]");
                if (item.ActionView is TextView badge && !string.IsNullOrEmpty(badge.Text)) line.Append(" badge=").Append(Quote(badge.Text));
                scope.Nodes.Add(new Node { Depth = depth, Menu = menu, Item = item, Line = line.ToString() });
            }
        }

        /// <summary>A drawer child (layout_gravity start/left/end/right) that is not open.</summary>
        private static bool IsClosedDrawer(DrawerLayout drawer, View child)
        {
            var gravity = (int)((child.LayoutParameters as FrameLayout.LayoutParams)?.Gravity ?? (GravityFlags)(-1));
            if (gravity == -1 || ((gravity & 7) != 3 && (gravity & 7) != 5)) return false;
            return !drawer.IsDrawerOpen(gravity);
        }

        private static string Describe(View view, IReadOnlyList<Fragment> fragments)
        {
            var line = new StringBuilder(view.GetType().Name);
            var name = IdName(view.Id);
            if (name != null) line.Append(" #").Append(name);
            var fragment = fragments.FirstOrDefault(f => f.View == view);
            if (fragment != null) line.Append(" (").Append(fragment.GetType().Name).Append(')');
            switch (view)
            {
                case DatePicker date:
                    line.Append(" date=").Append(date.DateTime.ToString("yyyy-MM-dd"));
                    break;
                case TimePicker time:
                    line.Append(" time=").Append(time.Hour.ToString("00")).Append(':').Append(time.Minute.ToString("00"));
                    break;
                case WebView web:
                    line.Append(" url=").Append(web.Url);
                    break;
                case ImageView image when image.ImageResourceId != 0:
                    line.Append(" src=").Append(ResourceIdManager.GetName(image.ImageResourceId) ?? image.ImageResourceId.ToString("x"));
                    break;
                case Spinner spinner:
                    line.Append(" selected=").Append(spinner.SelectedItemPosition).Append('/').Append(spinner.Count);
                    break;
                case Toolbar toolbar when !string.IsNullOrEmpty(toolbar.Title):
                    line.Append(' ').Append(Quote(toolbar.Title));
                    break;
                case ViewPager pager:
                    line.Append(" page=").Append(pager.CurrentItem).Append('/').Append(pager.Adapter?.Count ?? 0);
                    break;
                case TextView text:
                    if (!string.IsNullOrEmpty(text.Text)) line.Append(' ').Append(Quote(text.Text));
                    else if (!string.IsNullOrEmpty(text.Hint)) line.Append(" hint=").Append(Quote(text.Hint));
                    if (text is CompoundButton compound) line.Append(compound.Checked ? " [checked]" : " [unchecked]");
                    if (text.Parent is TabLayout tabs && tabs.SelectedTab?.View == text) line.Append(" [selected]");
                    break;
            }
            if (!view.Enabled) line.Append(" [disabled]");
            if (view.Visibility == ViewStates.Invisible) line.Append(" [invisible]");
            return line.ToString();
        }

        private static string IdName(int id) => id == -1 || id == 0 ? null : ResourceIdManager.GetName(id) ?? "0x" + id.ToString("x");

        private static string Quote(string text) => "\"" + text.Replace("\\", "\\\\").Replace("\n", "\\n").Replace("\"", "\\\"") + "\"";

        // ---- finding what a key names ----------------------------------------------------------------------------

        /// <summary>The node the key names in what a touch can reach: by id name, else by text or hint, else by class
        /// name (the toolbar's up/drawer button is "navigation"). The widgets printed last come after the app's windows (as if the user went home to tap them).</summary>
        private static Node Find(string key, Func<Node, bool> accept)
        {
            var scopes = TouchableScopes();
            foreach (var (title, view) in _widgets.Values)
            {
                var scope = new Scope { Title = title };
                Walk(scope, view, 0, "", new List<Fragment>());
                scopes.Add(scope);
            }
            foreach (var scope in scopes)
            {
                var candidates = scope.Nodes.Where(accept).ToList();
                // The last match is the one drawn on top (Android looks for the view under the finger from the top).
                var node = candidates.LastOrDefault(n => Same(NodeIdName(n), key))
                           ?? candidates.LastOrDefault(n => Same(NodeText(n), key) || Same((n.View as TextView)?.Hint, key))
                           ?? candidates.LastOrDefault(n => n.View != null && Same(n.View.GetType().Name, key));
                if (node != null) return node;
            }
            Console.WriteLine("nothing matches '" + key + "' in the topmost window (" + scopes[0].Title + ")");
            return null;
        }

        private static bool Same(string a, string key) =>
            a != null && (string.Equals(a.Trim(), key, StringComparison.OrdinalIgnoreCase)
                          || a.StartsWith("android:", StringComparison.Ordinal) && string.Equals(a.Substring(8), key, StringComparison.OrdinalIgnoreCase));

        private static string NodeIdName(Node node) => node.Item != null ? ResourceIdManager.GetName(node.Item.ItemId) : node.View != null ? IdName(node.View.Id) : null;

        private static string NodeText(Node node) => node.Item?.Title ?? (node.View as TextView)?.Text ?? node.Snackbar?.ActionText ?? node.Text;

        /// <summary>The texts shown in a view's subtree, for listing entries.</summary>
        private static string Texts(View view)
        {
            var texts = new List<string>();
            void Collect(View v)
            {
                if (v == null || v.Visibility == ViewStates.Gone) return;
                if (v is TextView t && !string.IsNullOrEmpty(t.Text)) texts.Add(t.Text.Replace("\n", " "));
                if (v is ViewGroup g) for (int i = 0; i < g.ChildCount; i++) Collect(g.GetChildAt(i));
            }
            Collect(view);
            return string.Join(" | ", texts);
        }

        // ---- touches ---------------------------------------------------------------------------------------------

        public static bool Tap(string key)
        {
            var node = Find(key, n => true);
            if (node == null) return false;
            Console.WriteLine("-- tap " + node.Line);
            if (node.Act != null) node.Act();
            else if (node.Snackbar != null) node.Snackbar.PerformAction();
            else if (node.Item != null)
            {
                if (!node.Menu.PerformIdentifierAction(node.Item.ItemId, 0)) Console.WriteLine("(nothing handled the item)");
            }
            else TapView(node.View);
            return true;
        }

        /// <summary>A tap reaches the view under the finger, or the nearest parent that takes clicks; an item view of
        /// a list is clicked as a list item when it does not take the click itself.</summary>
        private static void TapView(View view)
        {
            for (var v = view; v != null; v = v.Parent as View)
            {
                if (!v.Enabled)
                {
                    Console.WriteLine("(" + v.GetType().Name + " is disabled)");
                    return;
                }
                if (v is Spinner)
                {
                    Console.WriteLine("(a spinner opens its entries: 'select ID N' picks one)");
                    return;
                }
                if (v.PerformClick() || v.Clickable) return;
                if (TapBelow(v)) return;
                if (v.Parent is AdapterView list and not Spinner)
                {
                    var position = IndexOf(list, v);
                    list.PerformItemClick(v, position, ItemId(list, position));
                    return;
                }
            }
            Console.WriteLine("(nothing takes a tap there)");
        }

        /// <summary>A touch a view does not take goes on to the siblings drawn below it under the finger (the view's
        /// centre), as Android's ViewGroup dispatches it; e.g. a grid cell that spans the rows under its buttons.</summary>
        private static bool TapBelow(View view)
        {
            if (view.Parent is not ViewGroup group || group is AdapterView) return false;
            int x = (view.Left + view.Right) / 2, y = (view.Top + view.Bottom) / 2;
            for (var i = IndexOf(group, view) - 1; i >= 0; i--)
            {
                var below = group.GetChildAt(i);
                if (below.Visibility != ViewStates.Visible || !below.Enabled || x < below.Left || x >= below.Right || y < below.Top || y >= below.Bottom) continue;
                if (below.PerformClick() || below.Clickable) return true;
            }
            return false;
        }

        /// <summary>A long press on one view and a drop on another: the long press starts the app's drag; Android then
        /// sends Started to every view of the window, Entered and Drop to the view under the finger (or its nearest
        /// parent) that took Started, and Ended to all that took it.</summary>
        public static bool Drag(string fromKey, string toKey)
        {
            var from = Find(fromKey, n => n.View != null);
            var to = from == null ? null : Find(toKey, n => n.View != null);
            if (to == null) return false;
            Console.WriteLine("-- drag " + from.Line + " to " + to.Line);
            var before = View.CurrentDrag;
            for (var v = from.View; v != null && View.CurrentDrag == before; v = v.Parent as View)
            {
                if (v.PerformLongClick()) break;
                if (v.Parent is AdapterView list and not Spinner && list.PerformItemLongClick(v, IndexOf(list, v), ItemId(list, IndexOf(list, v)))) break;
            }
            var drag = View.CurrentDrag;
            if (drag == before)
            {
                Console.WriteLine("(a long press there starts no drag)");
                return true;
            }
            var listening = AllViews(to.View.RootView).Where(v => v.DispatchDragEvent(new DragEvent(DragAction.Started, null, drag.LocalState))).ToList();
            var target = to.View;
            while (target != null && !listening.Contains(target)) target = target.Parent as View;
            var dropped = false;
            if (target == null) Console.WriteLine("(nothing there takes a drop)");
            else
            {
                target.DispatchDragEvent(new DragEvent(DragAction.Entered, null, drag.LocalState));
                dropped = target.DispatchDragEvent(new DragEvent(DragAction.Drop, drag.Data, drag.LocalState));
            }
            foreach (var view in listening) view.DispatchDragEvent(new DragEvent(DragAction.Ended, null, drag.LocalState, dropped));
            return true;
        }

        private static int IndexOf(ViewGroup group, View child)
        {
            for (int i = 0; i < group.ChildCount; i++)
            {
                if (group.GetChildAt(i) == child) return i;
            }
            return -1;
        }

        private static long ItemId(AdapterView list, int position) =>
            (list as ListView)?.Adapter?.GetItemId(position) ?? (list as GridView)?.Adapter?.GetItemId(position) ?? position;

        public static bool Type(string key, string text)
        {
            var node = Find(key, n => n.View is EditText or DatePicker or TimePicker);
            if (node == null) return false;
            Console.WriteLine("-- type into " + node.Line);
            switch (node.View)
            {
                case EditText edit:
                    if (!edit.Type(text)) Console.WriteLine("(the field takes no text: it is read-only or disabled)");
                    else if (Program.Activity != null) Program.Activity.CurrentFocus = edit;
                    break;
                case DatePicker date:
                    if (DateTime.TryParseExact(text, "yyyy-MM-dd", null, System.Globalization.DateTimeStyles.None, out var day)) date.UpdateDate(day.Year, day.Month - 1, day.Day);
                    else Console.WriteLine("(a date is yyyy-MM-dd)");
                    break;
                case TimePicker time:
                    if (TimeSpan.TryParseExact(text, "h\\:mm", null, out var clock))
                    {
                        time.Hour = clock.Hours;
                        time.Minute = clock.Minutes;
                    }
                    else Console.WriteLine("(a time is HH:mm)");
                    break;
            }
            return true;
        }

        /// <summary>Picks entry <paramref name="position"/> (or lists the entries when it is negative).</summary>
        public static bool Select(string key, int position)
        {
            // The key may name the picker or a view in it (e.g. the label of a spinner's selected entry).
            var node = Find(key, n => Picker(n.View) != null);
            if (node == null) return false;
            var view = Picker(node.View);
            List<string> entries = view switch
            {
                Spinner spinner => spinner.DropDownViews().Select(Texts).ToList(),
                // A cursor's rows show as their views' texts.
                AutoCompleteTextView auto => Enumerable.Range(0, auto.Adapter?.Count ?? 0).Select(i => (auto.Adapter is AndroidX.CursorAdapter.Widget.CursorAdapter ? null : auto.Adapter.GetItem(i)?.ToString())
                    ?? Texts(auto.Adapter.GetView(i, null, null))).ToList(),
                TabLayout tabs => Enumerable.Range(0, tabs.ChildCount).Select(i => tabs.GetTabAt(i)?.Text).Where(t => t != null).ToList(),
                ViewPager pager => Enumerable.Range(0, pager.Adapter?.Count ?? 0).Select(i => "page " + i + (i == pager.CurrentItem ? " (shown)" : "")).ToList(),
                _ => Enumerable.Range(0, ((ViewGroup)view).ChildCount).Select(i => Texts(((ViewGroup)view).GetChildAt(i))).ToList()
            };
            if (position < 0 || position >= entries.Count)
            {
                if (position >= 0) Console.WriteLine("(no entry " + position + ")");
                Console.WriteLine("entries of " + Describe(view, Fragments) + ":");
                for (int i = 0; i < entries.Count; i++) Console.WriteLine("  [" + i + "] " + entries[i]);
                return false;
            }
            Console.WriteLine("-- select [" + position + "] " + entries[position] + " in " + Describe(view, Fragments));
            switch (view)
            {
                case Spinner spinner:
                    spinner.SetSelection(position);
                    break;
                case AdapterView list:
                    list.PerformItemClick(list.GetChildAt(position), position, ItemId(list, position));
                    break;
                case AutoCompleteTextView auto:
                    auto.PerformCompletion(position);
                    break;
                case TabLayout tabs:
                    tabs.GetTabAt(position).Select();
                    break;
                case ViewPager pager:
                    pager.SetCurrentItem(position, true);
                    break;
                case RecyclerView recycler:
                    TapView(recycler.GetChildAt(position));
                    break;
            }
            return true;
        }

        /// <summary>The view or its nearest parent that has entries to pick.</summary>
        private static View Picker(View view)
        {
            for (var v = view; v != null; v = v.Parent as View)
            {
                if (v is AdapterView or TabLayout or ViewPager or AutoCompleteTextView or RecyclerView) return v;
            }
            return null;
        }

        /// <summary>Picks an item of the options menu, a drawer or toolbar menu or the popup menu (shown or not);
        /// "home" is the toolbar's drawer (up) button.</summary>
        public static bool Menu(string key)
        {
            // The menus of the topmost window: the popup's, a dialog's toolbars, or the activity's options menu, toolbars
            // and drawer.
            var top = TouchableScopes().Last();
            var activity = top.Root != null && top.Root == Program.Activity?.Window.DecorView ? Program.Activity : null;
            if (key.Equals("home", StringComparison.OrdinalIgnoreCase) && activity != null)
            {
                Console.WriteLine("-- toolbar home button");
                activity.PerformOptionsItemSelected(Android.Resource.Id.Home);
                return true;
            }
            var menus = new List<MenuBuilder>();
            if (top.Menu != null) menus.Add(top.Menu);
            if (activity?.OptionsMenu is MenuBuilder options) menus.Add(options);
            foreach (var view in top.Root == null ? Enumerable.Empty<View>() : AllViews(top.Root))
            {
                if (view is Toolbar toolbar && toolbar.Menu is MenuBuilder toolbarMenu) menus.Add(toolbarMenu);
                if (view is NavigationView navigation && navigation.Menu is MenuBuilder drawerMenu) menus.Add(drawerMenu);
            }
            foreach (var match in new Func<MenuItemImpl, bool>[] { i => Same(ResourceIdManager.GetName(i.ItemId), key), i => Same(i.Title, key) })
            {
                foreach (var menu in menus)
                {
                    var item = menu.Items.FirstOrDefault(match);
                    if (item == null) continue;
                    Console.WriteLine("-- menu " + (ResourceIdManager.GetName(item.ItemId) ?? "") + " " + Quote(item.Title ?? ""));
                    if (!menu.PerformIdentifierAction(item.ItemId, 0)) Console.WriteLine("(nothing handled the item: hidden, disabled or not taken)");
                    return true;
                }
            }
            Console.WriteLine("no menu item '" + key + "' in the topmost window (" + top.Title + ")");
            return false;
        }

        private static IEnumerable<View> AllViews(View view)
        {
            yield return view;
            if (view is not ViewGroup group) yield break;
            for (int i = 0; i < group.ChildCount; i++)
            {
                foreach (var child in AllViews(group.GetChildAt(i))) yield return child;
            }
        }

        /// <summary>Closes an open drawer of the activity (DrawerLayout takes the back key while a drawer is open).</summary>
        public static bool CloseOpenDrawer()
        {
            foreach (var drawer in AllViews(Program.Activity.Window.DecorView).OfType<DrawerLayout>())
            {
                if (!drawer.IsDrawerOpen((int)GravityFlags.Start) && !drawer.IsDrawerOpen((int)GravityFlags.End)) continue;
                drawer.CloseDrawers();
                return true;
            }
            return false;
        }
    }
}

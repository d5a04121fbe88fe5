// Stands in for Mono.Android's Android.Views menus: IMenu/IMenuItem (implemented by AndroidX's MenuBuilder and
// MenuItemImpl) and MenuInflater, which reads the app's menu resource files (res/menu/*.xml, recorded by
// Android.Runtime.ResourceIdManager.AddResourceDirectory): items with android:id, title, icon, visible, enabled,
// checkable, checked, and app:actionLayout / app:actionViewClass for an action view; groups and sub-menus are
// read as plain items.
using System.Xml.Linq;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using AndroidX.AppCompat.View.Menu;

namespace Android.Views
{
    public interface IMenu
    {
        IMenuItem FindItem(int id);
        IMenuItem Add(int groupId, int itemId, int order, string title);
        /// <summary>Selects the item as a tap does (host hook on Android too).</summary>
        bool PerformIdentifierAction(int id, int flags);
    }

    public interface IMenuItem
    {
        int ItemId { get; }
        string Title { get; }
        Drawable Icon { get; }
        bool IsChecked { get; }
        View ActionView { get; }
        IMenuItem SetChecked(bool @checked);
        IMenuItem SetIcon(Drawable icon);
        IMenuItem SetIcon(int iconRes);
        IMenuItem SetTitle(string title);
        IMenuItem SetVisible(bool visible);
    }

    public class MenuInflater : Java.Lang.Object
    {
        private readonly Context _context;

        public MenuInflater(Context context) { _context = context; }

        public void Inflate(int menuRes, IMenu menu)
        {
            var path = ResourceIdManager.GetFile(menuRes) ?? throw new Android.Content.Res.Resources.NotFoundException("Menu resource ID #0x" + menuRes.ToString("x"));
            var root = XDocument.Load(path).Root;
            AddItems(root, menu, 0);
        }

        private void AddItems(XElement parent, IMenu menu, int groupId)
        {
            XNamespace android = XmlAttributeSet.AndroidNamespace;
            foreach (var element in parent.Elements())
            {
                switch (element.Name.LocalName)
                {
                    case "group":
                        // Only the group's id is read; Android also applies a group's visible,
                        // enabled and checkableBehavior attributes to its items.
                        AddItems(element, menu, ResourceIdManager.ResolveReference((string)element.Attribute(android + "id")));
                        break;
                    case "item":
                        AddItem(element, menu, groupId);
                        var subMenu = element.Element("menu");
                        if (subMenu != null) AddItems(subMenu, menu, groupId);
                        break;
                }
            }
        }

        private void AddItem(XElement element, IMenu menu, int groupId)
        {
            XNamespace android = XmlAttributeSet.AndroidNamespace;
            string App(string name) => element.Attributes().FirstOrDefault(a => a.Name.LocalName == name && a.Name.Namespace != android)?.Value;
            string Android(string name) => (string)element.Attribute(android + name);

            var id = ResourceIdManager.ResolveReference(Android("id"));
            // Order is always 0; android:orderInCategory and android:menuCategory, which Android
            // uses to place the item, are ignored.
            var item = (MenuItemImpl)menu.Add(groupId, id, 0, LayoutInflater.ResolveText(_context, Android("title")));
            var icon = Android("icon");
            if (icon != null) item.IconResourceId = ResourceIdManager.ResolveReference(icon);
            // Only the literal strings count here; Android also resolves boolean resource
            // references such as @bool/name.
            if (Android("visible") == "false") item.SetVisible(false);
            if (Android("enabled") == "false") item.SetEnabled(false);
            if (Android("checkable") == "true") item.SetCheckable(true);
            if (Android("checked") == "true") item.SetChecked(true);
            var actionLayout = App("actionLayout") ?? Android("actionLayout");
            var actionViewClass = App("actionViewClass") ?? Android("actionViewClass");
            // app:showAsAction and app:actionProviderClass, which Android reads, are ignored here.
            if (actionLayout != null) item.SetActionView(LayoutInflater.From(_context).Inflate(ResourceIdManager.ResolveReference(actionLayout), null));
            else if (actionViewClass != null) item.SetActionView(LayoutInflater.CreateView(_context, actionViewClass, new XmlAttributeSet(Array.Empty<(string, string, string)>())));
        }
    }
}

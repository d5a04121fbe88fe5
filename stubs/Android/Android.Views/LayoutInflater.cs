// Stands in for Mono.Android's Android.Views.LayoutInflater: builds views from the app's layout resource files
// (res/layout/*.xml, recorded by Android.Runtime.ResourceIdManager.AddResourceDirectory). Element names resolve as
// Android does: a plain name is tried as android.widget.X, android.webkit.X, android.app.X and android.view.X;
// a dotted name is a class (the Java name of an AndroidX/Material view, or the managed name of an app view,
// namespace case ignored; Xamarin's lower-cased namespaces work too). Host hook: LayoutInflater.ViewTypes maps
// element names to types directly. Each view is built with its (Context, IAttributeSet) constructor, which reads
// android:id ("@+id/name" -> the id table), text, visibility and the like; <include>, <merge> and <view class>
// are followed. Framework layouts the app uses (simple_list_item_2, ...) are built in code.
using System.Collections.Concurrent;
using System.Reflection;
using System.Xml.Linq;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Widget;

namespace Android.Views
{
    public class LayoutInflater : Java.Lang.Object
    {
        private static readonly string[] _prefixes = { "Android.Widget.", "Android.Webkit.", "Android.App.", "Android.Views." };
        private static readonly ConcurrentDictionary<string, Type> _resolved = new ConcurrentDictionary<string, Type>(StringComparer.OrdinalIgnoreCase);

        /// <summary>Host hook: element name -> view type, consulted before the name rules.</summary>
        public static ConcurrentDictionary<string, Type> ViewTypes { get; } = new ConcurrentDictionary<string, Type>(StringComparer.Ordinal);

        protected LayoutInflater(Context context) { Context = context; }

        public Context Context { get; }

        public static LayoutInflater From(Context context) => new LayoutInflater(context);

        public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);

        /// <summary>Inflates the layout; attached to <paramref name="root"/> the root is returned, otherwise the new view
        /// (with layout params made by root when it is given).</summary>
        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            var framework = FrameworkLayout(resource);
            if (framework != null) return Finish(framework, null, root, attachToRoot);

            var path = ResourceIdManager.GetFile(resource) ?? throw new Android.Content.Res.Resources.NotFoundException("Layout resource ID #0x" + resource.ToString("x"));
            var element = XDocument.Load(path).Root;
            if (element.Name.LocalName == "merge")
            {
                if (root == null || !attachToRoot) throw new InflateException("<merge /> can be used only with a valid ViewGroup root and attachToRoot=true");
                InflateChildren(element, root);
                return root;
            }
            var attrs = Attributes(element);
            var view = CreateViewFromElement(element, attrs);
            if (view is ViewGroup group) InflateChildren(element, group);
            return Finish(view, attrs, root, attachToRoot);
        }

        private static View Finish(View view, XmlAttributeSet attrs, ViewGroup root, bool attachToRoot)
        {
            if (root == null) return view;
            var lp = root.GenerateLayoutParamsFromXml(attrs);
            if (attachToRoot)
            {
                root.AddView(view, lp);
                return root;
            }
            view.LayoutParameters = lp;
            return view;
        }

        private void InflateChildren(XElement parentElement, ViewGroup parent)
        {
            foreach (var element in parentElement.Elements())
            {
                var name = element.Name.LocalName;
                if (name == "requestFocus" || name == "tag") continue;
                if (name == "include")
                {
                    var layout = ResourceIdManager.ResolveReference((string)element.Attribute("layout"));
                    var includeAttrs = Attributes(element);
                    var before = parent.ChildCount;
                    Inflate(layout, parent, true);
                    // <include android:id=...> renames the included root, and its layout_* attributes replace the root's.
                    if (parent.ChildCount == before + 1)
                    {
                        var included = parent.GetChildAt(before);
                        var id = includeAttrs.GetAndroid("id");
                        if (id != null) included.Id = ResourceIdManager.ResolveReference(id);
                        if (includeAttrs.GetAndroid("layout_width") != null) included.LayoutParameters = parent.GenerateLayoutParamsFromXml(includeAttrs);
                    }
                    continue;
                }
                var attrs = Attributes(element);
                var view = CreateViewFromElement(element, attrs);
                if (view is ViewGroup group) InflateChildren(element, group);
                parent.AddView(view, parent.GenerateLayoutParamsFromXml(attrs));
            }
        }

        private static XmlAttributeSet Attributes(XElement element) =>
            new XmlAttributeSet(element.Attributes().Where(a => !a.IsNamespaceDeclaration).Select(a => (a.Name.NamespaceName, a.Name.LocalName, a.Value)));

        private View CreateViewFromElement(XElement element, XmlAttributeSet attrs)
        {
            var name = element.Name.LocalName;
            if (name == "view") name = (string)element.Attribute("class");
            return CreateView(Context, name, attrs);
        }

        /// <summary>Creates the view for an element name with its (Context, IAttributeSet) constructor.</summary>
        public static View CreateView(Context context, string name, IAttributeSet attrs)
        {
            var type = ResolveViewType(name) ?? throw new InflateException("Binary XML file: Error inflating class " + name);
            var ctor = type.GetConstructor(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(Context), typeof(IAttributeSet) }, null)
                       ?? throw new InflateException("Binary XML file: Error inflating class " + name + ": no (Context, IAttributeSet) constructor");
            try
            {
                return (View)ctor.Invoke(new object[] { context, attrs });
            }
            catch (TargetInvocationException e)
            {
                throw new InflateException("Binary XML file: Error inflating class " + name, e.InnerException);
            }
        }

        public static Type ResolveViewType(string name)
        {
            if (ViewTypes.TryGetValue(name, out var registered)) return registered;
            return _resolved.GetOrAdd(name, n =>
            {
                if (!n.Contains('.'))
                {
                    foreach (var prefix in _prefixes)
                    {
                        var t = FindViewType(prefix + n);
                        if (t != null) return t;
                    }
                    return null;
                }
                return FindViewType(n) ?? (n.StartsWith("com.", StringComparison.Ordinal) ? FindViewType(n.Substring(4)) : null);
            });
        }

        private static Type FindViewType(string fullName)
        {
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (assembly.IsDynamic) continue;
                Type[] types;
                try { types = assembly.GetTypes(); }
                catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                foreach (var type in types)
                {
                    if (typeof(View).IsAssignableFrom(type) && !type.IsAbstract
                        && string.Equals(type.FullName?.Replace('+', '.'), fullName, StringComparison.OrdinalIgnoreCase))
                        return type;
                }
            }
            return null;
        }

        /// <summary>"@string/x" gives the string resource, anything else is the text itself.</summary>
        internal static string ResolveText(Context context, string value) => value == null ? null : ResourceIdManager.ResolveValue(value);

        private View FrameworkLayout(int resource)
        {
            switch (resource)
            {
                case Android.Resource.Layout.SimpleListItem2:
                    var twoLines = new LinearLayout(Context) { Orientation = Orientation.Vertical };
                    twoLines.AddView(new TextView(Context) { Id = Android.Resource.Id.Text1 });
                    twoLines.AddView(new TextView(Context) { Id = Android.Resource.Id.Text2 });
                    return twoLines;
                case Android.Resource.Layout.SimpleSpinnerDropDownItem:
                case Android.Resource.Layout.SimpleDropDownItem1Line:
                    return new TextView(Context) { Id = Android.Resource.Id.Text1 };
                default:
                    return null;
            }
        }
    }

    public class InflateException : Exception
    {
        public InflateException(string message) : base(message) { }
        public InflateException(string message, Exception inner) : base(message, inner) { }
    }
}

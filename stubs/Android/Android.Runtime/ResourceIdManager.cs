// Stands in for the resource tables of an Android app (the generated R class, resources.arsc and the res/ files
// packed in the APK). Host hooks:
//  - RegisterDesigner(typeof(_Microsoft.Android.Resource.Designer.Resource)): reads the nested classes of the C#
//    class built from aapt's R (Id, Layout, String, Menu, Drawable, Color, Dimension, Style, Styleable, ...) as the
//    name -> id table; Register(kind, name, id) adds single entries.
//  - AddResourceDirectory(".../Resources"): records the files of layout/, menu/, xml/, drawable/... (by file name) and
//    reads values/*.xml (strings, colors, dimens, bools, integers, styles); names no table knows yet get ids of their
//    own. RegisterFile(id, path) records one file, SetValue(kind, name, value) one value.
// Names are kept as the designer writes them ('.' of style names becomes '_'). Resources.GetIdentifier/GetString/
// GetColor..., Theme.ResolveAttribute, LayoutInflater.Inflate and MenuInflater.Inflate read these tables.
using System.Reflection;
using System.Xml.Linq;

namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        private static readonly object _lock = new object();
        private static readonly Dictionary<string, Dictionary<string, int>> _ids = new Dictionary<string, Dictionary<string, int>>();
        private static readonly Dictionary<int, (string Kind, string Name)> _names = new Dictionary<int, (string, string)>();
        private static readonly Dictionary<(string, string), string> _files = new Dictionary<(string, string), string>();
        private static readonly Dictionary<(string, string), string> _values = new Dictionary<(string, string), string>();
        private static readonly Dictionary<string, (string Parent, Dictionary<string, string> Items)> _styles = new Dictionary<string, (string, Dictionary<string, string>)>();
        // Ids given to names no table knows (e.g. @+id/x of a layout whose R was not registered); above aapt's range.
        private static int _nextFreeId = 0x7f700000;

        /// <summary>The aapt kind for each nested class name of a Xamarin/.NET Android Resource designer class.</summary>
        private static readonly Dictionary<string, string> _designerKinds = new Dictionary<string, string>
        {
            ["Animation"] = "anim", ["Animator"] = "animator", ["Array"] = "array", ["Attribute"] = "attr",
            ["Boolean"] = "bool", ["Color"] = "color", ["Dimension"] = "dimen", ["Drawable"] = "drawable",
            ["Font"] = "font", ["Id"] = "id", ["Integer"] = "integer", ["Interpolator"] = "interpolator",
            ["Layout"] = "layout", ["Menu"] = "menu", ["Mipmap"] = "mipmap", ["Plurals"] = "plurals", ["Raw"] = "raw",
            ["String"] = "string", ["Style"] = "style", ["Styleable"] = "styleable", ["Xml"] = "xml"
        };

        static ResourceIdManager()
        {
            // The framework names the app's layouts may refer to ("@android:id/text1").
            Register("id", "android:content", Android.Resource.Id.Content);
            Register("id", "android:home", Android.Resource.Id.Home);
            Register("id", "android:text1", Android.Resource.Id.Text1);
            Register("id", "android:text2", Android.Resource.Id.Text2);
            Register("layout", "android:simple_dropdown_item_1line", Android.Resource.Layout.SimpleDropDownItem1Line);
            Register("layout", "android:simple_list_item_2", Android.Resource.Layout.SimpleListItem2);
            Register("layout", "android:simple_spinner_dropdown_item", Android.Resource.Layout.SimpleSpinnerDropDownItem);
            Register("attr", "android:colorBackground", Android.Resource.Attribute.ColorBackground);
            Register("attr", "android:selectableItemBackground", Android.Resource.Attribute.SelectableItemBackground);
            Register("attr", "android:state_checked", Android.Resource.Attribute.StateChecked);
            Register("attr", "android:textAppearanceListItemSecondary", Android.Resource.Attribute.TextAppearanceListItemSecondary);
            Register("attr", "android:textColorPrimary", Android.Resource.Attribute.TextColorPrimary);
            Register("attr", "android:textColorSecondary", Android.Resource.Attribute.TextColorSecondary);
            Register("attr", "android:textColorTertiary", Android.Resource.Attribute.TextColorTertiary);
            Register("style", "android:TextAppearance", Android.Resource.Style.TextAppearance);
            Register("style", "android:TextAppearance.Large", Android.Resource.Style.TextAppearanceLarge);
            Register("style", "android:TextAppearance.Small", Android.Resource.Style.TextAppearanceSmall);
            Register("drawable", "android:list_selector_background", 0x01080062);
            // The parts of an AlertDialog (Android.App.AlertDialog gives its views these ids).
            Register("id", "android:button1", 0x01020019);
            Register("id", "android:button2", 0x0102001a);
            Register("id", "android:button3", 0x0102001b);
            Register("id", "android:title", 0x01020016);
            Register("id", "android:message", 0x0102000b);
            Register("id", "android:custom", 0x0102002b);
            // Framework colours (the light theme's defaults) with their framework ids.
            foreach (var (name, id, value) in new[]
            {
                ("primary_text_light", 0x01060003, "#de000000"), ("secondary_text_light", 0x01060007, "#8a000000"),
                ("tertiary_text_light", 0x01060011, "#61000000"), ("background_light", 0x0106000f, "#ffffffff"),
                ("white", 0x0106000b, "#ffffffff"), ("black", 0x0106000c, "#ff000000"), ("transparent", 0x0106000d, "#00000000")
            })
            {
                Register("color", "android:" + name, id);
                SetValue("color", "android:" + name, value);
            }
        }

        /// <summary>Names are kept as the designer writes them: '.' of style names becomes '_'.</summary>
        private static string Key(string name) => name.Replace('.', '_');

        public static void Register(string kind, string name, int id)
        {
            lock (_lock)
            {
                if (!_ids.TryGetValue(kind, out var table)) _ids[kind] = table = new Dictionary<string, int>();
                table[Key(name)] = id;
                _names[id] = (kind, Key(name));
            }
        }

        /// <summary>Reads the int constants/fields of the nested classes of a designer class (int[] styleables are skipped:
        /// the code reads them from the class itself).</summary>
        public static void RegisterDesigner(Type resourceClass)
        {
            foreach (var nested in resourceClass.GetNestedTypes(BindingFlags.Public))
            {
                if (!_designerKinds.TryGetValue(nested.Name, out var kind)) continue;
                foreach (var field in nested.GetFields(BindingFlags.Public | BindingFlags.Static))
                {
                    if (field.FieldType != typeof(int) || kind == "styleable") continue;
                    Register(kind, field.Name, (int)field.GetValue(null));
                }
            }
        }

        /// <summary>The id of a resource name, 0 when there is none (as Resources.GetIdentifier answers).
        /// <paramref name="name"/> may carry a "package:" prefix; "android:" looks in the framework table.</summary>
        public static int GetId(string kind, string name)
        {
            if (name.StartsWith("android:", StringComparison.Ordinal) == false && name.Contains(':'))
                name = name.Substring(name.IndexOf(':') + 1);
            lock (_lock)
            {
                return _ids.TryGetValue(kind, out var table) && table.TryGetValue(Key(name), out var id) ? id : 0;
            }
        }

        /// <summary>The id of a name, given a new one if no table has it yet (used for "@+id/name").</summary>
        public static int GetOrCreateId(string kind, string name)
        {
            lock (_lock)
            {
                var id = GetId(kind, name);
                if (id != 0) return id;
                id = _nextFreeId++;
                Register(kind, name, id);
                return id;
            }
        }

        public static string GetKind(int id)
        {
            lock (_lock) return _names.TryGetValue(id, out var n) ? n.Kind : null;
        }

        public static string GetName(int id)
        {
            lock (_lock) return _names.TryGetValue(id, out var n) ? n.Name : null;
        }

        /// <summary>The kind and name of a resource reference as XML writes it ("@string/x", "@+id/x", "@android:id/text1",
        /// "?attr/x"); null when the text is none.</summary>
        private static (string Kind, string Name, bool Create)? ParseReference(string reference)
        {
            if (string.IsNullOrEmpty(reference) || (reference[0] != '@' && reference[0] != '?')) return null;
            var create = reference.StartsWith("@+", StringComparison.Ordinal);
            var body = reference.Substring(create ? 2 : 1);
            var slash = body.IndexOf('/');
            if (slash < 0) return null;
            var kind = body.Substring(0, slash);
            var name = body.Substring(slash + 1);
            var colon = kind.IndexOf(':');
            if (colon >= 0)
            {
                if (kind.Substring(0, colon) == "android") name = "android:" + name;
                kind = kind.Substring(colon + 1);
            }
            return (kind, name, create);
        }

        /// <summary>Resolves a resource reference as XML writes it to its id; 0 when it is none (ids are given out).</summary>
        public static int ResolveReference(string reference)
        {
            var parsed = ParseReference(reference);
            if (parsed == null) return 0;
            var (kind, name, create) = parsed.Value;
            // An id may be named first by a reference ("@id/x" before the "@+id/x" that declares it).
            return create || kind == "id" ? GetOrCreateId(kind, name) : GetId(kind, name);
        }

        /// <summary>Records the files of an Android resource folder (layout/, menu/, xml/, drawable/... by file name; a
        /// qualified folder such as mipmap-hdpi only for names the plain folder lacks) and reads values/*.xml. A name
        /// already recorded keeps its first file or value, so folders are added in aapt's order (the first one wins).</summary>
        public static void AddResourceDirectory(string resDirectory)
        {
            foreach (var dir in Directory.GetDirectories(resDirectory).OrderBy(d => Path.GetFileName(d).Contains('-')).ThenBy(d => d, StringComparer.Ordinal))
            {
                var folder = Path.GetFileName(dir);
                var kind = folder.Split('-')[0];
                if (kind == "values")
                {
                    if (folder == "values") foreach (var file in Directory.GetFiles(dir, "*.xml")) ReadValues(file);
                    continue;
                }
                foreach (var file in Directory.GetFiles(dir))
                {
                    var name = Path.GetFileName(file);
                    var dot = name.IndexOf('.');
                    if (dot > 0) name = name.Substring(0, dot);
                    lock (_lock) _files.TryAdd((kind, Key(name)), file);
                    GetOrCreateId(kind, name);
                }
            }
        }

        /// <summary>Records the file of a resource id (e.g. from the resource step's id -> file table); the id must be
        /// registered already.</summary>
        public static void RegisterFile(int id, string path)
        {
            lock (_lock)
            {
                if (_names.TryGetValue(id, out var name)) _files[name] = path;
            }
        }

        private static void ReadValues(string file)
        {
            var root = XDocument.Load(file).Root;
            if (root == null) return;
            foreach (var element in root.Elements())
            {
                var name = (string)element.Attribute("name");
                if (name == null) continue;
                var kind = element.Name.LocalName;
                if (kind == "item") kind = (string)element.Attribute("type") ?? kind;
                if (kind == "style")
                {
                    var items = element.Elements("item").Where(i => i.Attribute("name") != null)
                        .ToDictionary(i => (string)i.Attribute("name"), i => i.Value.Trim());
                    lock (_lock) _styles.TryAdd(Key(name), ((string)element.Attribute("parent"), items));
                    GetOrCreateId("style", name);
                    continue;
                }
                if (kind == "declare-styleable") continue;
                if (kind == "attr")
                {
                    GetOrCreateId("attr", name);
                    continue;
                }
                var value = kind == "string" ? UnescapeString(element.Value) : element.Value.Trim();
                lock (_lock) _values.TryAdd((kind, Key(name)), value);
                GetOrCreateId(kind, name);
            }
        }

        /// <summary>aapt's string rules: surrounding quotes are dropped, \n \t \' \" \\ \@ \? are escapes.</summary>
        private static string UnescapeString(string text)
        {
            text = text.Trim();
            if (text.Length >= 2 && text[0] == '"' && text[text.Length - 1] == '"') text = text.Substring(1, text.Length - 2);
            var sb = new System.Text.StringBuilder();
            for (int i = 0; i < text.Length; i++)
            {
                if (text[i] == '\\' && i + 1 < text.Length)
                {
                    var c = text[++i];
                    sb.Append(c == 'n' ? '\n' : c == 't' ? '\t' : c);
                }
                else sb.Append(text[i]);
            }
            return sb.ToString();
        }

        /// <summary>Sets a value (and gives the name an id when no table has one yet).</summary>
        public static void SetValue(string kind, string name, string value)
        {
            lock (_lock) _values[(kind, Key(name))] = value;
            GetOrCreateId(kind, name);
        }

        /// <summary>A value as XML writes it with references ("@string/x", "@color/y") followed to the value.</summary>
        public static string ResolveValue(string value)
        {
            var reference = ParseReference(value);
            return reference == null ? value : GetValue(reference.Value.Kind, reference.Value.Name) ?? value;
        }

        /// <summary>The value of a resource of the values folder by id, references (@color/x) followed.</summary>
        public static string GetValue(int id)
        {
            string kind, name;
            lock (_lock)
            {
                if (!_names.TryGetValue(id, out var n)) return null;
                (kind, name) = n;
            }
            return GetValue(kind, name);
        }

        public static string GetValue(string kind, string name)
        {
            string value;
            lock (_lock)
            {
                if (!_values.TryGetValue((kind, Key(name)), out value)) return null;
            }
            for (int depth = 0; depth < 10 && ParseReference(value) is { } reference; depth++)
            {
                string next;
                lock (_lock)
                {
                    if (!_values.TryGetValue((reference.Kind, Key(reference.Name)), out next)) break;
                }
                value = next;
            }
            return value;
        }

        /// <summary>The value of an attribute in a style or its parents (parent="..." or the dotted-name prefix);
        /// attribute names as the style writes them ("android:textColorPrimary", "colorPrimary").</summary>
        public static string GetStyleItem(string style, string attribute)
        {
            lock (_lock)
            {
                for (int depth = 0; depth < 20 && style != null; depth++)
                {
                    style = Key(style);
                    if (!_styles.TryGetValue(style, out var entry))
                    {
                        var cut = style.LastIndexOf('_');
                        style = cut > 0 ? style.Substring(0, cut) : null;
                        continue;
                    }
                    if (entry.Items.TryGetValue(attribute, out var value)) return value;
                    if (entry.Parent != null)
                    {
                        var parent = entry.Parent;
                        style = parent.StartsWith("@", StringComparison.Ordinal) ? parent.Substring(parent.IndexOf('/') + 1) : parent;
                    }
                    else
                    {
                        var cut = style.LastIndexOf('_');
                        style = cut > 0 ? style.Substring(0, cut) : null;
                    }
                }
                return null;
            }
        }

        /// <summary>The path of a layout/menu/xml/drawable file by id, null when none was recorded.</summary>
        public static string GetFile(int id)
        {
            lock (_lock)
            {
                return _names.TryGetValue(id, out var n) && _files.TryGetValue(n, out var path) ? path : null;
            }
        }
    }
}

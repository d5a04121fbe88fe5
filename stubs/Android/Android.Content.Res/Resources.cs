// Stands in for Mono.Android's Android.Content.Res: resources looked up by id in the tables of
// Android.Runtime.ResourceIdManager, the device configuration (host-settable), themes read from the styles of the
// values files, colour state lists and styled attributes.
using System.Globalization;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;

namespace Android.Content.Res
{
    public enum Orientation
    {
        Portrait = 1,
        Landscape = 2
    }

    [Flags]
    public enum UiMode
    {
        NightNo = 16,
        NightYes = 32,
        NightMask = 48
    }

    /// <summary>The device configuration (host-settable; default a phone in portrait, day mode).</summary>
    public class Configuration : Java.Lang.Object
    {
        public Orientation Orientation { get; set; } = Orientation.Portrait;
        public UiMode UiMode { get; set; } = UiMode.NightNo;
    }

    public class Resources : Java.Lang.Object
    {
        internal static Resources App { get; } = new Resources();

        private Resources()
        {
            AppTheme = new Theme(this);
        }

        public DisplayMetrics DisplayMetrics { get; } = new DisplayMetrics();

        public Configuration Configuration { get; } = new Configuration();

        internal Theme AppTheme { get; }

        /// <summary>0 when there is no resource of that name and type ("type/name" names are accepted too).</summary>
        public int GetIdentifier(string name, string defType, string defPackage)
        {
            var slash = name.IndexOf('/');
            if (slash > 0)
            {
                defType = name.Substring(0, slash);
                name = name.Substring(slash + 1);
            }
            return ResourceIdManager.GetId(defType, name);
        }

        private string Value(int id) => ResourceIdManager.GetValue(id) ?? throw new NotFoundException("Resource ID #0x" + id.ToString("x"));

        public string GetString(int id) => Value(id);

        public bool GetBoolean(int id) => bool.Parse(Value(id));

        public Color GetColor(int id) => GetColor(id, null);

        public Color GetColor(int id, Theme theme) => new Color(ParseColor(Value(id)));

        /// <summary>#RGB, #ARGB, #RRGGBB or #AARRGGBB as an ARGB int.</summary>
        internal static int ParseColor(string text)
        {
            var hex = text.Trim().TrimStart('#');
            if (hex.Length == 3 || hex.Length == 4) hex = string.Concat(hex.Select(c => new string(c, 2)));
            var value = uint.Parse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            if (hex.Length == 6) value |= 0xff000000;
            return unchecked((int)value);
        }

        /// <summary>A dimension ("16dp", "14sp", "3px", "1in"...) in pixels, rounded, at least 1 for a non-zero size.</summary>
        public int GetDimensionPixelSize(int id)
        {
            var pixels = ToPixels(Value(id));
            var rounded = (int)(pixels + 0.5f);
            return rounded != 0 || pixels == 0 ? rounded : (pixels > 0 ? 1 : -1);
        }

        internal float ToPixels(string dimension)
        {
            var m = System.Text.RegularExpressions.Regex.Match(dimension.Trim(), @"^(-?[\d.]+)\s*(dp|dip|sp|px|pt|in|mm)?$");
            if (!m.Success) throw new NotFoundException("Not a dimension: " + dimension);
            var number = float.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture);
            return m.Groups[2].Value switch
            {
                "dp" or "dip" => number * DisplayMetrics.Density,
                "sp" => number * DisplayMetrics.ScaledDensity,
                "pt" => number * DisplayMetrics.Density * 160f / 72f,
                "in" => number * DisplayMetrics.Density * 160f,
                "mm" => number * DisplayMetrics.Density * 160f / 25.4f,
                _ => number
            };
        }

        public Drawable GetDrawable(int id) => GetDrawable(id, null);

        /// <summary>A drawable resource: a colour value gives a ColorDrawable, a file a plain Drawable that keeps its id.</summary>
        public Drawable GetDrawable(int id, Theme theme)
        {
            var kind = ResourceIdManager.GetKind(id);
            if (kind == "color") return new ColorDrawable(GetColor(id));
            if (kind == null) throw new NotFoundException("Resource ID #0x" + id.ToString("x"));
            return new BitmapDrawable(this, new Bitmap(id, 0, 0));
        }

        public Theme NewTheme() => new Theme(this);

        public class NotFoundException : Exception
        {
            public NotFoundException(string message) : base(message) { }
        }

        /// <summary>A theme: the items of a style from the values files and its parents (dotted-name or parent=""),
        /// with the framework's light defaults for the text and background colours.</summary>
        public sealed class Theme : Java.Lang.Object
        {
            private static readonly Dictionary<string, string> _defaults = new Dictionary<string, string>
            {
                ["android:textColorPrimary"] = "@android:color/primary_text_light",
                ["android:textColorSecondary"] = "@android:color/secondary_text_light",
                ["android:textColorTertiary"] = "@android:color/tertiary_text_light",
                ["android:colorBackground"] = "@android:color/background_light",
                ["android:selectableItemBackground"] = "@android:drawable/list_selector_background"
            };

            private readonly Resources _resources;

            internal Theme(Resources resources) { _resources = resources; }

            /// <summary>The style the theme applies (SetTheme / ApplyStyle).</summary>
            public int StyleId { get; private set; }

            public void ApplyStyle(int resId, bool force) { StyleId = resId; }

            public bool ResolveAttribute(int resid, TypedValue outValue, bool resolveRefs)
            {
                var name = ResourceIdManager.GetName(resid);
                if (name == null) return false;
                var value = StyleId != 0 ? ResourceIdManager.GetStyleItem(ResourceIdManager.GetName(StyleId), name) : null;
                if (value == null && !_defaults.TryGetValue(name, out value)) return false;
                outValue.ResourceId = ResourceIdManager.ResolveReference(value);
                outValue.String = value;
                var literal = ResourceIdManager.ResolveValue(value);
                if (literal.StartsWith("#", StringComparison.Ordinal)) outValue.Data = ParseColor(literal);
                return true;
            }
        }
    }

    /// <summary>Colours for view states; the default colour is the one of the last (catch-all) state set.</summary>
    public class ColorStateList : Java.Lang.Object
    {
        public ColorStateList(int[][] states, int[] colors)
        {
            States = states;
            Colors = colors;
        }

        public int[][] States { get; }
        public int[] Colors { get; }

        public int DefaultColor
        {
            get
            {
                for (int i = 0; i < States.Length; i++)
                    if (States[i].Length == 0) return Colors[i];
                return Colors.Length > 0 ? Colors[0] : 0;
            }
        }

        public static ColorStateList ValueOf(Color color) => new ColorStateList(new[] { new int[0] }, new[] { color.ToArgb() });
    }

    /// <summary>The attributes of a styleable (int[] of attr ids) read from a layout element's attribute set.</summary>
    public class TypedArray : Java.Lang.Object
    {
        private readonly Resources _resources;
        private readonly IAttributeSet _set;
        private readonly int[] _attrs;

        internal TypedArray(Resources resources, IAttributeSet set, int[] attrs)
        {
            _resources = resources;
            _set = set;
            _attrs = attrs;
        }

        private string Raw(int index)
        {
            if (_set == null || index < 0 || index >= _attrs.Length) return null;
            var name = ResourceIdManager.GetName(_attrs[index]);
            if (name == null) return null;
            var android = name.StartsWith("android:", StringComparison.Ordinal);
            var local = android ? name.Substring(8) : name;
            if (_set is XmlAttributeSet xml) return android ? xml.GetAndroid(local) : xml.GetApp(local);
            for (int i = 0; i < _set.AttributeCount; i++)
            {
                if (_set.GetAttributeName(i) == local) return _set.GetAttributeValue(i);
            }
            return null;
        }

        public string GetString(int index)
        {
            var raw = Raw(index);
            return raw == null ? null : ResourceIdManager.ResolveValue(raw);
        }
    }
}

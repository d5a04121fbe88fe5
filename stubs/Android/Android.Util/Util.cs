// Stands in for Mono.Android's Android.Util: screen metrics, typed values, and IAttributeSet (the attributes of
// one element of a layout file, as the LayoutInflater read them).
namespace Android.Util
{
    public enum ComplexUnitType
    {
        Px = 0,
        Dip = 1,
        Sp = 2
    }

    /// <summary>The screen (host-settable; default a 1080x2160 phone at density 2.625).</summary>
    public class DisplayMetrics : Java.Lang.Object
    {
        public float Density { get; set; } = 2.625f;
        public float ScaledDensity { get; set; } = 2.625f;
        public int WidthPixels { get; set; } = 1080;
        public int HeightPixels { get; set; } = 2160;
    }

    public class TypedValue : Java.Lang.Object
    {
        public TypedValue() { }

        public int Data { get; set; }
        public int ResourceId { get; set; }
        public string String { get; set; }
    }

    public interface IAttributeSet
    {
        int AttributeCount { get; }
        string GetAttributeName(int index);
        string GetAttributeValue(int index);
        string GetAttributeValue(string namespaceUri, string name);
    }

    /// <summary>The attributes of a layout element (names with their prefix, e.g. "android:text", "app:title").</summary>
    public sealed class XmlAttributeSet : IAttributeSet
    {
        public const string AndroidNamespace = "http://schemas.android.com/apk/res/android";

        private readonly List<(string Namespace, string Name, string Value)> _attributes;

        public XmlAttributeSet(IEnumerable<(string Namespace, string Name, string Value)> attributes)
        {
            _attributes = attributes.ToList();
        }

        public int AttributeCount => _attributes.Count;

        public string GetAttributeName(int index) => _attributes[index].Name;

        public string GetAttributeValue(int index) => _attributes[index].Value;

        public string GetAttributeValue(string namespaceUri, string name) =>
            _attributes.FirstOrDefault(a => a.Name == name && (namespaceUri == null || a.Namespace == namespaceUri)).Value;

        /// <summary>An attribute of the android namespace.</summary>
        public string GetAndroid(string name) => GetAttributeValue(AndroidNamespace, name);

        /// <summary>An attribute of the app's own namespace (any namespace but android's).</summary>
        public string GetApp(string name) => _attributes.FirstOrDefault(a => a.Name == name && a.Namespace != AndroidNamespace).Value;
    }
}

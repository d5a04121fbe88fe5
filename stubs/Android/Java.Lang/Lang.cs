// Stands in for Mono.Android's Java.Lang types the app uses: ICharSequence, String, Class, Throwable and the exceptions the stand-in throws.
namespace Java.Lang
{
    public interface ICharSequence : IEnumerable<char>
    {
    }

    /// <summary>
    /// ICharSequence declares no members in this stub, unlike Mono.Android's, which has CharAt,
    /// Length and SubSequence.
    /// </summary>
    public sealed class String : Object, ICharSequence
    {
        private readonly string _value;

        public String(string value) { _value = value ?? ""; }

        public override string ToString() => _value;
        public override bool Equals(object obj) => obj is String s && s._value == _value;
        public override int GetHashCode() => _value.GetHashCode();
        public IEnumerator<char> GetEnumerator() => _value.GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => _value.GetEnumerator();
    }

    /// <summary>A Java class object for a managed type; Name is the Java name Xamarin gives the type
    /// (lower-cased namespace + type name, or the name from its [Register] attribute).</summary>
    public sealed class Class : Object
    {
        private Class(Type type) { Type = type; }

        public Type Type { get; }

        public string Name
        {
            get
            {
                var register = (Android.Runtime.RegisterAttribute)Attribute.GetCustomAttribute(Type, typeof(Android.Runtime.RegisterAttribute));
                if (register != null) return register.Name.Replace('/', '.');
                return string.IsNullOrEmpty(Type.Namespace) ? Type.Name : Type.Namespace.ToLowerInvariant() + "." + Type.Name;
            }
        }

        public static Class FromType(Type type) => new Class(type);

        public override string ToString() => "class " + Name;
        public override bool Equals(object obj) => obj is Class c && c.Type == Type;
        public override int GetHashCode() => Type.GetHashCode();
    }

    public class Throwable : System.Exception
    {
        public Throwable() { }
        public Throwable(string message) : base(message) { }
        public Throwable(string message, System.Exception inner) : base(message, inner) { }

        /// <summary>
        /// A non-Throwable is wrapped in a plain Throwable carrying its message, where Mono.Android
        /// wraps it in a JavaProxyThrowable.
        /// </summary>
        public static Throwable FromException(System.Exception e) => e as Throwable ?? new Throwable(e.Message, e);
    }

    public class IllegalStateException : Throwable
    {
        public IllegalStateException(string message) : base(message) { }
    }

    public class IllegalArgumentException : Throwable
    {
        public IllegalArgumentException(string message) : base(message) { }
    }

    public class UnsupportedOperationException : Throwable
    {
        public UnsupportedOperationException(string message) : base(message) { }
    }
}

// Stands in for Mono.Android's Java.Lang.Object (the managed peer of a Java object): no JVM here, so the handle is
// a plain number given out per instance and Dispose only marks the peer released.
using System.Threading;
using Android.Runtime;

namespace Java.Lang
{
    public class Object : IDisposable
    {
        private static long _nextHandle;

        public Object()
        {
            Handle = (IntPtr)Interlocked.Increment(ref _nextHandle);
        }

        public Object(IntPtr handle, JniHandleOwnership transfer)
        {
            Handle = handle != IntPtr.Zero ? handle : (IntPtr)Interlocked.Increment(ref _nextHandle);
        }

        public IntPtr Handle { get; private set; }

        public bool IsDisposed { get; private set; }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            IsDisposed = true;
        }

        public static implicit operator Object(string value) => value == null ? null : new String(value);
        public static implicit operator Object(int value) => new Boxed(value);

        /// <summary>A number carried as a Java object (what Java.Lang.Integer is).</summary>
        internal sealed class Boxed : Object
        {
            public Boxed(object value) { Value = value; }
            public object Value { get; }
            public override string ToString() => Convert.ToString(Value, System.Globalization.CultureInfo.InvariantCulture);
            public override bool Equals(object obj) => obj is Boxed b && Equals(Value, b.Value);
            public override int GetHashCode() => Value?.GetHashCode() ?? 0;
        }
    }
}

// Stands in for Mono.Android's Android.OS.Bundle (a key/value map) and the IBinder/IParcelable interfaces.
namespace Android.OS
{
    /// <summary>
    /// Keeps put values in a dictionary; GetInt gives 0 for missing or non-int keys.
    /// </summary>
    public class Bundle : Java.Lang.Object
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public Bundle() { }

        public void PutString(string key, string value) => _values[key] = value;
        public void PutInt(string key, int value) => _values[key] = value;
        public void PutFloat(string key, float value) => _values[key] = value;

        public int GetInt(string key) => _values.TryGetValue(key, out var v) && v is int i ? i : 0;

        public override string ToString() => "Bundle[" + string.Join(", ", _values.Select(kv => kv.Key + "=" + kv.Value)) + "]";
    }

    public interface IBinder
    {
    }

    public interface IParcelable
    {
    }
}
